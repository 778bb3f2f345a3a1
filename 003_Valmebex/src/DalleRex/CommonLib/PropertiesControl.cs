using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public class PropertiesControl : System.Windows.Forms.UserControl
	{
		//UI Elements
		internal PropertyTree trvProperties;

		//private members
		private int m_iTreeViewWidth = 100;
		private bool m_blnAutoSizeControls = false;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel pnlTabs;
		
		/// <summary>
		/// Pages collection
		/// </summary>
		public System.Collections.ArrayList Pages = new ArrayList();

		/// <summary>
		/// Event handler called, after node has been selected. Call with new AfterNodeSelectedEventHandler(...)
		/// </summary>
		public event AfterNodeSelectedEventHandler OnAfterNodeSelectedEventHandler;

		/// <summary>
		/// Gets or sets if child pages are docked fill.
		/// </summary>
		public bool DockFillPages
		{
			get { return m_blnAutoSizeControls; }
			// The DockFillPages flag is stored even when no pages have been added yet, and pages
			// added later follow it.
			set { SetAutoSize(value); }
		}
		/// <summary>
		/// Gets or sets which page is currently selected.
		/// </summary>
		public Control SelectedPage
		{
			get
			{
				TreeNode trn = trvProperties.SelectedNode;
				if(trn!=null)
				{
					// Page nodes carry their control in Tag; category nodes have a null Tag, so
					// selecting one gives null here.
					return trn.Tag as Control;
				}
				return null;
			}
			set
			{
				// A control that has no node, or a null value, leaves the selection unchanged.
				TreeNode trn = FindNode(value);
				if(trn!=null)
				{
					trvProperties.SelectedNode = trn;
				}
			}
		}
		/// <summary>
		/// Gets or sets the width of the tree view.
		/// </summary>
		public int TreeWidth
		{
			get{ return trvProperties.Width;}
			set{ trvProperties.Width = value;}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public PropertiesControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			m_iTreeViewWidth = trvProperties.Width;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PropertiesControl));
            this.trvProperties = new DalleRex.CommonLib.PropertyTree();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pnlTabs = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // trvProperties
            // 
            this.trvProperties.Dock = System.Windows.Forms.DockStyle.Left;
            this.trvProperties.HideSelection = false;
            this.trvProperties.HotTracking = true;
            this.trvProperties.ImageList = this.imageList1;
            this.trvProperties.Location = new System.Drawing.Point(0, 0);
            this.trvProperties.Name = "trvProperties";
            this.trvProperties.ShowLines = false;
            this.trvProperties.ShowPlusMinus = false;
            this.trvProperties.ShowRootLines = false;
            this.trvProperties.Size = new System.Drawing.Size(120, 288);
            this.trvProperties.TabIndex = 2;
            this.trvProperties.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.trvProperties_AfterCollapse);
            this.trvProperties.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.trvProperties_AfterExpand);
            this.trvProperties.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.trvProperties_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(120, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 288);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // pnlTabs
            // 
            this.pnlTabs.AutoScroll = true;
            this.pnlTabs.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlTabs.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTabs.Location = new System.Drawing.Point(123, 0);
            this.pnlTabs.Name = "pnlTabs";
            this.pnlTabs.Size = new System.Drawing.Size(349, 288);
            this.pnlTabs.TabIndex = 4;
            // 
            // PropertiesControl
            // 
            this.Controls.Add(this.pnlTabs);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.trvProperties);
            this.Name = "PropertiesControl";
            this.Size = new System.Drawing.Size(472, 288);
            this.Load += new System.EventHandler(this.PropertiesControl_Load);
            this.ResumeLayout(false);

		}
		#endregion

        #region Public Methods

        #region Main Node Properties
        /// <summary>
        /// Add a category.
        /// </summary>
        /// <param name="strCategory">Category name</param>
        /// <returns>The newly created node</returns>
        public TreeNode AddCategory(string strCategory)
        {
            return AddCategory(strCategory, null);
        }
        /// <summary>
        /// Add a category node.
        /// </summary>
        /// <param name="strCategory">category name</param>
        /// <param name="objParent">The parent node to add</param>
        /// <returns>The newly created node</returns>
        public TreeNode AddCategory(string strCategory, TreeNode objParent)
        {
            TreeNodeCollection objNodeCollection = (objParent != null) ? objParent.Nodes : trvProperties.Nodes;

            TreeNode trnNewNode = objNodeCollection.Add(strCategory);
            trnNewNode.ImageIndex = 0;
            trnNewNode.SelectedImageIndex = 1;
            return trnNewNode;
        }
        #endregion Main Node Properties

        #region Notebook page Properties
        /// <summary>
        /// Add a page node under a parent.
        /// </summary>
        /// <param name="trnParent">Parent node that the new node should be added to</param>
        /// <param name="objControl">The control shown as the page</param>
        /// <returns>The control that was added</returns>
        public Control AddPage(TreeNode trnParent, Control objControl)
        {
            //create tab
            Pages.Add(objControl);
            // Pages are pinned at the panel origin and start hidden. Only the page whose node is
            // selected is made visible, in AfterSelect.
            objControl.Top = 0; objControl.Left = 0; objControl.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            objControl.Visible = false;
            if (m_blnAutoSizeControls) objControl.Dock = DockStyle.Fill;
            pnlTabs.Controls.Add(objControl);

            //Add tag info
            TreeNode trnPage = trnParent.Nodes.Add(objControl.Text);
            // The image indices separate node kinds: 0 and 1 mark categories, 2 and 3 mark pages.
            // PropertyTree only expands nodes whose ImageIndex is 1 or less, so changing these
            // numbers changes which nodes expand on select.
            trnPage.ImageIndex = 3;
            trnPage.SelectedImageIndex = 2;
            trnPage.Tag = objControl;
            // The node and the control point at each other through Tag, so each can be found from
            // the other.
            objControl.Tag = trnPage;

            return objControl;
        }

       
        /// <summary>
        /// Remove a page from the search tree
        /// </summary>
        /// <param name="a_control">Control or page to remove.</param>
        public void RemovePage(Control a_control)
        {
            // The control is taken off the panel even if no matching node is found in the tree.
            pnlTabs.Controls.Remove(a_control);

            if (trvProperties.Nodes.Count > 0)
            {
                foreach (TreeNode trn in trvProperties.Nodes)
                {
                    if (RemovePageOrNode(trn, a_control, null)) return;
                }
            }
        }

        /// <summary>
        /// Remove a category from the search tree
        /// </summary>
        /// <param name="nodeToRemove">Node passed in to remove</param>
        public void RemoveCategory(TreeNode nodeToRemove)
        {
            if (trvProperties.Nodes.Count > 0)
            {
                foreach (TreeNode trn in trvProperties.Nodes)
                {
                    if (RemovePageOrNode(trn, null, nodeToRemove)) return;
                }
            }
        }

        /// <summary>
        /// Remove a page or node recursively
        /// </summary>
        /// <param name="parent">The parent node</param>
        /// <param name="controlToRemove">Control we want to find the related node for and remove it</param>
        /// <param name="nodeToRemove">Node we have specified to remove</param>
        /// <returns>Returns if we have found the node to remove and is removed it already</returns>
        private bool RemovePageOrNode(TreeNode parent, Control controlToRemove, TreeNode nodeToRemove)
        {
            // The parent itself is checked first, so a node at the top of this call can be removed
            // directly.
            if (controlToRemove != null)
            {
                if (parent.Tag == controlToRemove)
                {
                    parent.Remove();
                    return true;
                }
            }

            if (nodeToRemove != null)
            {
                if (parent == nodeToRemove)
                {
                    parent.Remove();
                    return true;
                }
            }
            
            foreach (TreeNode child in parent.Nodes)
            {
                if (controlToRemove != null)
                {
                    if (child.Tag == controlToRemove)
                    {
                        child.Remove();
                        return true;
                    }
                }
                else if (nodeToRemove != null)
                {
                    if (nodeToRemove == child)
                    {
                        child.Remove();                        
                    }
                }
            }

            // Every child is searched further on the recursive step.
            foreach (TreeNode child in parent.Nodes)
            {
                if (RemovePageOrNode(child, controlToRemove, nodeToRemove)) return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a control by given name
        /// </summary>
        /// <param name="name">Unique name for this control</param>
        /// <returns>If not found, null is returned</returns>
        public Control GetPageNode(string name)
        {
            TreeNode objPage = FindNode(null, name, null);
            if (objPage != null)
            {
                if (objPage.Tag != null)
                {
                    return objPage.Tag as Control;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds a node with the given control as a tag
        /// </summary>
        /// <param name="control">Control to find, which appears in a node object</param>
        /// <returns>If not found returns null</returns>
        private TreeNode FindNode(Control control)
        {
            if (control == null) return null;
            else return FindNode(control, null, null);
        }

        /// <summary>
        /// Finds recursively the page with the given name or control and returns the node
        /// </summary>
        /// <param name="objToFind">Found for this control</param>
        /// <param name="name">Name of the control to find</param>
        /// <param name="objParent">Recursive function, parent node</param>
        /// <returns>If not found returns null</returns>
        private TreeNode FindNode(Control objToFind, string name, TreeNode objParent)
        {
            TreeNode objPage=null;
            TreeNodeCollection nodeCollection = (objParent != null) ? objParent.Nodes : trvProperties.Nodes;

            foreach (TreeNode objNodeChild in nodeCollection)
            {
                //If we are finding something specific
                if (name != null)
                {
                    // Names are compared by node text without regard to case, and the first match
                    // in breadth-then-depth order wins. When a name is given, the control argument
                    // is ignored.
                    if (objNodeChild.Text.ToUpper() == name.ToUpper())
                    {
                        objPage = objNodeChild;
                        return objPage;
                    }
                }
                else if (objToFind != null)
                {
                    if (objNodeChild.Tag != null)
                    {
                        //Only nodes that have controls
                        Control objControl = objNodeChild.Tag as Control;
                        if (objControl != null)
                        {
                            if (objToFind == objControl)
                            {
                                objPage = objNodeChild;
                                return objPage;
                            }
                        }
                    }
                }
            }

            //Recursive call this function for all nodes
            foreach (TreeNode objNodeChild in nodeCollection)
            {
                TreeNode ret = FindNode(objToFind, name, objNodeChild);
                if (ret != null) return ret;
            }

            return null;
        }

        #endregion Notebook page Properties

        #region Node Clicks
        /// <summary>
        /// Gets a root node by given name
        /// </summary>
        /// <param name="strCategoryName">Unique name for this control</param>
        /// <returns>If not found, null is returned</returns>
        public TreeNode GetCategoryNode(string strCategoryName)
        {
            return GetCategoryNode(strCategoryName, null);
        }
        /// <summary>
        /// Gets a root node by given name
        /// </summary>
        /// <param name="strCategoryName">Unique name for this control</param>
        /// <param name="objParent">For recursive - Parent node information</param>
        /// <returns>If not found, null is returned</returns>
        public TreeNode GetCategoryNode(string strCategoryName, TreeNode objParent)
        {
            TreeNode objPage = FindNode(null, strCategoryName, objParent);
            if (objPage != null)
            {
                // A node with a Tag is a page, so a page that shares the category's name gives
                // null here rather than a category.
                if (objPage.Tag == null)
                {
                    return objPage; 
                }
            }

            return null;
        }
        #endregion Node Clicks

        #region Get Categories/Pages
        /// <summary>
        /// This function returns an array list of Categories for the given parent node
        /// </summary>
        /// <returns>An array list contain the categories that belong in the parent node</returns>
        public ArrayList GetCategories()
        {
            return GetCategories(null);
        }
        /// <summary>
        /// This function returns an array list of Categories for the given parent node
        /// </summary>
        /// <param name="objParent">Parent node to retrieve the categories in</param>
        /// <returns>An array list contain the categories that belong in the parent node</returns>
        public ArrayList GetCategories(TreeNode objParent)
        {
            ArrayList objReturn = new ArrayList();
            TreeNodeCollection nodeCollection = (objParent != null) ? objParent.Nodes : trvProperties.Nodes;

            foreach (TreeNode objNodeChild in nodeCollection)
                if (objNodeChild.Tag == null)objReturn.Add(objNodeChild.Text);
            return objReturn;
        }

        /// <summary>
        /// This function returns an array list of Pages for the given parent node
        /// </summary>
        /// <param name="strCategoryName">Parent node to retrieve the pages in</param>
        /// <returns>An array list contains all the pages in the parent node</returns>
        public ArrayList GetCategoryPages(string strCategoryName)
        {
            // A category name that is not found gives a null parent, so the pages listed are those
            // at the root.
            return GetCategoryPages(strCategoryName, GetCategoryNode(strCategoryName));
        }
        /// <summary>
        /// This function returns an array list of Pages for the given parent node
        /// </summary>
        /// <param name="strCategoryName">Parent node to retrieve the pages in</param>
        /// <param name="objParent">Category node to retrieve from the root</param>
        /// <returns>An array list contain the pages that are in the category</returns>
        public ArrayList GetCategoryPages(string strCategoryName, TreeNode objParent)
        {
            ArrayList objReturn = new ArrayList();
            TreeNodeCollection nodeCollection = (objParent != null) ? objParent.Nodes : trvProperties.Nodes;

            foreach (TreeNode objNodeChild in nodeCollection)
            {
                if (objNodeChild.Tag != null) objReturn.Add(objNodeChild.Tag);
            }
            return objReturn;
        }

        /// <summary>
        /// Fits the pages to the most biggest item to ensure all user controls
        /// </summary>
        public void FitPages()
        {
            int intHeight = 0;
            int intWidth = 0;

            foreach (Control objControl in Pages)
            {
                if (objControl.Height > intHeight) intHeight = objControl.Height;
                if (objControl.Width > intWidth) intWidth = objControl.Width;
            }

            //Expand parent container 
            this.Parent.Height -= this.Height;
            this.Parent.Height += intHeight;
            this.Parent.Width += intWidth - (this.Width - (trvProperties.Width + splitter1.Width));
        }
        #endregion Get Categories/Pages

        #endregion Public Methods

        #region Support Functions
        private void SetAutoSize(bool a_blnFill)
        {
            // The flag is set before the loop, so it changes even when no page exists.
            m_blnAutoSizeControls = a_blnFill;
            foreach (Control objControl in pnlTabs.Controls)
            {
                if (a_blnFill)
                    objControl.Dock = DockStyle.Fill;
                else
                    objControl.Dock = DockStyle.None;
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// After Selection Occurs, update the Form to show which form represented by the node is to be visible.
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Args</param>
        private void trvProperties_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag != null)
            {
                Control objControl = e.Node.Tag as Control;
                // Every other page is hidden before the selected one is shown, so at most one page
                // is visible at a time.
                foreach (Control objPageControl in Pages)
                {
                    if (objPageControl != objControl)
                        objPageControl.Visible = false;
                }

                // This line throws if a node's Tag is not a Control.
                objControl.Visible = true;

                if (OnAfterNodeSelectedEventHandler != null) OnAfterNodeSelectedEventHandler(this, e);
            }
        }

        /// <summary>
        /// Respond to the expand of a node (change image)
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Arguments</param>
        private void trvProperties_AfterExpand(object sender, TreeViewEventArgs e)
        {
            // Only root categories change their image on expand. The child that belongs to the
            // visible page is then reselected, so the shown page stays tied to the selection.
            if (e.Node.Parent == null)
            {
                e.Node.ImageIndex = 1;
                TreeNodeCollection trnChildren = e.Node.Nodes;
                foreach (Control objControl in Pages)
                {
                    if (objControl.Visible)
                    {
                        foreach (TreeNode objPage in trnChildren)
                        {
                            if (objPage.Tag as Control == objControl)
                            {
                                trvProperties.SelectedNode = objPage;
                                break;
                            }
                        }
                        // The loop stops at the first visible page, whether or not its node sits
                        // under this category.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Respond to the collapse of a node (change image)
        /// </summary>
        /// <param name="sender">Event Sender</param>
        /// <param name="e">Event Arguments</param>
        private void trvProperties_AfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Parent == null)
                e.Node.ImageIndex = 0;
        }
        #endregion Events

        private void PropertiesControl_Load(object sender, EventArgs e)
        {
            //Resizing forces the tree view to lay itself out at the correct size
            int x = trvProperties.Width;
            trvProperties.Width = 300;
            trvProperties.Width = 5;
            trvProperties.Width = x;
        }

    }
}
