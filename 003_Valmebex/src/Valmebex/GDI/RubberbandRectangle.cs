namespace Valmebex.GDI
{
  using System;
  using System.Drawing;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Draws a dotted rectangle in XOR (R2_NOT) mode through GDI, so drawing it twice at the same
  /// place erases it.
  /// </summary>
  public class RubberbandRectangle
  {
    private const string GDI_DLL = "gdi32.dll";
    private const int R2_NOT = 6;
    private const int NULL_BRUSH = 5;

    [DllImport(GDI_DLL)] private static extern int SetROP2(IntPtr hdc, int fnDrawMode);
    [DllImport(GDI_DLL)] private static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);
    [DllImport(GDI_DLL)] private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
    [DllImport(GDI_DLL)] private static extern IntPtr GetStockObject(int fnObject);
    [DllImport(GDI_DLL)] private static extern bool DeleteObject(IntPtr hObject);
    [DllImport(GDI_DLL)] private static extern bool Rectangle(IntPtr hdc, int X1, int Y1, int X2, int Y2);

    /// <summary>
    /// Inverts the outline of the rectangle (X1,Y1)-(X2,Y2) on the graphics.
    /// </summary>
    public void DrawXORRectangle(Graphics objGraphics, int X1, int Y1, int X2, int Y2)
    {
      IntPtr hDC = objGraphics.GetHdc();
      try
      {
        IntPtr hPen = CreatePen((int)PenStyles.PS_DOT, 1, 0);
        int iOldMode = SetROP2(hDC, R2_NOT);
        IntPtr hOldPen = SelectObject(hDC, hPen);
        IntPtr hOldBrush = SelectObject(hDC, GetStockObject(NULL_BRUSH));
        Rectangle(hDC, X1, Y1, X2, Y2);
        SelectObject(hDC, hOldBrush);
        SelectObject(hDC, hOldPen);
        SetROP2(hDC, iOldMode);
        DeleteObject(hPen);
      }
      finally
      {
        objGraphics.ReleaseHdc(hDC);
      }
    }
  }
}
