using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Called after a node of the properties tree has been selected and its page shown.
	/// </summary>
	public delegate void AfterNodeSelectedEventHandler(object sender, TreeViewEventArgs e);
}
