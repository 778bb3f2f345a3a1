/*
 * Hyperlink that, when clicked, starts a process with the absolute form of its NavigateUri.
 */
using System.Windows;
using System.Windows.Documents;

namespace Valmebex.UILibrary.Wpf
{
    public class HyperlinkEx : Hyperlink
    {
        public HyperlinkEx()
        {

            this.Click += (o, e) => System.Diagnostics.Process.Start(this.NavigateUri.AbsoluteUri);

        }
    }
}
