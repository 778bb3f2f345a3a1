/*
 * Paints the label's background as two stacked vertical gradients meeting at mid-height, from
 * ActiveCaption to InactiveCaption and back, with a plain BackColor fill if drawing fails.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Produces horizontal shaded label
	/// </summary>
	public class LabelEx : System.Windows.Forms.Label
	{
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs a_PEvent)
		{
			try
			{
				// Gradients span the clip area, not the whole control, so a partial repaint draws
				// its own complete fade.
				Rectangle objRectangle = a_PEvent.ClipRectangle;

				LinearGradientBrush objBrush;
				// For a clip at Y 10 with Height 40, this band fades from y 10 to y 30, and the
				// second from y 29 to y 50.
				objBrush = new LinearGradientBrush( new Point(objRectangle.X , objRectangle.Y), 
					new Point(objRectangle.X, objRectangle.Y + objRectangle.Height / 2 ), 
					Color.FromKnownColor(KnownColor.ActiveCaption), 
					Color.FromKnownColor(KnownColor.InactiveCaption) );
            
				a_PEvent.Graphics.FillRectangle( objBrush, 
					objRectangle.X, objRectangle.Y, 
					objRectangle.X + objRectangle.Width, objRectangle.Y + objRectangle.Height / 2 );
            
				// Second Half
				objBrush = new LinearGradientBrush(new Point(objRectangle.X , objRectangle.Y + objRectangle.Height / 2 - 1), 
					new Point(objRectangle.X, objRectangle.Y + objRectangle.Height ), 
					Color.FromKnownColor(KnownColor.InactiveCaption), 
					Color.FromKnownColor(KnownColor.ActiveCaption) );
            
				a_PEvent.Graphics.FillRectangle( objBrush, 
					objRectangle.X, objRectangle.Y  + objRectangle.Height / 2, 
					objRectangle.X + objRectangle.Width, objRectangle.Y + objRectangle.Height );
			}
			catch
			{
				// Any exception from a brush or fill above ends here and paints the clip area in
				// plain BackColor.
				a_PEvent.Graphics.FillRectangle(new SolidBrush(BackColor), a_PEvent.ClipRectangle);
			}
		}
	}
}
