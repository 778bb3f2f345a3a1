using System.Drawing;
using System.Drawing.Printing;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// The area inside the page margins, in the coordinates of the page's Graphics, whose origin is
	/// the printer's physical offset (hard margin) rather than the paper's edge.
	/// </summary>
	public class PrinterBounds
	{
		private Rectangle m_rcBounds;

		public PrinterBounds(PrintPageEventArgs e)
		{
			PageSettings objSettings = e.PageSettings;
			Margins objMargins = objSettings.Margins;
			Rectangle rcPage = e.PageBounds;

			m_rcBounds = new Rectangle(
				objMargins.Left - (int)objSettings.HardMarginX,
				objMargins.Top - (int)objSettings.HardMarginY,
				rcPage.Width - objMargins.Left - objMargins.Right,
				rcPage.Height - objMargins.Top - objMargins.Bottom);
		}

		/// <summary>
		/// The printable area inside the margins.
		/// </summary>
		public Rectangle Bounds
		{
			get { return m_rcBounds; }
		}
	}
}
