/*
 * A label that shows its own text as a tooltip when hovered; the hover handler is detached once
 * the label is disposed.
 */
using System;
using System.Windows.Forms;

namespace Valmebex.CommonStuff
{
    public class ValmebexLabel : System.Windows.Forms.Label
    {
        private System.Windows.Forms.ToolTip toolTip1 = new ToolTip();

        public ValmebexLabel()
        {
            this.MouseHover += new EventHandler(OnMouseHover);
            this.Disposed += new EventHandler(OnDispose);
        }

        private void OnDispose(object sender, EventArgs e)
        {
            this.MouseHover -= new EventHandler(OnMouseHover);
        }

        private void OnMouseHover(object sender, EventArgs e)
        {
            if (this.Text != null)
            {
                // The tooltip is set on each hover, so it follows later changes to Text.
                toolTip1.SetToolTip(this, this.Text);
            }
        }
    }
}
