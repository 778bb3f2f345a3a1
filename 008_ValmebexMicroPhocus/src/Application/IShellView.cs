/*
 * Exposes a shell window's synchronization context and a close operation.
 */
using System.Windows;

namespace Valmebex.MicroPhocus.Application
{
    public interface IShellView
    {
        System.Threading.SynchronizationContext Context {get;}
        void Close();
    }
}
