// Namespaces that first-commit files name only in a using line (HomePageViewModel.cs imports them
// and uses none of their types). Declared here so those lines resolve; where a stand-in assembly
// or later code brings the namespace's types, the declarations merge with it.
namespace Valmebex.MicroPhocus.Graphics.GMAP { }
namespace Valmebex.MicroPhocus.Application.LoggerConfig { }
namespace GMap.NET { }
namespace MahApps.Metro.Controls { }
namespace Firebase.Database { }
namespace Firebase.Database.Query { }
namespace Valmebex.MicroPhocus.Application.Reporting { }
