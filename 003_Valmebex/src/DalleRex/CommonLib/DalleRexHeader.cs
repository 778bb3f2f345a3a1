using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Header label placed at the top or foot of a form.
	/// </summary>
	public class DalleRexHeader : Label
	{
		/// <summary>
		/// The text the header shows.
		/// </summary>
		public string LabelText
		{
			get { return Text; }
			set { Text = value; }
		}
	}
}
