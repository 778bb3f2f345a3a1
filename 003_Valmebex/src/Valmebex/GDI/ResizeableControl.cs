namespace Valmebex.GDI
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for ResizeableControl.
	/// </summary>
	public class ResizeableControl : System.Windows.Forms.Control
	{
		#region Nested Classes
		public class DrawEventArgs : System.EventArgs
		{
			public readonly Graphics	Graphics = null;
			public readonly Rectangle	Bounds = new Rectangle(0, 0, 0, 0);

			public DrawEventArgs(Graphics objGraphics, Rectangle rcBounds)
			{
				this.Graphics = objGraphics;
				this.Bounds = new Rectangle(rcBounds.Left, rcBounds.Top, rcBounds.Width, rcBounds.Height);
			}
		}
		#endregion //Nested Classes

		#region Static Fields
		/// <summary>
		/// Only one instance of this class can ever have focus...
		/// </summary>
		private static ResizeableControl m_objFocusedResizeableControl;
		#endregion //Static Fields

		#region State
		/// <summary>
		/// Shared by all instances. It is set in OnEnter and cleared by OnLeave, Dispose and the
		/// finalizer.
		/// </summary>
		public static ResizeableControl FocusedResizeableControl
		{
			get { return m_objFocusedResizeableControl; }
		}
		#endregion //State

		#region Event Delegates
		public delegate void DrawEventHandler(object sender, DrawEventArgs e);
		#endregion //Event Delegates
		#region Custom Events
		public event DrawEventHandler Draw;
		#endregion //Custom Events

		#region Fields
		protected ResizeableSelectionRect	m_objResizeableSelectionRectangle = null;
		private Rectangle					m_rcPreResizeBounds = new Rectangle(0, 0, 0, 0);
		private MouseEventHandler			m_objParentMouseEventHandler = null;
		#endregion //Fields

		public ResizeableControl(Control objParent) : this(objParent, new Rectangle(0, 0, 0, 0))
		{
		}

		public ResizeableControl(Control objParent, Rectangle rcBounds)
		{
			// The selection rectangle uses this control as its parent, in local coordinates from
			// (0,0), and objParent as the area that limits moves.
			m_objResizeableSelectionRectangle = new ResizeableSelectionRect(this, objParent, new Rectangle(0, 0, rcBounds.Width, rcBounds.Height));
			m_objResizeableSelectionRectangle.Resized += new ResizeableSelectionRect.ResizeEventHandler(OnResized);
			m_objResizeableSelectionRectangle.Resizing += new ResizeableSelectionRect.ResizeEventHandler(OnResizing);
			m_objResizeableSelectionRectangle.Enter += new EventHandler(OnEnter);
			m_objResizeableSelectionRectangle.Leave += new EventHandler(OnLeave);

			// store our back color, and set the selection frame to match
			this.BackColor = objParent.BackColor;

			// set our control
			this.Name = "ResizeableControl";

			// install our handler
			this.Paint += new PaintEventHandler(OnPaint);

			// set our bounds
			this.Bounds = rcBounds;

			// link us to our parent...
			objParent.Controls.Add(this);

			// install our parent mouse down event handler
			m_objParentMouseEventHandler = new MouseEventHandler(m_objResizeableSelectionRectangle.ParentMouseDown);
			// Kept in a field so Dispose removes the same delegate. Clicks on the outer parent
			// reach the frame so it can unfocus.
			objParent.MouseDown += m_objParentMouseEventHandler;

			// seed our pre-bounds rect for our OnResized and OnResizing handlers...
			m_rcPreResizeBounds = this.Bounds;
		}

		// Dispose our event handlers...
		protected override void Dispose(bool disposing)
		{
			// remove our mouse down event handler
			if(this.Parent != null)
				this.Parent.MouseDown -= m_objParentMouseEventHandler;

			// remove our pointer...
			m_objResizeableSelectionRectangle = null;

			// if this control requires focus, release it...
			if(ResizeableControl.m_objFocusedResizeableControl == this)
				ResizeableControl.m_objFocusedResizeableControl = null;

			// call the base class...
			base.Dispose(disposing);
		}

        ~ResizeableControl()
		{
			// remove our pointer...
			m_objResizeableSelectionRectangle = null;

			// if this control requires focus, release it...
			if(ResizeableControl.m_objFocusedResizeableControl == this)
				ResizeableControl.m_objFocusedResizeableControl = null;
		}

		#region Event Handling

		private void OnPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// don't paint this control if resizing is occuring...
			if(!m_objResizeableSelectionRectangle.IsSizing)
			{
				// draw our internal selection window...
				m_objResizeableSelectionRectangle.Draw(e.Graphics, m_objResizeableSelectionRectangle.Focused);
			
				// draw the rectangle...
				if(Draw != null)
					Draw(this, new DrawEventArgs(e.Graphics, new Rectangle(m_objResizeableSelectionRectangle.Bounds.Left, m_objResizeableSelectionRectangle.Bounds.Top, m_objResizeableSelectionRectangle.Bounds.Width, m_objResizeableSelectionRectangle.Bounds.Height)));
			}
		}

		/// <summary>
		/// Only one control may be focused, so the previous one is left explicitly. The control
		/// then grows by GRAB_HANDLE_SIZE on each side, and the selection rectangle shifts by the
		/// same amount so the content stays put on screen. Example: Left 50 becomes 43, so the
		/// offset is (7,7).
		/// </summary>
		private void OnEnter(object sender, System.EventArgs e)
		{
			// de-focus any other resizeable control that has focus
			if(ResizeableControl.m_objFocusedResizeableControl != null)
				if(ResizeableControl.m_objFocusedResizeableControl != this)
				{
					// hold our old focused control
					ResizeableControl objOld = ResizeableControl.m_objFocusedResizeableControl;

					// explicitly call OnLeave(), because setting .Focused property on client does not
					// force the Leave event to be fired.....
					objOld.OnLeave(this, new EventArgs());

					// redraw(to show the selection frame)
					objOld.Invalidate();
				}

			// draw our selection frame
			int nMoveInDelta = Left;
			this.ShowFocusBorder(true);

			// offset our bounds
			Rectangle rc = m_objResizeableSelectionRectangle.Bounds;
			// The Left change serves both axes because ShowFocusBorder moves Left and Top by the
			// same amount.
			rc.Offset(nMoveInDelta - this.Left, nMoveInDelta - this.Left);			
			m_objResizeableSelectionRectangle.Bounds = rc;

			// capture our resize values
			m_rcPreResizeBounds.Inflate(ResizeableSelectionRect.GRAB_HANDLE_SIZE, ResizeableSelectionRect.GRAB_HANDLE_SIZE);

			// focus
			m_objFocusedResizeableControl = this;
		}

		/// <summary>
		/// Reverses OnEnter: Left 43 becomes 50, so the selection rectangle shifts by (-7,-7).
		/// </summary>
		private void OnLeave(object sender, System.EventArgs e)
		{
			// kill our static reference
			if(ResizeableControl.m_objFocusedResizeableControl == this)
				ResizeableControl.m_objFocusedResizeableControl = null;

			// hide our selection frame
			int nMoveOutDelta = this.Left;
			this.ShowFocusBorder(false);

			// offset our bounds back, so that this rectangle doesn't move around
			// only if we aren't resizing...
			if(m_objResizeableSelectionRectangle != null)
			{
				// indicate that it's unfocused
				m_objResizeableSelectionRectangle.m_bFocused = false;

				// offset it's bounds...
				Rectangle rc = m_objResizeableSelectionRectangle.Bounds;
				rc.Offset(nMoveOutDelta - this.Left, nMoveOutDelta - this.Left);
				m_objResizeableSelectionRectangle.Bounds = rc;
			}

			// redraw without the selection frame
			m_rcPreResizeBounds.Inflate(-ResizeableSelectionRect.GRAB_HANDLE_SIZE, -ResizeableSelectionRect.GRAB_HANDLE_SIZE);

			// send our cursor back to our parent, so the other tools have a style
			this.Cursor = this.Parent.Cursor;
		}

		/// <summary>
		/// Applies the frame's deltas to m_rcPreResizeBounds, which is in parent coordinates and
		/// inflated while focused. The selection rectangle sits at (GRAB_HANDLE_SIZE,
		/// GRAB_HANDLE_SIZE) inside the control, 14 smaller each way. Example: pre (43,43,114,64)
		/// with LocationDelta (-5,0) and SizeDelta (5,0) gives (38,43,119,64) and a selection of
		/// (7,7,105,50).
		/// </summary>
		private void OnResizing(object sender, ResizeableSelectionRect.ResizeEventArgs e)
		{
			Rectangle rc = m_rcPreResizeBounds;
			rc.Offset(e.LocationDelta.Width, e.LocationDelta.Height);
			rc.Width += e.SizeDelta.Width;
			rc.Height += e.SizeDelta.Height;

			this.SetBounds(rc.Left, rc.Top, rc.Width, rc.Height);

			// update our selection rectangle, if we're not moving the control....
			rc.Inflate(-ResizeableSelectionRect.GRAB_HANDLE_SIZE, -ResizeableSelectionRect.GRAB_HANDLE_SIZE);
			rc.X = ResizeableSelectionRect.GRAB_HANDLE_SIZE;
			rc.Y = ResizeableSelectionRect.GRAB_HANDLE_SIZE;
			m_objResizeableSelectionRectangle.Bounds = rc;

			// redraw the contents
			if(Draw != null)
			{
				Rectangle rcLocal = new Rectangle(ResizeableSelectionRect.GRAB_HANDLE_SIZE, ResizeableSelectionRect.GRAB_HANDLE_SIZE, rc.Width, rc.Height);
				Console.WriteLine(m_rcPreResizeBounds.ToString() + " - " + rc.ToString() + " - " + rcLocal.ToString());
				using(Graphics objGraphics = this.CreateGraphics())
					Draw(this, new DrawEventArgs(objGraphics, rcLocal));
			}
		}


		/// <summary>
		/// Commits the deltas so the next drag starts from the new bounds.
		/// </summary>
		private void OnResized(object sender, ResizeableSelectionRect.ResizeEventArgs e)
		{
			// recalculate our pre-resize rect after this event occurs
			m_rcPreResizeBounds.X += e.LocationDelta.Width;
			m_rcPreResizeBounds.Y += e.LocationDelta.Height;
			m_rcPreResizeBounds.Width += e.SizeDelta.Width;
			m_rcPreResizeBounds.Height += e.SizeDelta.Height;

			// make sure we're maintaining our size
			this.SetBounds(m_rcPreResizeBounds.Left, m_rcPreResizeBounds.Top, m_rcPreResizeBounds.Width, m_rcPreResizeBounds.Height);

			// update our selection rectangle, if we're not moving the control....
			m_objResizeableSelectionRectangle.Bounds = new Rectangle(ResizeableSelectionRect.GRAB_HANDLE_SIZE, ResizeableSelectionRect.GRAB_HANDLE_SIZE, m_objResizeableSelectionRectangle.Bounds.Width, m_objResizeableSelectionRectangle.Bounds.Height);
		}

		#endregion //Event Handling

		/// <summary>
		/// Example: true moves Left and Top by -7 and adds 14 to Width and Height; false does the
		/// opposite. Calls must come in matched pairs or the control drifts.
		/// </summary>
		private void ShowFocusBorder(bool bVisible)
		{
			// default to positive, hiding the focus border
			int nDelta = ResizeableSelectionRect.GRAB_HANDLE_SIZE;
			
			// if we're visible, make this control go outside of the rect....
			if(bVisible)
				nDelta = nDelta * -1;

			// adjust our bounds
			this.Left += nDelta;
			this.Top += nDelta;
			this.Width -= nDelta * 2;
			this.Height -= nDelta * 2;
		}
	}
}
