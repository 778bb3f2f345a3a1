using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// A message box with no owner form, so it can be raised from code that has no window at hand.
	/// </summary>
	public static class ModelessMessageBox
	{
		/// <summary>
		/// Shows a text with an OK button.
		/// </summary>
		public static DialogResult Show(string a_strText)
		{
			return Show(a_strText, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Shows a text with a caption, buttons and an icon, and returns the button pressed.
		/// </summary>
		public static DialogResult Show(string a_strText, string a_strCaption, MessageBoxButtons a_Buttons,
			MessageBoxIcon a_Icon, MessageBoxDefaultButton a_DefaultButton)
		{
			return MessageBox.Show(a_strText, a_strCaption, a_Buttons, a_Icon, a_DefaultButton);
		}
	}
}
