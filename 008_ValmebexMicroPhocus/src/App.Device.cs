/*
 * Starts the device manager with the program and stops it at exit, passing true.
 */
using Valmebex.MicroPhocus.Application;

namespace Valmebex.MicroPhocus
{
    public partial class App
    {
        partial void StartDevices()
        {
            Device.Manager.Start();
        }

        partial void StopDevices()
        {
            Device.Manager.Stop(true);
        }
    }
}
