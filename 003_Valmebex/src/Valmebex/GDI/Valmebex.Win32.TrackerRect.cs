/*
 * Runs a rubber-band selection over a control by hooking the control's keyboard and mouse events
 * while a drag is in progress. Each mouse move erases the previous rectangle by drawing it again
 * and then draws the new one. The drag start and last mouse points are kept in fields, and
 * Selection normalises them into a rectangle. A mouse-up raises TrackFinish. Character 27 or a
 * right click cancels the drag and repaints the control.
 */
namespace Valmebex.GDI
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using Valmebex.GDI;


  public class TrackerRect
  {
    /// <summary>
    /// Added to every mouse coordinate, both at the drag start and on each move.
    /// </summary>
    public readonly int CursorOffsetX    = 0;
    public readonly int CursorOffsetY    = 0;

    private bool      m_bMouseMoving  = false;
    private bool      m_bRectVisible  = false;
    private bool      m_bMouseDown    = false;
    private int       m_iMouseDownX   = 0;
    private int       m_iMouseDownY   = 0;
    private int       m_iLastMouseX   = 0;
    private int       m_iLastMouseY   = 0;
    private Control   m_objParentControl;

    /// <summary>
    /// When non-null, each delegate here is subscribed again to the parent's MouseUp as tracking
    /// ends.
    /// </summary>
    private Delegate[] MouseUpDelegateList  = null;

    public event TrackFinishHandler TrackFinish;


    public TrackerRect(int iCursorOffsetX, int iCursorOffsetY)
    {
      this.CursorOffsetX = iCursorOffsetX;
      this.CursorOffsetY = iCursorOffsetY;
    }


    public System.Drawing.Rectangle Selection
    {
      get
      {
        // Orders the corners so the rectangle never has a negative size. For example, down at
        // (50,40) and last at (10,70) give Rectangle(10,40,40,30).
        int X1 = System.Math.Min(m_iMouseDownX, m_iLastMouseX);
        int Y1 = System.Math.Min(m_iMouseDownY, m_iLastMouseY);
        int X2 = System.Math.Max(m_iMouseDownX, m_iLastMouseX);
        int Y2 = System.Math.Max(m_iMouseDownY, m_iLastMouseY);

        return new System.Drawing.Rectangle(X1, Y1, X2-X1, Y2-Y1);
      }
    }


    /// <summary>
    /// Begin tracking a rubber band on a specified control.
    /// </summary>
    /// <param name="objControl">The control that hosts the tracker rubber band.</param>
    /// <param name="iX">Origin X coordinate.</param>
    /// <param name="iY">Origin Y coordinate.</param>
    public void TrackRubberBand(Control objControl, int iX, int iY)
    {
      m_objParentControl = objControl;

      // A rectangle left on screen by the previous drag is drawn a second time to remove it before
      // the new drag starts.
      if (m_bRectVisible == true) RubberRectangle(this.Selection);

      m_bRectVisible  = false;
      m_bMouseDown    = true;
      m_iMouseDownX   = iX + CursorOffsetX;
      m_iMouseDownY   = iY + CursorOffsetY;
      m_bMouseMoving  = false;

      // MouseDown stays attached after a successful drag, because only CancelRubberBand detaches
      // it.
      m_objParentControl.KeyPress += new KeyPressEventHandler(this.KeyPress);
      m_objParentControl.MouseDown += new MouseEventHandler(this.MouseDown);
      m_objParentControl.MouseMove += new MouseEventHandler(this.MouseMove);
      m_objParentControl.MouseUp += new MouseEventHandler(this.MouseUp);
    }


    /// <summary>
    /// Cancel tracking the rubber band.
    /// </summary>
    public void CancelRubberBand()
    {
      // FinishTrackingRubberBand clears the flags and unhooks the other handlers. Removing with a
      // new delegate works because delegates compare by target and method.
      this.FinishTrackingRubberBand();

      m_objParentControl.MouseDown -= new MouseEventHandler(this.MouseDown);

      if (m_bRectVisible == true) RubberRectangle(this.Selection);

      m_bRectVisible = false;


      // Forces a full repaint so any drawing left over from the rectangle is cleared.
      m_objParentControl.Invalidate();
    }


    private void FinishTrackingRubberBand()
    {
      m_bMouseDown    = false;
      m_bMouseMoving  = false;

      m_objParentControl.KeyPress -= new KeyPressEventHandler(this.KeyPress);
      m_objParentControl.MouseMove -= new MouseEventHandler(this.MouseMove);
      m_objParentControl.MouseUp -= new MouseEventHandler(this.MouseUp);

      if (MouseUpDelegateList != null)
      {
        foreach (Delegate objDelegate in MouseUpDelegateList)
        {
          m_objParentControl.MouseUp += (MouseEventHandler)objDelegate;
        }
      }
    }


    private void SuccessfulRubberBand()
    {
      // The rectangle stays drawn and m_bRectVisible stays true, so the next TrackRubberBand
      // erases it. Handlers get the area from the sender's Selection, because the event args carry
      // no data.
      this.FinishTrackingRubberBand();

      //发送自定义事件
      if (this.TrackFinish != null) this.TrackFinish(this, new TrackRectEventArgs());
    }



    private void RubberRectangle(System.Drawing.Rectangle rcBounds)
    {
      this.RubberRectangle(rcBounds.X, rcBounds.Y,
        (rcBounds.X + rcBounds.Width), (rcBounds.Y + rcBounds.Height));
    }



    private void RubberRectangle(int X1, int Y1, int X2, int Y2)
    {
      // Draws straight onto the window through its handle, outside the Paint cycle. The Graphics
      // object is disposed after each rectangle.
      using (Graphics objGraphics = Graphics.FromHwnd(m_objParentControl.Handle))
      {
        RubberbandRectangle objRubberbandRect = new RubberbandRectangle();


        objRubberbandRect.DrawXORRectangle(objGraphics, X1, Y1, X2, Y2);
      }
    }


    #region CONTROL/WINDOW EVENT HANDLER

    private void KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == 27) this.CancelRubberBand();

      // Every key is marked handled while tracking, so the control does not process keystrokes
      // during a drag.
      e.Handled = true;
    }


    private void MouseDown(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right) this.CancelRubberBand();
    }


    private void MouseMove(object sender, MouseEventArgs e)
    {
      if (m_bMouseDown == true)
      {
        int NewX = e.X + CursorOffsetX;
        int NewY = e.Y + CursorOffsetY;

        // Before the first move nothing has been drawn, so there is nothing to erase yet.
        if (m_bMouseMoving == true) RubberRectangle(this.Selection);
        RubberRectangle(m_iMouseDownX, m_iMouseDownY, NewX, NewY);

        m_bMouseMoving  = true;
        m_bRectVisible  = true;
        m_iLastMouseX   = NewX;
        m_iLastMouseY   = NewY;
      }
    }


    private void MouseUp(object sender, MouseEventArgs e)
    {
      if (m_bMouseDown == true) this.SuccessfulRubberBand();
    }


    private void Paint(object sender, PaintEventArgs e )
    {
      if (m_bRectVisible == true) RubberRectangle(this.Selection);
    }
    #endregion


    #region SubClasses

    public class TrackRectEventArgs : System.EventArgs
    {
      public TrackRectEventArgs()
      {
      }
    }
    #endregion


    #region EventDelegate

    public delegate void TrackFinishHandler(object sender, TrackRectEventArgs e);
    #endregion
  }
}
