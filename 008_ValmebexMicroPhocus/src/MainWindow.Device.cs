using Valmebex.MicroPhocus.Application.Behaviors;

namespace Valmebex.MicroPhocus
{
    public partial class MainWindow
    {
        /// <summary>
        /// The behaviour hooks the window's messages once loaded, so the device manager hears
        /// comms modules being plugged in and removed.
        /// </summary>
        partial void AttachBehaviors()
        {
            new CommsDeviceConnectionBehavior().Attach(this);
        }
    }
}
