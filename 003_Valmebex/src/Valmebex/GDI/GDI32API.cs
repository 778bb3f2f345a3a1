/*
 * Wraps a few gdi32 and user32 calls so callers can pass typed enums and System.Drawing points
 * instead of raw integers and native structs. CaptureControlImage combines them: it copies a
 * control's on-screen client area into a new bitmap by blitting between two device contexts.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Valmebex.Win32;

namespace Valmebex.GDI
{
	public class GDI32API
	{
    #region CONSTANT

    private const string GDI_DLL  = "gdi32.dll";
    private const string USER_DLL = "user32.dll";

    #endregion


    #region GETDEVICECAPS


    [DllImport(GDI_DLL, EntryPoint="GetDeviceCaps")]
    private static extern int GetDeviceCaps(IntPtr hDC, int iCapabilityIndex);
    #endregion

    
    #region BITBLT


    [DllImport(GDI_DLL, EntryPoint="BitBlt")]
    private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, 
      IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);


    /// <summary>
    /// Casts the raster operation enum to int, and the differing last parameter type makes this
    /// call resolve to the native import.
    /// </summary>
    public static bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, 
      IntPtr hdcSrc, int nXSrc, int nYSrc, RasterOperationCodes eRop)
    {
      return GDI32API.BitBlt(hdcDest, nXDest, nYDest, nWidth, nHeight, hdcSrc, nXSrc, nYSrc, 
        (int)eRop);
    }
    #endregion


    #region CreateDC


    /// <summary>
    /// A DC returned here is released with DeleteDC.
    /// </summary>
    [DllImport(GDI_DLL)]
    public static extern IntPtr CreateDC(string driverName, string deviceName, string output, IntPtr lpInitData);
    #endregion


    #region DeleteDC


    [DllImport(GDI_DLL)]
    public static extern bool DeleteDC(IntPtr hDC);
    #endregion


    #region CLIENTTOSCREEN


    [DllImport(USER_DLL, EntryPoint="ClientToScreen")]
    private static extern bool ClientToScreen(IntPtr hWnd, ref POINT Point);


    /// <summary>
    /// Copies the managed Point into a native POINT, converts it in place, then copies the result
    /// back into the caller's Point whatever the return value is.
    /// </summary>
    public static bool ClientToScreen(IntPtr hWnd, ref Point Point)
    {
      POINT objPoint;

      objPoint = new POINT();

      objPoint.x = Point.X;
      objPoint.y = Point.Y;

      bool bResult = GDI32API.ClientToScreen(hWnd, ref objPoint);

      Point.X = objPoint.x;
      Point.Y = objPoint.y;

      return bResult;
    }
    #endregion


    #region OTHER METHODS


    public static int GetDeviceCaps(IntPtr hDC, PrinterCapabilities eCapability)
    {
      return GDI32API.GetDeviceCaps(hDC, (int)eCapability);
    }


    /// <summary>
    /// Captures image corresponding to the client area of a specified control.
    /// </summary>
    /// <param name="objControl"></param>
    public static System.Drawing.Image CaptureControlImage(System.Windows.Forms.Control objControl)
    {
      System.Drawing.Graphics objGraphics;
      System.Drawing.Image    objImage;
      System.Drawing.Graphics objImageGraphics;
      System.IntPtr           hControlDC;
      System.IntPtr           hImageDC;


      // The bitmap is created from this Graphics so it takes on the control's resolution, and it
      // is sized to the client area only.
      objGraphics = objControl.CreateGraphics();
      objImage = new Bitmap(objControl.ClientRectangle.Width, objControl.ClientRectangle.Height, objGraphics);
      objImageGraphics = Graphics.FromImage(objImage);

      hControlDC = objGraphics.GetHdc();
      hImageDC = objImageGraphics.GetHdc();

      // Copies the client area pixel for pixel from the control's DC into the bitmap's DC, from
      // origin to origin.
      GDI32API.BitBlt(hImageDC, 0, 0, objControl.ClientRectangle.Width, objControl.ClientRectangle.Height, 
        hControlDC, 0, 0, RasterOperationCodes.SRCCOPY);

      // Both HDCs are released before the image is returned, because a Graphics object cannot be
      // used for drawing while its HDC is held.
      objGraphics.ReleaseHdc(hControlDC);
      objImageGraphics.ReleaseHdc(hImageDC);


      return objImage;
    }


    #endregion
	}
}
