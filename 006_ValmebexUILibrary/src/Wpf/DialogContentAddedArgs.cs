/*
 * Carries dialog button descriptions, stored as passed and fixed after construction.
 */
namespace Valmebex.UILibrary.Wpf
{
    public class DialogContentAddedArgs
    {
        public DialogButtonInfo[] Buttons { get; private set; }

        public DialogContentAddedArgs(DialogButtonInfo[] buttons)
        {
            Buttons = buttons;
        }
    }
}
