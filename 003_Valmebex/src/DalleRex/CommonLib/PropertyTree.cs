using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public class PropertyTree : TreeView
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PropertyTree() : base()
		{
			AfterSelect+=new TreeViewEventHandler(OnAfterSelect);
		}

		#region Events

		/// <summary>
		/// This Event activates a node when it is selected
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Event Args</param>
		private void OnAfterSelect(object sender, TreeViewEventArgs e)
		{
			//Expand the node only if it isn't a item node
			if(e.Node.ImageIndex <= 1)
			{
				TreeNodeCollection nodes = (e.Node.Parent != null)? e.Node.Parent.Nodes:Nodes;
				foreach(TreeNode node in nodes)
					if(node != e.Node)node.Collapse();
				if(e.Node.IsExpanded)e.Node.Collapse();
				else
				{
					e.Node.Expand();
					// Opening a category selects its first child, which shows that child's page. A
					// category with no children sets the selection to null.
					SelectedNode = e.Node.FirstNode;
				}
			}
		}
		#endregion Events
	}
}
