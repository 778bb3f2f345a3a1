using System;
using System.Drawing;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// 12 or 24 hour display of a clock.
	/// </summary>
	public enum ClockFormat
	{
		Twelvem_HourFormat,
		TwentyFour_HourFormat
	}

	/// <summary>
	/// Whether a timer counts down to zero or up like a stop watch.
	/// </summary>
	public enum ClockType
	{
		CountDown,
		StopWatch
	}

	/// <summary>
	/// Shape of the two dots of a colon panel.
	/// </summary>
	public enum ColonType
	{
		Rectangular,
		Circular
	}

	/// <summary>
	/// One panel of a digital clock: a seven segment digit or a colon, drawn in a rectangle.
	/// </summary>
	public class DigitalDisplay
	{
		// Segments a..g (top, top right, bottom right, bottom, bottom left, top left, middle) lit per digit.
		private static readonly int[] m_SegmentMasks = { 0x3F, 0x06, 0x5B, 0x4F, 0x66, 0x6D, 0x7D, 0x07, 0x7F, 0x6F };

		private Rectangle m_rect = Rectangle.Empty;
		private Rectangle[] m_Segments = new Rectangle[7];
		private Color m_PenColor = Color.GreenYellow;
		private Color m_DimPen = Color.Black;

		/// <summary>
		/// Colour of lit segments.
		/// </summary>
		public Color PenColor
		{
			get { return m_PenColor; }
			set { m_PenColor = value; }
		}

		/// <summary>
		/// Colour of unlit segments.
		/// </summary>
		public Color DimPen
		{
			get { return m_DimPen; }
			set { m_DimPen = value; }
		}

		/// <summary>
		/// Works out the segment rectangles for a panel placed at rect.
		/// </summary>
		public void CalculateAllParameters(Rectangle rect)
		{
			m_rect = rect;
			int t = Math.Max(1, rect.Width / 6);
			int half = rect.Height / 2;
			int x = rect.X, y = rect.Y, w = rect.Width, h = rect.Height;
			m_Segments[0] = new Rectangle(x + t, y, w - 2 * t, t);
			m_Segments[1] = new Rectangle(x + w - t, y + t, t, half - t);
			m_Segments[2] = new Rectangle(x + w - t, y + half, t, half - t);
			m_Segments[3] = new Rectangle(x + t, y + h - t, w - 2 * t, t);
			m_Segments[4] = new Rectangle(x, y + half, t, half - t);
			m_Segments[5] = new Rectangle(x, y + t, t, half - t);
			m_Segments[6] = new Rectangle(x + t, y + half - t / 2, w - 2 * t, t);
		}

		/// <summary>
		/// Draws the digit (0-9) in the panel.
		/// </summary>
		public void Draw(int digit, Graphics g)
		{
			if (g == null)
				return;
			int mask = (digit >= 0 && digit <= 9) ? m_SegmentMasks[digit] : 0;
			using (SolidBrush lit = new SolidBrush(m_PenColor), dim = new SolidBrush(m_DimPen))
			{
				for (int i = 0; i < m_Segments.Length; i++)
					g.FillRectangle((mask & (1 << i)) != 0 ? lit : dim, m_Segments[i]);
			}
		}

		/// <summary>
		/// Draws the two dots of a colon, lit or unlit.
		/// </summary>
		public void DrawColon(Graphics g, ColonType type, bool lit)
		{
			if (g == null)
				return;
			int d = Math.Max(1, m_rect.Width / 2);
			int x = m_rect.X + (m_rect.Width - d) / 2;
			Rectangle upper = new Rectangle(x, m_rect.Y + m_rect.Height / 3 - d / 2, d, d);
			Rectangle lower = new Rectangle(x, m_rect.Y + 2 * m_rect.Height / 3 - d / 2, d, d);
			using (SolidBrush brush = new SolidBrush(lit ? m_PenColor : m_DimPen))
			{
				if (type == ColonType.Circular)
				{
					g.FillEllipse(brush, upper);
					g.FillEllipse(brush, lower);
				}
				else
				{
					g.FillRectangle(brush, upper);
					g.FillRectangle(brush, lower);
				}
			}
		}
	}
}
