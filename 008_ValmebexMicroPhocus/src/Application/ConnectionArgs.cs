using System;
using Valmebex.Phocus.PhocusCore;

namespace Valmebex.MicroPhocus.Application
{
    /// <summary>
    /// A module that was connected or disconnected.
    /// </summary>
    public class ConnectionArgs : EventArgs
    {
        public ConnectionArgs(PhocusDevice device)
        {
            Device = device;
        }

        public PhocusDevice Device { get; private set; }
    }
}
