// Namespaces that the program's files name in using lines but that hold none of its classes.
namespace Valmebex.MicroPhocus.Views_Dialogs { }
namespace Valmebex.MicroPhocus.Application.Helpers { }
