/*
 * A list view that merges selection changes and clicks into one Selected event, holding back
 * clicks made while several items are selected. It also shows the hovered item's ToolTipText as a
 * tooltip for the control.
 */
using System;
using System.Windows.Forms;

namespace Valmebex.CommonStuff
{
    public class ValmebexListView : System.Windows.Forms.ListView
    {
        public delegate void SelectedDelegate(object sender, EventArgs e);
        /// <summary>
        /// Raised from OnSelection with the original sender and event arguments of the Click or
        /// SelectedIndexChanged.
        /// </summary>
        public event SelectedDelegate Selected;

        private System.Windows.Forms.ToolTip m_ToolTip = new ToolTip();

        public ValmebexListView()
        {
            this.Click += new EventHandler(OnClick);
            this.SelectedIndexChanged += new EventHandler(OnSelectedIndexChanged);
            this.Disposed += new EventHandler(OnDispose);
            ItemMouseHover += new ListViewItemMouseHoverEventHandler(OnMouseHover);
        }

        private void OnDispose(object sender, EventArgs e)
        {
            this.Click -= new EventHandler(OnClick);
            this.SelectedIndexChanged -= new EventHandler(OnSelectedIndexChanged);
            ItemMouseHover -= new ListViewItemMouseHoverEventHandler(OnMouseHover);
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelection(sender, e, false);
        }

        private void OnClick(object sender, EventArgs e)
        {
            OnSelection(sender, e, true);
        }

        private void OnMouseHover( object sender, ListViewItemMouseHoverEventArgs e)
        {
            if ( e.Item.ToolTipText != null )
            {
                // The tooltip belongs to the whole control rather than the item, so the last
                // hovered item's text stays until another item is hovered.
                m_ToolTip.SetToolTip(this, e.Item.ToolTipText);
            }
        }

        /// <summary>
        /// Example: clicking one item can raise Selected twice, once from the index change and once
        /// from the click; a click with three items selected raises nothing, but the index change
        /// still does.
        /// </summary>
        private void OnSelection(object sender, EventArgs e, bool bOnClick)
        {
            if (bOnClick && SelectedItems.Count > 1)
            {
                return;
            }
            else if (Selected != null)
            {
                Selected(sender, e);
            }
        }
    }
}
