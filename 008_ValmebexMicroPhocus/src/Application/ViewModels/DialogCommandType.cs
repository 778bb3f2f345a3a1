/*
 * Lists the kinds of command a dialog can issue.
 */
using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application.ViewModels
{
    public enum DialogCommandType
    {
        Accept, Cancel, Next, Previous, Unknown
    }
}
