namespace Valmebex.GDI
{
	using System;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;
	using System.Runtime.InteropServices;
	using Valmebex.Win32;

	#region constants

	[Flags]
	public enum RasterOperationCodes
	{
		/// <summary>
		/// Raster operation codes for the Windows bit-block transfer calls. The values follow the
		/// Windows headers.
		/// </summary>
		SRCCOPY = 0xcc0020, /* dest = source */
		SRCERASE = 0x440328, /* dest = source AND (NOT dest ) */
		SRCINVERT = 0x660046, /* dest = source XOR dest */
		DSTINVERT = 0x00550009, /* dest = (NOT dest) */
		SRCAND = 0x008800c6, /* dest = source AND dest */
		SRCPAINT = 0x00ee0086, /* dest = source OR dest */
	}

	public enum PenStyles
	{
	   PS_SOLID         = 0,
	   PS_DASH          = 1, /* -------  */
	   PS_DOT           = 2, /* .......  */
	   PS_DASHDOT       = 3, /* _._._._  */
	   PS_DASHDOTDOT    = 4,
	}

	public enum PrinterCapabilities
	{
		/// <summary>
		/// Device capability indexes used to read a printer's offset from the page edge.
		/// </summary>
		PhysicalOffsetX = 112, //0x0070
		PhysicalOffsetY = 113, //0x0071
	}

	#endregion

	/// <summary>
	/// Pack=1 with two ints gives an 8-byte layout with no padding.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct POINT
	{
		public int x;
		public int y;
	}
}
