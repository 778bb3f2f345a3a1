/*
 * One entry of the SelectionBox, drawn as a panel whose normal, hovered or selected condition is
 * kept in a single state value. Mouse enter and leave switch the hover state unless the item is
 * selected, and the owning box sets Selected on clicks. PaintEx draws through an offscreen bitmap.
 * A selected item gets a gradient with navy text; any other item gets the matching slice of the
 * parent's background image with dark gray text. The caption is centered but never starts left of
 * 5 pixels.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace DalleRex.CommonLib
{
    partial class SelectionBox
    {

        #region Nested Types

        private class SelectionItem : Panel
        {
            /// <summary>
            /// Only one state holds at a time, so an item cannot be selected and hovered together.
            /// </summary>
            public enum State
            {
                Normal = 0,
                Selected = 1,
                Focused = 2
            }

            #region Private Members

            private State m_State = State.Normal;

            #endregion

            #region Public Members

            /// <summary>
            /// Shares m_State with Selected. Setting either to false returns the state to Normal,
            /// which also clears the other flag; e.g. HasFocus = false on a selected item deselects
            /// it.
            /// </summary>
            public bool HasFocus
            {
                get { return m_State == State.Focused; }
                set 
                {
                    if (value)
                        m_State = State.Focused;
                    else
                        m_State = State.Normal;
                }
            }


            public bool Selected
            {
                get { return m_State == State.Selected; }
                set 
                {
                    if (value)
                        m_State = State.Selected;
                    else
                        m_State = State.Normal;
                }
            }
 
            #endregion

            #region Public Methods

            public SelectionItem(string name, object tag)
            {
                this.Text = name;
                this.Tag = tag;

                this.MouseEnter += new EventHandler(SelectionItem_MouseEnter);
                this.MouseLeave += new EventHandler(SelectionItem_MouseLeave);
            }

            

            #endregion

            #region Event Handlers

            /// <summary>
            /// Hover changes are skipped while the item is selected, so leaving it does not wipe
            /// the selection through the shared state.
            /// </summary>
            void SelectionItem_MouseLeave(object sender, EventArgs e)
            {
                if (!this.Selected)
                {
                    this.HasFocus = false;
                    this.Invalidate();
                    this.Refresh();
                }
            }

            void SelectionItem_MouseEnter(object sender, EventArgs e)
            {
                if (!this.Selected)
                {
                    this.HasFocus = true;
                    this.Invalidate();
                    this.Refresh();
                }
            }

            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                PaintEx(e);
            }

            public void PaintEx(PaintEventArgs e)
            {
                Bitmap bitmap =
                    new Bitmap(this.ClientRectangle.Width,
                    this.ClientRectangle.Height);

                Graphics graphics = Graphics.FromImage(bitmap);

                SolidBrush text = this.Selected ?
                    new SolidBrush(Color.Navy) :
                    new SolidBrush(Color.DarkGray);

                // Only Selected is checked here, so Focused and Normal items are drawn the same
                // way.
                if (this.Selected)
                {
                    using (LinearGradientBrush gradient = new
                        LinearGradientBrush(this.ClientRectangle,
                        Color.White, Color.LightGray,
                        LinearGradientMode.Vertical))
                        graphics.FillRectangle(gradient,
                        this.ClientRectangle);
                }
                else
                {
                    // The y offset is the parent's Top minus this item's Top, so items lower in
                    // the list draw the image further up. For example, with the box at Top 0 and
                    // the item at Top 45, the image starts at -45.
                    graphics.DrawImage(
                        this.Parent.BackgroundImage, 0,
                        this.Parent.Top - this.Top,
                        this.Parent.Width + 50, this.Parent.Height);
                    
                }



                StringFormat sf = new StringFormat();
                sf.Trimming = StringTrimming.EllipsisCharacter; 

                SizeF s = e.Graphics.MeasureString(Text, this.Font);
                // Centers the caption, measured on the screen graphics. For example, width 170 and
                // a 200-pixel caption give 85 − 100 = −15, which the clamp below raises to 5.
                int nLeft = (this.Width / 2) - ((int)(s.Width / 2.0));
                int nTop = (this.Height / 2) - ((int)(s.Height / 2.0));

                if (nLeft < 5)
                {
                    nLeft = 5;
                }

                graphics.DrawString(Text, this.Font, text,
                    (float)nLeft, (float)nTop, sf); 

                // Copies the finished bitmap to the screen in one call, then disposes every GDI
                // object created above.
                e.Graphics.DrawImage(bitmap,
                    this.ClientRectangle);

                sf.Dispose();
                text.Dispose();
                graphics.Dispose();
                bitmap.Dispose();
            

            }

            #endregion
        }

        #endregion
    }
}
