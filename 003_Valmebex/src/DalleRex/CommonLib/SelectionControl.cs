/*
 * Two-pane container: a SelectionBox on the left lists titled pages, and picking one places the
 * Control given for that title in the area to its right. Add hands the page control to the box as
 * the item's tag. The OnSelected handler swaps that control in, removing the previously shown page
 * from Controls first. The other properties pass straight through to the inner box.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
    public class SelectionControl : UserControl
    {
        private SelectionBox m_Selector;
        /// <summary>
        /// The page now hosted on the right; null until the first selection.
        /// </summary>
        private Control m_CurrentControl = null;
        private System.ComponentModel.IContainer components = null;

        public SelectionControl()
        {
            InitializeComponent();

            m_Selector.OnSelected += new 
                SelectionBox.ItemSeleted(m_Selector_OnSelected);
        }

        [Category("SelectionBox")]
        public int ItemHeight
        {
            get { return m_Selector.ItemHeight; }
            set { m_Selector.ItemHeight = value; }
        }

        [Category("SelectionBox")]
        public int ItemWidth
        {
            // Sets the width of the whole list box. This fixes the width of items added afterwards
            // and changes the page area at the next selection.
            get { return m_Selector.Width; }
            set { m_Selector.Width = value; }
        }

        [Category("SelectionBox")]
        public Color BorderInner
        {
            get { return m_Selector.BorderInner; }
            set { m_Selector.BorderInner = value; }
        }

        [Category("SelectionBox")]
        public Color BorderOuter
        {
            get { return m_Selector.BorderOuter; }
            set { m_Selector.BorderOuter = value; }
        }

        [Category("SelectionBox")]
        public int SelectedIndex
        {
            get { return m_Selector.SelectedIndex; }
            set { m_Selector.SelectedIndex = value; }
        }

        /// <summary>
        /// Passes through the box's Selected, which yields the list entry itself, a panel, rather
        /// than the page control given to Add.
        /// </summary>
        [Category("SelectionBox")]
        public Control Selected
        {
            get { return m_Selector.Selected as Control; }
            set { m_Selector.Selected = value; }
        }

        [Category("SelectionBox")]
        public int Count
        {
            get { return m_Selector.Count; }
        }


        public void Add(string title, Control item)
        {
            m_Selector.Add(title, item);
        }

        /// <summary>
        /// Tags that are not Controls are ignored and the current page stays. Layout is computed
        /// only here: with this control 435 wide and the list 136 by 268, the page goes to (141, 5)
        /// with size 435 − 136 − 10 = 289 by 268 − 10 − 2 = 256.
        /// </summary>
        void m_Selector_OnSelected(object tag)
        {
            
            if (tag is Control)
            {
                int nMargin = 5;
                if (m_CurrentControl != null)
                {
                    // Remove does not dispose the page, and the list item still holds it as its
                    // tag, so it can be shown again when its entry is picked.
                    this.Controls.Remove(m_CurrentControl);
                }
                m_CurrentControl = (Control)tag;

                m_CurrentControl.Location = new Point(
                    m_Selector.Right + nMargin, m_Selector.Top + nMargin);

                m_CurrentControl.Size = new Size(
                    // Allow a border space
                    this.Width - (m_Selector.Width) - (nMargin * 2),
                    // Allow border space
                    m_Selector.Height - (nMargin * 2) - 2);

                m_CurrentControl.Visible = true;

                this.Controls.Add(m_CurrentControl);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectionControl));
            this.m_Selector = new DalleRex.CommonLib.SelectionBox();
            this.SuspendLayout();
            // 
            // m_Selector
            // 
            this.m_Selector.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left))));
            this.m_Selector.BackColor = System.Drawing.Color.Navy;
            this.m_Selector.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_Selector.BackgroundImage")));
            this.m_Selector.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.m_Selector.BorderInner = System.Drawing.Color.Navy;
            this.m_Selector.BorderOuter = System.Drawing.Color.SlateGray;
            this.m_Selector.ItemHeight = 20;
            this.m_Selector.Location = new System.Drawing.Point(0, 0);
            this.m_Selector.Name = "m_Selector";
            this.m_Selector.Selected = null;
            this.m_Selector.SelectedIndex = -1;
            this.m_Selector.Size = new System.Drawing.Size(136, 268);
            this.m_Selector.TabIndex = 0;
            // 
            // SelectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Selector);
            this.DoubleBuffered = true;
            this.Name = "SelectionControl";
            this.Size = new System.Drawing.Size(435, 268);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
