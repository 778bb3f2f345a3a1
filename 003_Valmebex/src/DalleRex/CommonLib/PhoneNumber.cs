using System.Text;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// A telephone number; spaces, dashes, dots and brackets are dropped and a leading "00"
	/// international prefix is read as "+".
	/// </summary>
	public class PhoneNumber
	{
		private string m_strNumber = "";

		public PhoneNumber(string a_strNumber)
		{
			StringBuilder sb = new StringBuilder();
			foreach (char c in a_strNumber)
				if (char.IsDigit(c) || (c == '+' && sb.Length == 0))
					sb.Append(c);
			m_strNumber = sb.ToString();
			if (m_strNumber.StartsWith("00"))
				m_strNumber = "+" + m_strNumber.Substring(2);
		}

		/// <summary>
		/// The number with a leading "+".
		/// </summary>
		public string InternationalNumber
		{
			get { return m_strNumber.StartsWith("+") ? m_strNumber : "+" + m_strNumber.TrimStart('0'); }
		}

		/// <summary>
		/// The digits of the number without "+" and leading zeros.
		/// </summary>
		public string LocalNumber
		{
			get { return m_strNumber.TrimStart('+').TrimStart('0'); }
		}

		public override string ToString()
		{
			return m_strNumber;
		}
	}
}
