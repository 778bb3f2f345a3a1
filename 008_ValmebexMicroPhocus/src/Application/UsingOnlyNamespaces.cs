// Namespaces that first-commit files name only in a using line (HomePageViewModel.cs imports them
// and uses none of their types). Declared here so those lines resolve; where a stand-in assembly
// or later code brings the namespace's types, the declarations merge with it.
namespace Valmebex.MicroPhocus.Graphics.GMAP { }
namespace Valmebex.MicroPhocus.Application.LoggerConfig { }
namespace GMap.NET { }
namespace MahApps.Metro.Controls { }
namespace Firebase.Database { }
namespace Firebase.Database.Query { }
namespace Valmebex.MicroPhocus.Objects { }
namespace Valmebex.MicroPhocus.Application.Views { }
namespace Valmebex.MicroPhocus.Application.Commands { }
namespace WpfApplication1.Communication_Uart { }
namespace ValmebexCore.MicroPhocus { }
namespace Valmebex.MicroPhocus.Application.Service { }
namespace Valmebex.MicroPhocus.Data.Services { }
namespace Valmebex.MicroPhocus.UI.Screens.HistogramScreen.MVVM { }
namespace Valmebex.Phocus.Usb { }
