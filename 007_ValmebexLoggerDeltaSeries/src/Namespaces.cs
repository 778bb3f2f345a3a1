// Namespaces that 007's files import but that hold no types of their own here.
namespace Valmebex.Logger.DeltaSeries.Interfaces { }
namespace Valmebex.Logger.DeltaSeries.Structures { }
namespace Valmebex.Logger.DeltaSeries.Events { }
namespace Valmebex.Logger.DeltaSeries.Commands.Enums { }
namespace PrimeSeries.ModemInterface { }
