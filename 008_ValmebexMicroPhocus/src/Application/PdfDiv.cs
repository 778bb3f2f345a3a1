// Stands in for iTextSharp's PdfDiv, which iTextSharp.LGPLv2.Core (the LGPL iTextSharp 4.1.6) lacks:
// the only use is an empty block of a given height between parts of the deployment report.
namespace iTextSharp.text.pdf
{
    /// <summary>
    /// An empty block whose Height is the space it leaves, in points.
    /// </summary>
    public class PdfDiv : iTextSharp.text.Paragraph
    {
        public PdfDiv() : base(" ")
        {
        }

        public float Height
        {
            get { return SpacingBefore; }
            set { SpacingBefore = value; }
        }
    }
}
