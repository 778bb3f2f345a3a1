/*
 * Scrollable list of clickable entries, each a SelectionItem panel with a caption and an arbitrary
 * tag object. Add stacks the items vertically inside a fixed margin and hooks their MouseDown. A
 * click, or setting SelectedIndex or Selected, marks one item selected, clears the rest, repaints
 * and raises OnSelected with that item's tag. The box and its items paint through offscreen
 * bitmaps over the box's BackgroundImage, with background erasing turned off. GetBitmap is a
 * separate static loader for images embedded in the assembly.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace DalleRex.CommonLib
{
    internal partial class SelectionBox : ScrollableControl
    {
        /// <summary>
        /// Handlers receive the chosen item's tag, not the item, so subscribers get back whatever
        /// object was passed to Add.
        /// </summary>
        public delegate void ItemSeleted(object tag);

        public event ItemSeleted OnSelected;

        #region Private Members

        private List<SelectionItem> m_Items = new List<SelectionItem>();

        /// <summary>
        /// Read only inside Add, so a change affects the position and height of items added later,
        /// not existing ones.
        /// </summary>
        private int m_ItemHeight = 20;

        /// <summary>
        /// Pixels kept between the box edge and the items on the left, right and top.
        /// </summary>
        private const int m_BorderWidth = 5;

        private SolidBrush m_BorderInner = 
            new SolidBrush(Color.White);

        private SolidBrush m_BorderOuter =
            new SolidBrush(Color.Gray);

        private bool m_Added = false;

        #endregion


        #region Public Members

        public int ItemHeight
        {
            get { return m_ItemHeight; }
            set { m_ItemHeight = value; }
        }

        /// <summary>
        /// Setting either border color repaints at once, through Invalidate followed by Refresh.
        /// </summary>
        public Color BorderInner
        {
            get { return m_BorderInner.Color; }
            set
            {
                m_BorderInner.Color = value;
                this.Invalidate();
                this.Refresh();
            }
        }

        public Color BorderOuter
        {
            get { return m_BorderOuter.Color; }
            set
            {
                m_BorderOuter.Color = value;
                this.Invalidate();
                this.Refresh();
            }
        }

        public int Count
        {
            get { return m_Items.Count; }
        } 

        /// <summary>
        /// Returns the index of the first selected item, or -1 when none is selected.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    if (m_Items[i].Selected)
                    {
                        return i;
                    }
                }
                return -1;
            }
            // Selects the item at value and deselects all others. A value outside 0 to Count-1,
            // such as -1, just clears the selection and raises no event. OnSelected fires inside
            // the loop, before later items are cleared and before the repaint.
            set
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    if (i == value)
                    {
                        m_Items[i].Selected = true;
                        if (OnSelected != null)
                        {
                            OnSelected(m_Items[i].Tag);
                        }

                    }
                    else
                    {
                        m_Items[i].Selected = false;
                    }
                }
                this.Invalidate();
                this.Refresh();
            }
        }


        /// <summary>
        /// Gets the SelectionItem itself, not its tag. The setter matches by reference against the
        /// stored items, so only an object from this getter selects anything; any other value, null
        /// included, clears the selection.
        /// </summary>
        public object Selected
        {
            get
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    if (m_Items[i].Selected)
                    {
                        return m_Items[i];
                    }
                }
                return null;
            }
            set
            {
                for (int i = 0; i < m_Items.Count; i++)
                {
                    if (m_Items[i] == value)
                    {
                        m_Items[i].Selected = true;
                        if (OnSelected != null)
                        {
                            OnSelected(m_Items[i].Tag);
                        }
                    }
                    else
                    {
                        m_Items[i].Selected = false;
                    }
                }
                this.Invalidate();
                this.Refresh();
            }
        }

        #endregion

        #region Public Methods

        public SelectionBox()
        {
            InitializeComponent();
            this.AutoScroll = true;     //Enable Autoscroll
            this.DoubleBuffered = true;
            
        }

        /// <summary>
        /// Position comes from the item count, not from the previous item: item n (0-based) goes to
        /// y = n × ItemHeight + 5. For example, with height 20 the third item sits at 45. Each item
        /// spans the box width minus 5 on both sides and stretches with the box through its Left
        /// and Right anchors.
        /// </summary>
        public void Add(string name, object tag)
        { 
            SelectionItem item = new SelectionItem(name, tag);

            // Colors are copied at this point, so later changes to the box's BackColor or
            // ForeColor do not reach existing items.
            item.BackColor = this.BackColor;
            item.Parent = this; 
            item.Anchor = AnchorStyles.Top | AnchorStyles.Left |
                AnchorStyles.Right;
            item.ForeColor = this.ForeColor;
            
            int top = 0;
            if (m_Items.Count == 0)
            {
                // Add the top margin
                item.Location = new Point(m_BorderWidth, m_BorderWidth);
            }
            else
            {
                // Add the top margin
                top = m_Items.Count * this.ItemHeight;
                item.Location = new Point(m_BorderWidth, top + m_BorderWidth); 
            }
            item.Size = new Size(this.Width - (m_BorderWidth*2),this.ItemHeight); 
            
            m_Items.Add(item);

            // Every item shares this one handler, which finds the clicked item from sender.
            item.MouseDown += new MouseEventHandler(item_MouseDown);

            this.Invalidate();
            this.Controls.Add(item);
            

        }


        #endregion

        #region Implementation

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = Color.White;
            this.Name = "SelectionBox";
            this.Size = new System.Drawing.Size(180, 263);
            this.ResumeLayout(false);

        }


        #endregion

        #region Events

        /// <summary>
        /// Unlike the SelectedIndex setter, this clears every other item and repaints first, and
        /// only then raises OnSelected.
        /// </summary>
        void item_MouseDown(object sender, MouseEventArgs e)
        {
            SelectionItem item = sender as SelectionItem;

            if (item != null)
            {
                item.Selected = true;

                foreach (SelectionItem it in m_Items)
                {
                    if (it != item)
                    {
                        it.Selected = false;
                    }
                }

                this.Invalidate();
                this.Refresh();

                if (OnSelected != null)
                {
                    OnSelected(item.Tag);
                }

            }
        }

        /// <summary>
        /// Left empty so the control never erases its background; OnPaint covers the whole client
        /// area itself.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // BackgroundImage is stretched to 50 pixels wider and 10 taller than the client area
            // and drawn into an offscreen bitmap. That bitmap is then copied to the screen in one
            // step.
            Bitmap map = new Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            Graphics g = Graphics.FromImage(map);

            g.DrawImage(this.BackgroundImage, 0, 0,
                this.ClientRectangle.Width + 50, this.ClientRectangle.Height + 10);
        

            e.Graphics.DrawImage(map, 0, 0);
            g.Dispose();
            map.Dispose();

        }

        #endregion

        #region Service

        /// <summary>
        /// Looks up the embedded resource DalleRex.CommonLib.Images.&lt;name&gt;.bmp. Any exception
        /// while opening or decoding it is written to debug output, and the method returns null.
        /// </summary>
        public static Bitmap GetBitmap(string name)
        {
            Assembly thisExe;
            thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            object img = null;
    
            try
            {
                string str = string.Format("DalleRex.CommonLib.Images.{0}.bmp",name);
                System.IO.Stream file = thisExe.GetManifestResourceStream(str);
                img = new Bitmap(file);
            }
            catch(System.Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
    
            if (img != null)
            {
                if (img is Bitmap)
                {
                    return (Bitmap)img;
                }
            }
            
            return null;
            
        }

        #endregion
    }
}
