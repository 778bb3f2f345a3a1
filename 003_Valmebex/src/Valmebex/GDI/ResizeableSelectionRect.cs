namespace Valmebex.GDI
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	/// <summary>
	/// Summary description for ResizeableSelectionRect.
	/// </summary>
	public class ResizeableSelectionRect
	{
		#region Nested Classes

		/// <summary>
		/// Both rectangles are in the parent's client coordinates, so handlers derive deltas from
		/// them.
		/// </summary>
		public class ResizeEventArgs : System.EventArgs
		{
			// where it all began...
			public readonly Point			MousePosition;			
			public readonly Rectangle		OriginalBounds;
			public readonly Rectangle		ResizedBounds;

			// location change results in a Size  object with values : Width = Δx, Height = Δy
			public Size LocationDelta
			{
				get
				{
					// Example: original at (10,20) and resized at (4,25) give Width -6 and Height
					// 5.
					return new Size(ResizedBounds.Left - OriginalBounds.Left, ResizedBounds.Top - OriginalBounds.Top);
				}
			}

			// location change results in a Size  object with values : Width = Δwidth, Height = Δheight
			public Size SizeDelta
			{
				get
				{
					// Either value may be negative when the frame shrinks.
					return new Size(ResizedBounds.Width - OriginalBounds.Width, ResizedBounds.Height - OriginalBounds.Height);
				}
			}

			public ResizeEventArgs(Point ptMouse, Rectangle rcOriginalBounds, Rectangle rcResizedBounds)
			{
				MousePosition = ptMouse;
				OriginalBounds = rcOriginalBounds;
				ResizedBounds = rcResizedBounds;
			}
		}

		public delegate void ResizeEventHandler(object sender, ResizeEventArgs e);

		#endregion //Nested Classes

		#region Enumerations

		/// <summary>
		/// Values 0 to 7 index the handle squares and Move (8) is the whole inflated area. Max (9)
		/// sizes the array, and None lies outside it. Handles come before Move, so a hit test that
		/// scans in order picks a handle over Move.
		/// </summary>
		private enum GrabHandleType
		{
			TopLeft		= 0,
			Top			= 1,
			TopRight	= 2,
			Left		= 3,
			Right		= 4,
			BottomLeft	= 5,
			Bottom		= 6,
			BottomRight = 7,
			Move		= 8,
			Max			= 9,
			None		= 10,
		}

		#endregion //Enumerations

		#region Static Fields

		/// <summary>
		/// The frame is inflated by this much on each side, and each handle is a square of this
		/// size inside that margin.
		/// </summary>
		public const int GRAB_HANDLE_SIZE = 7;

		#endregion Static Fields

		#region Fields

		private Rectangle			m_rcBounds = new Rectangle(0, 0, 0, 0);
		private Rectangle			m_rcDragging = new Rectangle(0, 0, 0, 0);
		private Rectangle			m_rcPreResizeBounds = new Rectangle(0, 0, 0, 0);
		private Rectangle			m_rcReversableFrameBounds = new Rectangle(0, 0, 0, 0);
		private Control				m_objParent = null;
		private Cursor				m_objOldCursor = null;
		private Cursor				m_objOldOutOfRangeCursor = null;

		// states
		private bool				m_bMouseDown = false;

		// mouse
		private Point				m_ptMouseDownPos = new Point(0, 0);

		// handles
		private GrabHandleType		m_eActiveHoveredGrabHandle = GrabHandleType.None;
		private Rectangle[]			m_arGrabHandlesRect = new Rectangle[(int)GrabHandleType.Max];

		// properties
		public bool					m_bFocused = false;
		/// <summary>
		/// The control whose client area limits moves. It differs from Parent when
		/// ResizeableControl passes itself as the parent.
		/// </summary>
		public readonly Control		BoundsParent = null;

		#endregion //Fields

		#region State

		public bool Focused
		{
			get	{ return m_bFocused; }
		}

		public Control Parent
		{
			get { return m_objParent; }
		}

		public bool IsSizing
		{
			get { return m_bMouseDown; }
		}

		public event ResizeEventHandler Resizing;
		public event ResizeEventHandler Resized;
		public event EventHandler Enter;
		public event EventHandler Leave;

		private bool IsMoveGrabHandleSelected
		{
			get { return (m_eActiveHoveredGrabHandle == GrabHandleType.Move); }
		}

		#endregion State

		public Rectangle Bounds
		{
			get { return m_rcBounds; }
			// An empty value is stored but the handle rectangles keep their previous positions and
			// nothing is drawn. A non-empty value draws at once on m_objParent, so the parent must
			// be assigned first.
			set
			{
				// only resize if there's an actual graphic
				m_rcBounds = value;
				if(!m_rcBounds.IsEmpty)
				{
					Rectangle rc = Bounds;
					// Example: Bounds (10,10,100,50) gives rc (3,3,114,64), TopLeft at (3,3), Top
					// at x 57, TopRight at x 110 and Bottom at y 60.
					rc.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

					// set our grab handles
					m_arGrabHandlesRect[(int)GrabHandleType.TopLeft] = new Rectangle(rc.Left, rc.Top, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					m_arGrabHandlesRect[(int)GrabHandleType.Top] = new Rectangle(rc.Left + (rc.Width/2) - GRAB_HANDLE_SIZE/2, rc.Top, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					m_arGrabHandlesRect[(int)GrabHandleType.TopRight] = new Rectangle(rc.Right - GRAB_HANDLE_SIZE, rc.Top, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					m_arGrabHandlesRect[(int)GrabHandleType.Left] = new Rectangle(rc.Left, rc.Top + (rc.Height/2) - GRAB_HANDLE_SIZE/2, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					m_arGrabHandlesRect[(int)GrabHandleType.Right] = new Rectangle(rc.Right - GRAB_HANDLE_SIZE, rc.Top + (rc.Height/2) - GRAB_HANDLE_SIZE/2, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					m_arGrabHandlesRect[(int)GrabHandleType.BottomLeft] = new Rectangle(rc.Left, rc.Bottom - GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					m_arGrabHandlesRect[(int)GrabHandleType.Bottom] = new Rectangle(rc.Left + (rc.Width/2) - GRAB_HANDLE_SIZE/2, rc.Bottom - GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					m_arGrabHandlesRect[(int)GrabHandleType.BottomRight] = new Rectangle(rc.Right - GRAB_HANDLE_SIZE, rc.Bottom - GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
					// The Move area covers the handles too, and the hit test's order gives the
					// handles priority.
					m_arGrabHandlesRect[(int)GrabHandleType.Move] = rc;

					// draw the selection rectangle
					using(Graphics objGraphics = m_objParent.CreateGraphics())
						Draw(objGraphics, this.Focused);
				}			
			}
		}

		public ResizeableSelectionRect(Control objParent) : this(objParent, objParent, new Rectangle(0, 0, 0, 0)) 
		{
		}

		public ResizeableSelectionRect(Control objParent, Rectangle rcBounds) : this(objParent, objParent, rcBounds)
		{
		}

        public ResizeableSelectionRect(Control objParent, Control objBoundsParent, Rectangle rcBounds)
		{
			// store our bounds parent here, because we need a way to actively move our parent around
			this.BoundsParent = objBoundsParent;
			// The Bounds assignment below draws on m_objParent, so the parent has to be set before
			// it.
			m_objParent = objParent;

			// if one has been provided (create a new from the set bounds...)
			this.Bounds = rcBounds;

			// install our event handlers
			objParent.MouseMove += new MouseEventHandler(ParentMouseMove);
			objParent.MouseDown += new MouseEventHandler(ParentMouseDown);
			objParent.MouseUp += new MouseEventHandler(ParentMouseUp);
			objParent.Paint += new PaintEventHandler(ParentPaint);
        }

        /// <summary>
        /// Draws the frame and handles, then stores bNewVisibleState as the focused state for later
        /// paints.
        /// </summary>
        public void Draw(Graphics objGraphics, bool bNewVisibleState)
		{
			// draw the appropriate rectangle....
			if(this.Focused)
				DrawFocusedRect(objGraphics);
			DrawFocusedRect(objGraphics);

			// if we're visible?
			if(bNewVisibleState)
				m_bFocused = true;
			else
				m_bFocused = bNewVisibleState;
		}

		/// <summary>
		/// The frame fills the margin between Bounds and the inflated rectangle in the parent's
		/// back color. Only indices 0 to 7 are drawn as handles.
		/// </summary>
		private void DrawFocusedRect(Graphics objGraphics)
		{
			// draw the focused selection frame
			Rectangle rc = Bounds;
			rc.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

			// because we need to draw the Rectangle UNDER the bounds provided, we need to use the ControlPaint.DrawSelectionFrame, this doesn't seem to like Control objects very much, which means we have to round up the rectangles here and pass them into the .DrawSelectionFrame method
			ControlPaint.DrawSelectionFrame(objGraphics, true, rc, Bounds, m_objParent.BackColor);

			// draw our grab handles
			for(int i = 0; i < (int)GrabHandleType.Move; i++)
				ControlPaint.DrawGrabHandle(objGraphics, m_arGrabHandlesRect[i], true, true);
		}

		#region Event Handling


		/// <summary>
		/// The first match wins, so a handle beats Move where they overlap. The cursor is only
		/// replaced when the hovered handle changes. An unfocused frame always shows the hand
		/// cursor.
		/// </summary>
		private void SelectCursor(Point ptCursor)
		{
			if(Focused)
			{
				// find out which handle matches this rectangle
				GrabHandleType eFoundHandle = GrabHandleType.None;
				for(int i = 0; i < (int)GrabHandleType.Max; i++)
				{
					if(m_arGrabHandlesRect[i].Contains(ptCursor.X, ptCursor.Y))
					{
						eFoundHandle = (GrabHandleType)i;
						break;
					}
				}

				// check if currently being hovered over...
				GrabHandleType eOldHoveredGrabHandle = m_eActiveHoveredGrabHandle;

				// hold our current cursor in case we ever change our active hovered grab handle...
				m_objOldCursor = Cursor.Current;

				// change our active grab handle
				m_eActiveHoveredGrabHandle = eFoundHandle;

				// if a new grab handle has been hovered?
				if(eOldHoveredGrabHandle != m_eActiveHoveredGrabHandle)
				{
					// select a cursor
					Cursor objCursor = m_objOldCursor;
					// With no handle hovered, the cursor just captured from Cursor.Current is
					// kept.
					if(m_eActiveHoveredGrabHandle != GrabHandleType.None)
					{
						switch(m_eActiveHoveredGrabHandle)
						{
							case GrabHandleType.TopLeft:
								objCursor = Cursors.SizeNWSE;
								break;
							case GrabHandleType.Top:
								objCursor = Cursors.SizeNS;
								break;
							case GrabHandleType.TopRight:
								objCursor = Cursors.SizeNESW;
								break;
							case GrabHandleType.Left:
								objCursor = Cursors.SizeWE;
								break;
							case GrabHandleType.Right:
								objCursor = Cursors.SizeWE;
								break;
							case GrabHandleType.BottomLeft:
								objCursor = Cursors.SizeNESW;
								break;
							case GrabHandleType.Bottom:
								objCursor = Cursors.SizeNS;
								break;
							case GrabHandleType.BottomRight:
								objCursor = Cursors.SizeNWSE;
								break;
							case GrabHandleType.Move:
								objCursor = Cursors.SizeAll;
								break;
							default:
								objCursor = Cursors.Default;
								break;
						}
					}

					Cursor.Current = objCursor;
					// Cursor.Current lasts only until Windows next sets the cursor. Assigning it
					// to the parent's Cursor keeps it while the pointer stays there.
					m_objParent.Cursor = Cursor.Current;
				}
			}
			else
				// hand
				Cursor.Current = Cursors.Hand;
		}

		/// <summary>
		/// Reversible frames are XOR-drawn, so drawing the same rectangle a second time erases it.
		/// The old frame is therefore removed before the new one is drawn. The mouse delta is
		/// measured in client coordinates and applied to a screen rectangle, which holds because
		/// translation is the same in both. Example: down at (20,30), now at (35,28), offset
		/// (15,-2).
		/// </summary>
		private void HandleMove(Point ptMouse)
		{
			// where did we move to?!
			Size szOffset = new Size(ptMouse.X - m_ptMouseDownPos.X, ptMouse.Y - m_ptMouseDownPos.Y);

			// draw our last reversable frame away....
			if(!m_rcReversableFrameBounds.IsEmpty)
				ControlPaint.DrawReversibleFrame(m_rcReversableFrameBounds, Color.Empty, FrameStyle.Thick);
			else
				// hack away the change to the cursor...
				Cursor.Current = m_objOldCursor;

			// reformat our reversable frame bounds...
			m_rcReversableFrameBounds = m_rcPreResizeBounds;
			m_rcReversableFrameBounds.Offset(szOffset.Width, szOffset.Height);

			// draw our new reversible frame
			ControlPaint.DrawReversibleFrame(m_rcReversableFrameBounds, Color.Empty, FrameStyle.Thick);

			// keep cycling our cursor...
			if(m_objOldCursor != null)
				m_objOldCursor = Cursor.Current;
		}

		/// <summary>
		/// Always rebuilds the frame from the pre-resize bounds plus the total mouse travel, so
		/// each move stands alone. Top and left handles shift the origin and shrink the size by the
		/// same delta to keep the opposite edge fixed. Example: pre (100,100,50,40) with TopLeft
		/// and delta (10,-5) gives (110,95,40,45); the right and bottom edges stay at 150 and 140.
		/// </summary>
		private void HandleResize(Size szOffset, Point ptMouse)
		{			
			// what's the offset?
			Size szLocationOffset = new Size(ptMouse.X - m_ptMouseDownPos.X, ptMouse.Y - m_ptMouseDownPos.Y);

			// set the bounds of our reversable frame, back to where it was before resizing began....
			m_rcReversableFrameBounds = new Rectangle(m_rcPreResizeBounds.Left, m_rcPreResizeBounds.Top, m_rcPreResizeBounds.Width, m_rcPreResizeBounds.Height);
			// Captured before the switch, so Resizing reports the start rectangle alongside the
			// current one.
			Rectangle rcOldBounds = m_rcReversableFrameBounds;

			// refresh the parent, so our last click doesn't create havoc in our control -- we need to redraw at the new size...
			m_objParent.Refresh();

			// offset/resize this control depending on the grab handle selected
			switch(m_eActiveHoveredGrabHandle)
			{
				case GrabHandleType.TopLeft:
					m_rcReversableFrameBounds.Offset(szLocationOffset.Width, szLocationOffset.Height);
					m_rcReversableFrameBounds.Height -= szLocationOffset.Height;
					m_rcReversableFrameBounds.Width -= szLocationOffset.Width;
					break;
				case GrabHandleType.Top:
					m_rcReversableFrameBounds.Offset(0, szLocationOffset.Height);
					m_rcReversableFrameBounds.Height -= szLocationOffset.Height;
					break;
				case GrabHandleType.TopRight:
					m_rcReversableFrameBounds.Offset(0, szLocationOffset.Height);
					m_rcReversableFrameBounds.Height -= szLocationOffset.Height;
					m_rcReversableFrameBounds.Width += szLocationOffset.Width;
					break;
				case GrabHandleType.Left:
					m_rcReversableFrameBounds.Offset(szLocationOffset.Width, 0);
					m_rcReversableFrameBounds.Width -= szLocationOffset.Width;
					break;
				case GrabHandleType.Right:
					m_rcReversableFrameBounds.Width += szLocationOffset.Width;
					break;
				case GrabHandleType.BottomLeft:
					m_rcReversableFrameBounds.Offset(szLocationOffset.Width, 0);
					m_rcReversableFrameBounds.Width -= szLocationOffset.Width;
					m_rcReversableFrameBounds.Height += szLocationOffset.Height;
					break;
				case GrabHandleType.Bottom:
					m_rcReversableFrameBounds.Height += szLocationOffset.Height;
					break;
				case GrabHandleType.BottomRight:
					m_rcReversableFrameBounds.Width += szLocationOffset.Width;
					m_rcReversableFrameBounds.Height += szLocationOffset.Height;
					break;
			}

			// notify the user
			if(Resizing != null)
			{
				Rectangle rc = rcOldBounds;
				Console.WriteLine(rc.ToString() + " - " + m_rcReversableFrameBounds.ToString());
				// Both rectangles are converted from screen to parent client coordinates for
				// handlers.
				Resizing(this, new ResizeEventArgs(ptMouse, m_objParent.RectangleToClient(rcOldBounds), m_objParent.RectangleToClient(m_rcReversableFrameBounds)));
			}
		}
		
		/// <summary>
		/// Skipped during a drag so the paint doesn't cover the reversible frame. The flag is
		/// cleared here and Draw restores it.
		/// </summary>
		private void ParentPaint(object sender, PaintEventArgs e)
		{
			// redraw?
			if(this.Focused)
				if(!m_bMouseDown)
				{
					m_bFocused = false;
					Draw(e.Graphics, true);
				}
		}

		/// <summary>
		/// Public so ResizeableControl can also hook it to the outer parent's MouseDown. The first
		/// click inside the inflated frame only focuses it, and a click while focused starts a
		/// drag. A click outside while focused unfocuses it.
		/// </summary>
		public void ParentMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// reset
			m_rcPreResizeBounds = new Rectangle(0, 0, 0, 0);
			m_rcReversableFrameBounds = new Rectangle(0, 0, 0, 0);
			m_ptMouseDownPos = new Point(0, 0);

			// find out which handle matches this rectangle
			Rectangle rc = this.Bounds;
			rc.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);
			Point ptScreenClientMouseDownPos = new Point(e.X, e.Y);

			// this area includes the frame surrounding our window
			if(rc.Contains(ptScreenClientMouseDownPos))
			{
				// if the window is already focused and in this grab-state
				if(Focused)
				{
					// store our new mouse down position(for calculated the delta from the mouse down point after resizing is complete)
					m_rcDragging = m_objParent.RectangleToScreen(this.Bounds);
					// Stored in screen coordinates so the start rectangle stays valid while the
					// parent itself is moved or resized during the drag.
					m_rcPreResizeBounds = m_objParent.RectangleToScreen(this.Bounds);
					m_ptMouseDownPos = ptScreenClientMouseDownPos;

					// set our flag
					m_bMouseDown = true;
				}
				else
				{
					// set our focused flag...
					m_bFocused = true;
					if(Enter != null)
						Enter(this, new EventArgs());
					// Redraws at once so the frame appears on this click.
					m_objParent.Refresh();

					// store the current cursor
					m_objOldCursor = m_objParent.Cursor;
					
					// select a new cursor depending on whether or not we're over a grab handle
					SelectCursor(ptScreenClientMouseDownPos);
				}
			}
			else
			{
				// if its currently focused and the mouse has been clicked outside of this area...
				if(Focused)
				{
					// unfocus the rectangle
					m_bFocused = false;
					if(Leave != null)
						Leave(this, new EventArgs());
					m_objParent.Refresh();
					// Restores the cursor saved when the frame gained focus.
					m_objParent.Cursor = m_objOldCursor;

					// reset
					m_eActiveHoveredGrabHandle = GrabHandleType.None;
				}
			}
		}

		private void ParentMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// if the mouse is down, track the mouse
			if(m_bMouseDown)
			{
				// where did we move to?!
				Size szOffset = new Size(0, 0);
				Point ptScreenClientMouse = new Point(e.X, e.Y);

				// hold our bounds parent
				Point ptBoundsParentClientMouse = BoundsParent.PointToClient(m_objParent.PointToScreen(ptScreenClientMouse));
				// Only moves are limited; a resize may drag beyond BoundsParent.
				if(!BoundsParent.ClientRectangle.Contains(ptBoundsParentClientMouse) && IsMoveGrabHandleSelected)
				{
					// Saved once, so repeated moves outside the area don't overwrite the saved
					// cursor with No.
					if(m_objOldOutOfRangeCursor == null)
						m_objOldOutOfRangeCursor = Cursor.Current;

					Cursor.Current = Cursors.No;
				}
				else if(m_objOldOutOfRangeCursor != null)
				{
					Cursor.Current = m_objOldOutOfRangeCursor;
					m_objOldOutOfRangeCursor = null;
				}

				if(IsMoveGrabHandleSelected)
					HandleMove(ptScreenClientMouse);
				else
					HandleResize(szOffset, ptScreenClientMouse);				
			}
			else
				SelectCursor(new Point( e.X, e.Y));			
		}
		
		/// <summary>
		/// A move is committed only when the mouse is released inside BoundsParent's client area.
		/// Otherwise Bounds is left as it was, yet Resized still fires.
		/// </summary>
		private void ParentMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// resize complete, but only if we were resizing....
			// the special case is when it was clicked on and never resized....
			if(m_bMouseDown)
			{
				// hold our place...
				// hold the client rectangle
				Rectangle rcBeforeResizeBounds = m_objParent.RectangleToClient(m_rcPreResizeBounds);

				// we're done resizing, so set our flag
				m_bMouseDown = false;

				// if we're moving
				if(IsMoveGrabHandleSelected)
				{
					// if this rectangle is presently available... draw it away....
					if(!m_rcReversableFrameBounds.IsEmpty)
						ControlPaint.DrawReversibleFrame(m_rcReversableFrameBounds, Color.Empty, FrameStyle.Thick);

					// ADD OUR GRAB HANDLES onto the size...
					Bounds.Inflate(GRAB_HANDLE_SIZE, GRAB_HANDLE_SIZE);

                    // OOB - OUT OF BOUNDS CHECK - Make sure our size remains within the parent's boundaries....
                    Point ptScreenClientMouse = new Point(e.X, e.Y);

					// x-origin parent's client mouse position
					Point ptBoundsParentClientMouse = BoundsParent.PointToClient(m_objParent.PointToScreen(ptScreenClientMouse));

					// if we're remaining within our parent's bounds...
					if(BoundsParent.ClientRectangle.Contains(ptBoundsParentClientMouse))
					{
						// adjust the original bounds, by the mouse's movement...		
						m_rcPreResizeBounds.Offset(e.X - m_ptMouseDownPos.X, e.Y - m_ptMouseDownPos.Y);

						// finally set the bounds to the client area of the parent...
						Bounds = m_objParent.RectangleToClient(m_rcPreResizeBounds);
					}
				}
				else if(!m_rcReversableFrameBounds.IsEmpty)
					// resize this control...
					Bounds = m_objParent.RectangleToClient(m_rcReversableFrameBounds);

				// call the resize handler, if registered
				if(Resized != null)
					Resized(this, new ResizeEventArgs(new Point(e.X, e.Y), rcBeforeResizeBounds, Bounds));
			
				// redraw (if we've done enough....)
				m_objParent.Invalidate();

				// reset
				m_rcDragging = new Rectangle(0, 0, 0, 0);
				// Cleared so the next drag starts with no reversible frame, which HandleMove reads
				// as none drawn yet.
				m_rcPreResizeBounds = new Rectangle(0, 0, 0, 0);
				m_rcReversableFrameBounds = new Rectangle(0, 0, 0, 0);
			}
		}

		#endregion //Event Handling
	}
}
