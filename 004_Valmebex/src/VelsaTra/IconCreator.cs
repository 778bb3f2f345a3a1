/*
 * Draws the first character of a description, centred over a translucent circle in the foreground
 * colour, on the system window colour. The font starts at 70 pt Arial Bold and shrinks until the
 * character fits the requested size. An empty or null description gives a blank bitmap of that
 * size.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace VelsaTra
{
    public class IconCreator
    {
        public static Image GetSingleLetterIcon(string a_Description, Color a_ForeColour, Color a_BackColour, Size a_Size)
        {
            if (!string.IsNullOrEmpty(a_Description))
            {
                Size stringBounds = new Size(a_Size.Width, a_Size.Height);
                Image img = new Bitmap(stringBounds.Width, stringBounds.Height);
                Graphics drawing = Graphics.FromImage(img);

                // The alpha is out of 255, so the circle is a faint tint of the foreground colour.
                int bgTransp = 75;

                Font font = new Font("Arial", 70, FontStyle.Bold);
                Brush fg = new SolidBrush(a_ForeColour);
                Brush bg = new SolidBrush(a_BackColour);
                Brush bgTransparent = new SolidBrush(Color.FromArgb(bgTransp, a_ForeColour));
                Brush transparency = new SolidBrush(Color.Transparent);
                string text = a_Description[0].ToString();

                Size size;

                // Tries 70, 69, 68 points and so on until the measured text fits both dimensions,
                // stopping once the size drops below 2 points even if it still does not fit.
                while (true)
                {
                    size = drawing.MeasureString(text, font).ToSize();

                    if(size.Height > stringBounds.Height || size.Width > stringBounds.Width)
                    {
                        if (font.SizeInPoints < 2)
                            break;

                        font = new Font(font.FontFamily, font.SizeInPoints - 1, font.Style);
                    }
                    else
                    {
                        break;
                    }
                }

                // Integer division happens before the float conversion: width 16 and text width 9
                // give 7 / 2 = 3. If the text never fitted, the offsets are negative.
                float left = (stringBounds.Width - size.Width) / 2;
                float top = (stringBounds.Height - size.Height) / 2;

                // Set the way the edges are drawn
                drawing.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // Fill the whole image with the window colour
                drawing.FillRectangle(new SolidBrush(SystemColors.Window), 0, 0, stringBounds.Width, stringBounds.Height);
                // Draw background
                drawing.FillEllipse(bgTransparent, 1, 1, stringBounds.Width - 1, stringBounds.Height - 1);

                // Draw text
                drawing.DrawString(text, font, fg, new PointF(left + 1, top + 1));

                // The caller receives the bitmap and is responsible for disposing it.
                return img;
            }
            else
                return new Bitmap(a_Size.Width, a_Size.Height);
        }
    }
}
