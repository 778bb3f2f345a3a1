// Namespaces that first-commit files name only in a using line (HomePageViewModel.cs imports them
// and uses none of their types). Declared here so those lines resolve; where a stand-in assembly
// or later code brings the namespace's types, the declarations merge with it.
namespace Valmebex.MicroPhocus.Graphics.GMAP { }
namespace Valmebex.MicroPhocus.Application.LoggerConfig { }
namespace GMap.NET { }
namespace MahApps.Metro.Controls { }
namespace Firebase.Database { }
namespace Firebase.Database.Query { }
// Named only in using lines of RemoteViewModel.cs (the first four) and EpochViewModel.cs.
namespace MicroPhocus { }
namespace MicroPhocus.Foundation { }
namespace Valmebex.Hardware { }
namespace Valmebex.MicroPhocus.Domains { }
namespace ValmebexCore.MicroPhocus { }
namespace Valmebex.MicroPhocus.Application.Reporting { }
// Named only in using lines of the report, chart and sound view models.
namespace Valmebex.MicroPhocus.Objects { }
namespace Valmebex.MicroPhocus.Application.Views { }
namespace Valmebex.MicroPhocus.Application.Commands { }
namespace WpfApplication1.Communication_Uart { }
namespace Valmebex.MicroPhocus.Application.Service { }
namespace Valmebex.MicroPhocus.Data.Services { }
namespace Valmebex.MicroPhocus.UI.Screens.HistogramScreen.MVVM { }
namespace Valmebex.Phocus.Usb { }
// Named only in using lines of MainMenu.cs.
namespace Valmebex.MicroPhocus.Views_Dialogs { }
namespace Valmebex.MicroPhocus.Application.Helpers { }
