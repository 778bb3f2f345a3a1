/*
 * Wraps a new ProgressMenuItem control so it can sit in a tool strip, copying the host item's
 * background colour onto it.
 */
using System.Windows.Forms;

namespace VelsaTra
{
    public class ProgressMenuItemContainer : ToolStripControlHost
    {
        public ProgressMenuItemContainer() :
            base(new ProgressMenuItem())
        {
            this.Control.BackColor = this.BackColor;
        }
    }
}
