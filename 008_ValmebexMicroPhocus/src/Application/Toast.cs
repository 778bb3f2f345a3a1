using Valmebex.MVVM;

namespace Valmebex.MicroPhocus.Application
{
    /// <summary>
    /// A short notification; post it with MessageKeys.ShowToast and the shell shows its DisplayName.
    /// </summary>
    public class Toast : ViewModel
    {
    }
}
