using System;
using System.Windows.Forms;
using System.Threading;

namespace DalleRex.CommonLib
{
	/// <summary>
	///     PW Key press and other common text box macros
	/// </summary>
	public class PWKeyPress
	{
		#region Constructors

		/// <summary>
		/// Constructor for loading from the system
		/// </summary>
		public	PWKeyPress()
		{
		}

		#endregion

		#region Public Methods



		/// <summary>
		///     Check if one more input char is acceptable
		/// </summary>
		public static bool Validate(ComboBox a_objComboBox,    char a_chrKeyPress)
		{
			return Validate(a_objComboBox.Text, a_chrKeyPress, true);
		}

		/// <summary>
		///     Check if one more input char is acceptable
		/// </summary>
		public static bool Validate(TextBox a_objTextBox,    char a_chrKeyPress)
		{
			return Validate(a_objTextBox.Text, a_chrKeyPress, true);
		}

		/// <summary>
		///     To check if one more input char is valid or not
		/// </summary>
		public static bool Validate(string a_strText,   char a_chrKeyPress)
		{
			return Validate(a_strText, a_chrKeyPress, true);
		}

		/// <summary>
		/// Returns true when the key should be rejected, so the result fits
		/// KeyPressEventArgs.Handled. Backspace is always accepted. One separator and one minus are
		/// allowed, at any position. For example, with text "-1.5" in an en-US culture, '.', '-'
		/// and 'a' are rejected but '7' is accepted.
		/// </summary>
		public static bool Validate(string a_strText,   char a_chrKeyPress, bool bFloat)
		{
			// uses the decimal separator from the regional settings
			bool	   bRetVal = true;
		
			// Only the first character of the culture's separator is used.
			char		chrRegionalSeparator = Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];

			bool	   bNoDot  = ( a_strText.IndexOf(chrRegionalSeparator) == -1);
			bool       bNoMinus = (a_strText.IndexOf('-') == -1);

			// by default, the string includes all valid char for float
			// 0x08 == Backspace
			string validChars = "-\x08"+ "1234567890";
			if (bFloat)
				validChars = chrRegionalSeparator.ToString() + validChars;

			// If text already contains a dot, remove from the valid ones.
			// Similarly, if there is a minus
			int dotPosition=1; // bottom idiot proofing ;-D
			if (!bNoDot)
			{
				validChars = validChars.Remove(0, 1);
				dotPosition--;
			}
			if (!bNoMinus)
			{
				validChars = validChars.Replace("-","");
			}


			char [] chrValid = validChars.ToCharArray();

			foreach (char each in chrValid )
			{
				if(a_chrKeyPress == each)
					bRetVal = false;
			}

			if(a_chrKeyPress == '\x08')
				bRetVal = false;

			return bRetVal;
		}	

		/// <summary>
		///     To check if one more input char is valid or not for a phone number
		/// </summary>
		public static bool ValidatePhoneNumber(char a_chrKeyPress)
		{
			bool	   bRetVal = true;
		
			// Same inverted result as Validate. '+' is not listed; CopyPasteTextBox lets it
			// through only as the first pasted character.
			char[] chrValid = new Char[]{'-', '\x08', '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', ','};

			foreach (char each in chrValid )
			{
				if(a_chrKeyPress == each)
					bRetVal = false;
			}
			return bRetVal;
		}	

		/// <summary>
		///     Check if it is a valid char for a windows file name
		/// </summary>
		public static bool ValidateFileName(char a_chrKeyPress)
		{
			bool       bRetVal = true;
			// Returns false for a reserved character, the reverse of Validate's convention, so
			// Handled needs the negated result.
			char[]     chrArray = {'\\', '/', ':', '*', '?', '"', '<', '>', '|'};

			foreach(char chrIndex in chrArray)
			{
				if(chrIndex == a_chrKeyPress)
				{
					bRetVal = false;
					break;
				}
			}
			return bRetVal;
		}
		#endregion
	
		/// <summary>
		///     Implement the functions of copy and paste of a text box
		/// </summary>
		/// <remarks>
		///     It integrates the functions of copy and paste of a text box. It need 
		///     to add into the KeyDown event to implement the function. Pasted text
		///     must be in Phone format (an optional leading '+', then only digits,
		///     '-' and ',').
		/// </remarks>
		/// <param name="sender">The sender of the KeyDown event</param>
		/// <param name="e">The arguments of the KeyDown Event</param>
		/// <returns>true if it need to handle the KeyPress event</returns>
		public static bool CopyPasteTextBox(object sender, KeyEventArgs e)
		{
			
			// The return value is true for every Ctrl combination that reaches the end, whether or
			// not it was C or V.
			if (!e.Control)
			{   
				// if it isn't a ctrl + key, return normal
				return false;
			}
			
			switch (e.KeyCode)
			{
				case Keys.C:        // if press ctrl + c
					// Sender is cast to TextBox, so any other control throws InvalidCastException.
					// An empty selection leaves the clipboard as it is; Clipboard.SetText refuses empty text.
					if (((TextBox)sender).SelectedText.Length > 0)
						Clipboard.SetText(((TextBox)sender).SelectedText);	// Copy to the clipboard
					e.Handled = true;
					break;
				case Keys.V:        // if press ctrl + v
					e.Handled = true;   // Cancle the key and use our operation
					// A leading '+' is skipped by the check but still pasted. "+44-20,1" passes,
					// while "12 34" is refused because of the space.
					int startIndex = (Clipboard.GetText().Length > 0 && Clipboard.GetText()[0] == '+')?1:0;
					for (int i=startIndex; i < Clipboard.GetText().Length; i++)
					{
						if (ValidatePhoneNumber(Clipboard.GetText()[i]))
						{   // If there is a invalid char in the clipboard, cancle the operatin
							return false;
						}
					}
					// change the selected text
					((TextBox)sender).SelectedText = Clipboard.GetText();
					break;
				default:
					break;
			}
			
			return true;
		}
		
	}
}
