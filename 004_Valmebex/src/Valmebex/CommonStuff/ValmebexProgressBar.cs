/*
 * Draws a progress bar whose filled part glides toward the set value instead of jumping there. A
 * System.Threading.Timer fires on a pool thread, and DrawWrapper hands each tick to the UI thread.
 * There, Draw advances the animated position through DoAnimation, paints into an off-screen bitmap
 * and copies that bitmap to the screen; OnPaint only copies the bitmap again. The fill speeds up
 * toward the target, brakes once its stopping distance reaches the distance left, and goes idle
 * when it settles. Setting IsClosing makes the bar stop its timer and raise Closing once the fill
 * rests on the target.
 */
using System;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Valmebex.CommonStuff
{
    /// <summary>
    /// Animated progress bar control.
    /// </summary>
    public class ValmebexProgressBar : System.Windows.Forms.UserControl
    {
        #region Main Properties
        public enum eOrientation { Vertical, Horizontal }
        /// <summary>
        /// Milliseconds between animation frames.
        /// </summary>
        private const int TICK_DURATION = 25;

        private float m_CurrentValue = 0;
        /// <summary>
        /// Position in pixels of the drawn fill edge. Each frame moves it toward CurrentPosition,
        /// and it is clamped to the range 0 to MaxPosition.
        /// </summary>
        private float m_AnimatedPosition = 0;
        private float m_MaxValue = 100;
        /// <summary>
        /// Signed pixels moved per frame: a positive value grows the fill and a negative one
        /// shrinks it. Each frame changes it by Acceleration, and it is reset to 0 at the edges and
        /// when the fill goes idle.
        /// </summary>
        private float m_TickDistance = 0;
        /// <summary>
        /// Change in per-frame speed applied each frame, in pixels per frame. GetStoppingDistance
        /// also uses it as the step by which the speed winds down.
        /// </summary>
        private float m_Acceleration = 0.1f;
        private eOrientation m_Orientation = eOrientation.Horizontal;
        /// <summary>
        /// Time of the previous frame; GetDelta reads it and replaces it.
        /// </summary>
        private DateTime m_OldFrameTime = new DateTime();
        private Color[] m_Colors = new Color[5];
        private Color m_GradientHigh = new Color();
        private Color m_GradientLow = new Color();
        /// <summary>
        /// Off-screen image that Draw paints into and OnPaint copies. The Resize handler rebuilds
        /// it at the new size.
        /// </summary>
        private System.Drawing.Bitmap m_BufferImage = null;

        /// <summary>
        /// When set, Draw stops the timer and raises Closing once the animated position equals the
        /// target.
        /// </summary>
        private bool m_IsClosing = false;
        /// <summary>
        /// Set by DoAnimation when the fill has settled, and no movement is applied while it is
        /// set. Only the CurrentValue setter clears it.
        /// </summary>
        private bool m_IsIdle = false;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Delegate called when we are done with the bar! 
        /// </summary>
        public delegate void ClosingDelegate();

        /// <summary>
        /// Event raised when the bar is ready to close. Is raised when the Bar is at its final resting position. 
        /// </summary>
        public event ClosingDelegate Closing;

        /// <summary>
        /// Sets the alue of the bar. 
        /// </summary>
        public float CurrentValue
        {
            // The value is clamped to 0..MaxValue, so with MaxValue 100 an input of 150 becomes
            // 100 and -5 becomes 0. Clearing the idle flag makes the next frame animate toward the
            // new value.
            set
            {
			    m_CurrentValue = value;
			    if (m_CurrentValue > m_MaxValue) m_CurrentValue = m_MaxValue;
			    if (m_CurrentValue < 0) m_CurrentValue = 0;
			    m_IsIdle = false;
            }
            get
            {
			    return m_CurrentValue;
            }
        }
        #endregion

        #region Extended Protperties
        /// <summary>
        /// Drives the frames. TimerStart creates it, TimerStop pauses it and Dispose releases it.
        /// </summary>
        System.Threading.Timer m_AnimationTimer = null;
        #endregion
        public Color[] Colors
        {
            get { return m_Colors; }
            set { m_Colors = value; }
        }

        public eOrientation Orientation
        {
            get
            {
                return m_Orientation;
            }
            set
            {
                m_Orientation = value;
            }
        }

        public float Acceleration
        {
            get
            {
                return m_Acceleration;
            }
            set
            {
                m_Acceleration = value;
            }
        }

        /// <summary>
        /// Are we in design mode? 
        /// </summary>
        public bool DesignMode
        {
            get
            {
                // Compares the running process name with a fixed name, so the result depends on
                // the host process and not on any design-surface state.
                return Process.GetCurrentProcess().ProcessName == "devenv";
            }
        }

        /// <summary>
        /// Current screen position. Example: for a Height = 100 and value = 50, the CurrentPosition = 50. 
        /// </summary>
        private float CurrentPosition
        {
            get
            {
                // Target fill edge in pixels: the value as a percentage of MaxValue, scaled to the
                // width or height. E.g. width 200, MaxValue 100, value 25 gives 25%, and
                // 200/100*25 = 50.
                float Percentage = (((float)m_CurrentValue / (float)m_MaxValue)  * 100f); 
                if (m_Orientation == eOrientation.Horizontal)
                {
                    return ((ClientRectangle.Width/100f) * Percentage);
                }
                else
                {
                    return ((ClientRectangle.Height/100f) * Percentage);
                }
            }
        }

        /// <summary>
        /// Maximim value of the bar. The bar's final resting position is reached when the value equals the maximim value. 
        /// </summary>
        public float MaxValue
        {
            set
            {
                m_MaxValue = value;
                // Lowering the maximum pulls the current value down with it, so the value never
                // exceeds the maximum.
                if (m_CurrentValue > m_MaxValue) m_CurrentValue = m_MaxValue;
            }
            get
            {
                return this.m_MaxValue;
            }
        } 
        
        /// <summary>
        /// Maximum position of the bar when the value equals the maximim value. 
        /// </summary>
        private float MaxPosition
        {
            get
            {
                // Full length in pixels along the orientation; DoAnimation clamps the animated
                // position to it.
                if (m_Orientation == eOrientation.Horizontal)
                {
                    return this.ClientRectangle.Width;
                }
                else
                {
                    return this.ClientRectangle.Height;
                }
            }
        }

        /// <summary>
        /// Minimum position of the bar when the value equals 0.
        /// </summary>
        private float MinPosition
        {
            get
            {
                return 0;
            }
        }
        public Color GradientHigh
        {
            get { return m_GradientHigh; } 
            set { m_GradientHigh = value; }
        }

        public Color GradientLow
        {
            get { return m_GradientLow; }
            set { m_GradientLow = value; }
        }

        public bool IsClosing
        {
            get { return m_IsClosing; }
            set { m_IsClosing = value; }
        }

  
        /// <summary>
        /// Matches the TimerCallback signature, so DrawWrapper can queue itself onto the UI thread
        /// through BeginInvoke.
        /// </summary>
        private delegate void DrawWrapperDelegate(object a_Object);
        private enum eDirection
        {
            Increasing,
            Decreasing
        }

        /// <summary>
        /// Side of the animated position on which the target lies; set by CheckDirection.
        /// </summary>
        private eDirection m_GoalDirection = eDirection.Increasing;
        /// <summary>
        /// Sign of the current speed, with 0 counted as Increasing. It is set at the end of
        /// ApplyAccelaration and decides which way to brake.
        /// </summary>
        private eDirection m_TrueDirection = eDirection.Increasing;

        #region Secondary Constructors
        #endregion
        public ValmebexProgressBar()
        {                 
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        #region Win Form Overrides
        protected override void OnPaint(PaintEventArgs e)
        {
            if (DesignMode) // Painting in design mode moves some of the designer's controls around, so it's safer not to paint every frame. 
                Draw();
			else
			{
				// If no buffer exists yet, a blank bitmap of client size is made so there is
				// something to copy; the next Draw fills it.
				if (m_BufferImage == null)
				{
					m_BufferImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
				}

				e.Graphics.DrawImageUnscaled(m_BufferImage, new Point(0, 0));
			}
        }
        /// <summary>
        /// Left empty so the background is not filled first; the copied buffer covers the whole
        /// client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Disposing the timer ends further callbacks from the pool.
            if (disposing && m_AnimationTimer != null)
            {
                m_AnimationTimer.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Methods
        private void DrawWrapper(object a_Object)
        {
            // The threading timer calls back on a pool thread, so drawing is marshalled to the UI
            // thread. BeginInvoke needs a created window handle; without one the tick is dropped,
            // as InvokeRequired is then false on the pool thread too.
            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new DrawWrapperDelegate(DrawWrapper), new object[] { null });
                }
                catch (InvalidOperationException)
                {
                    // The window is gone, so this tick is dropped.
                }
            }
            else if (this.IsHandleCreated)
                Draw();
        }

        #region Base Painter
        /// <summary>
        /// Painter. All the drawing occurs from here. 
        /// </summary>
        private void Draw()
        {
            // Exact float equality: this holds only once the animation has snapped to the target,
            // which the boundary clamps do at 0 and at full width.
            if (m_AnimatedPosition == CurrentPosition && m_IsClosing)// Kill the dang thread since we are in our final resting position and the caller wants us out of here. 
            {
                // Pauses the timer; it stays allocated until TimerStart replaces it or Dispose
                // releases it.
                TimerStop();
                // Raised on the UI thread, since Draw runs only through DrawWrapper, OnPaint or
                // the Resize handler.
                if (Closing != null)
                    Closing();
            }
            else
            {
			    // The lock is taken on the control instance, and the closing check above runs
			    // outside it.
			    lock(this) // Don't let anyone muck-a-muck where we are trying to draw. 
			    {
				    if (DesignMode) //in design mode, no fancy animation. 
					    this.m_AnimatedPosition = CurrentPosition;
				    else
				    {
					    // Moves m_AnimatedPosition by one frame's step.
					    DoAnimation();
				    }

				    // Nothing is drawn while the width or height is not positive, which the Bitmap
				    // and gradient brushes reject, e.g. when the control is minimised.
				    if (this.ClientRectangle.Width <= 0 || this.ClientRectangle.Height <= 0)
					    return;

				    if (m_BufferImage == null) // First time trouble. 
					    m_BufferImage = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);

				    Graphics BufferGraphics = Graphics.FromImage(m_BufferImage);

				    // Clears the whole buffer before the background, fill and overlay are layered
				    // onto it.
				    BufferGraphics.FillRectangle(System.Drawing.Brushes.White, this.ClientRectangle);

				    RectangleF ProgressRectangle = this.ClientRectangle;
				    // The grey background is painted first so that the half-transparent fill
				    // blends over it.
				    DrawBackgroundGradient(BufferGraphics);

				    // Fill alpha out of 255, so the background shows through the progress
				    // gradient.
				    int Alpha = 150;

				    System.Drawing.Brush ProgressRectangleBrush;

				    if (m_Orientation == eOrientation.Horizontal)
				    {
					    // The brush spans the full client rectangle, so the gradient stays fixed
					    // and only more of it shows as the fill grows. Horizontal runs from
					    // GradientLow at the left to GradientHigh at the right; vertical runs from
					    // GradientHigh at the top to GradientLow at the bottom.
					    ProgressRectangleBrush = new LinearGradientBrush(ProgressRectangle, Color.FromArgb(Alpha, this.GradientLow), Color.FromArgb(Alpha, this.GradientHigh), LinearGradientMode.Horizontal);
				    }
				    else
				    {
					    ProgressRectangleBrush = new LinearGradientBrush(ProgressRectangle, Color.FromArgb(Alpha, this.GradientHigh), Color.FromArgb(Alpha, this.GradientLow), LinearGradientMode.Vertical);
				    }
				    Point top, bottom;
				    top = new Point();
				    bottom = new Point();
				    float penWidth = 1;

				    switch (m_Orientation)
				    {
					    case eOrientation.Horizontal: //Horizontal
						    // The fill is cut to the animated length from the left, and the edge
						    // line sits one pen width inside it. E.g. an animated position of 50
						    // puts the line at x 49.
						    ProgressRectangle.Width = this.m_AnimatedPosition; 
						    top = new Point(Convert.ToInt32(ProgressRectangle.Width - penWidth), 0);
						    bottom = new Point(Convert.ToInt32(ProgressRectangle.Width - penWidth), Convert.ToInt32(ProgressRectangle.Height));
						    break;
					    case eOrientation.Vertical: //Vertical
						    // The fill grows upward from the bottom: its height is set to the
						    // animated length, then it is shifted down by the remaining height.
						    // E.g. height 100 and animated 30 give a rectangle from y 70 to 100,
						    // with the edge line at y 71.
						    ProgressRectangle.Height = this.m_AnimatedPosition;
						    ProgressRectangle.Offset(0, this.ClientRectangle.Height - ProgressRectangle.Height); 
						    top = new Point(0, Convert.ToInt32(this.ClientRectangle.Height - ProgressRectangle.Height + penWidth));
						    bottom = new Point(Convert.ToInt32(ProgressRectangle.Width), Convert.ToInt32(this.ClientRectangle.Height - ProgressRectangle.Height + penWidth));
						    break;
				    } 

				    BufferGraphics.FillRectangle(ProgressRectangleBrush, ProgressRectangle);

				    // Faint dark line marking the leading edge of the fill.
				    Pen top_pen = new Pen(Color.FromArgb(40, Color.Black), penWidth);
				    BufferGraphics.DrawLine(top_pen, top, bottom);

				    // Adds the target marker and the percentage text on top.
				    DrawDebugInfo(BufferGraphics, ProgressRectangle);

				    // Painted straight to the screen, because Draw runs from the timer and not
				    // from a Paint event.
				    Graphics RealGraphicSurface = this.CreateGraphics(); // The surface to actually see the display. 

				    RealGraphicSurface.CompositingMode = CompositingMode.SourceOver;

				    RealGraphicSurface.DrawImage(m_BufferImage, new Point(0, 0));
				    RealGraphicSurface.Dispose();
				    top_pen.Dispose();
				    ProgressRectangleBrush.Dispose();
				    BufferGraphics.Dispose();
			    }
            }
        }
        #endregion

        /// <summary>
        /// Draws a faint 3-pixel line at the target position, not at the animated edge, and writes
        /// the target as a whole percent of the full length at the top left. E.g. a target of 50 on
        /// width 200 gives 50/200*100 = 25, shown as "25%".
        /// </summary>
        private void DrawDebugInfo(Graphics bufferGraphics, RectangleF rectangle)
        {
            Pen rectangleOutline = new Pen(Color.FromArgb(30, Color.Black), 3);

            switch (m_Orientation)
            {
                case eOrientation.Horizontal://Horizontal
                    bufferGraphics.DrawLine(rectangleOutline, new Point(Convert.ToInt32(this.CurrentPosition), 0), new Point(Convert.ToInt32(this.CurrentPosition), Convert.ToInt32(rectangle.Height)));
                    break;
                case eOrientation.Vertical://Vertical
                    bufferGraphics.DrawLine(rectangleOutline, new Point(0, Convert.ToInt32(this.ClientRectangle.Height - this.CurrentPosition)), new Point(Convert.ToInt32(rectangle.Width), Convert.ToInt32(this.ClientRectangle.Height - this.CurrentPosition)));
                    break;
            }

            System.Drawing.Brush blackBrush = new SolidBrush(Color.Black);
            using (System.Drawing.Font percentFont = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 8))
                bufferGraphics.DrawString(string.Format("{0}%", Math.Truncate((this.CurrentPosition / this.MaxPosition * 100))), percentFont, blackBrush, 1, 3);  //Print the percentage 
            blackBrush.Dispose();
            rectangleOutline.Dispose();
        }

        /// <summary>
        /// Paints a bevel. The first 70% of the height (horizontal) or width (vertical) fades from
        /// dark grey to white, and the rest fades from white back to dark grey. E.g. height 22
        /// gives a 15 px band and a 7 px band.
        /// </summary>
        private void DrawBackgroundGradient(Graphics bufferGraphics)
        {
            System.Drawing.Rectangle topRectangle, bottomRectangle;
			System.Drawing.Brush topbrush, bottombrush;

            if (m_Orientation == eOrientation.Horizontal)
            {
                topRectangle = new Rectangle(0, 0, this.ClientRectangle.Width, Convert.ToInt32(this.ClientRectangle.Height * 0.7));
                bottomRectangle = new Rectangle(0, topRectangle.Height, this.ClientRectangle.Width, Convert.ToInt32(this.ClientRectangle.Height - topRectangle.Height));

                topbrush = new LinearGradientBrush(topRectangle, Color.DarkGray, Color.White, LinearGradientMode.Vertical);
                bottombrush = new LinearGradientBrush(bottomRectangle, Color.White, Color.DarkGray, LinearGradientMode.Vertical);

            }
            else
            {
                topRectangle = new Rectangle(0, 0, Convert.ToInt32(this.ClientRectangle.Width * 0.7), this.ClientRectangle.Height);
                bottomRectangle = new Rectangle(topRectangle.Width, 0, Convert.ToInt32(this.ClientRectangle.Width - topRectangle.Width), this.ClientRectangle.Height);

                topbrush = new LinearGradientBrush(topRectangle, Color.DarkGray, Color.White, LinearGradientMode.Horizontal);
                bottombrush = new LinearGradientBrush(bottomRectangle, Color.White, Color.DarkGray, LinearGradientMode.Horizontal);
            }

			// Moves the second band one pixel down and makes it one pixel shorter, in both
			// orientations. E.g. a 7 px band at y 15 becomes 6 px at y 16.
			bottomRectangle.Y += 1;
			bottomRectangle.Height -= 1;
            bufferGraphics.FillRectangle(topbrush, topRectangle);
            bufferGraphics.FillRectangle(bottombrush, bottomRectangle);
            topbrush.Dispose();
            bottombrush.Dispose();
        }
        #endregion

        #region Animation Control Properties
        /// <summary>
        /// Calculates the next tick distance at which we draw. 
        /// </summary>
        private void DoAnimation()
        {
            // One frame: update the goal side, adjust the speed, move, clamp at the edges, then
            // test whether the fill is at rest.
            CheckDirection(); //Check which way we are going. 

            if (!m_IsIdle)
            {
                ApplyAccelaration(); //Compute the delta

                // The step does not depend on elapsed time, so the frame spacing sets the speed on
                // screen.
                m_AnimatedPosition = m_AnimatedPosition + m_TickDistance;

                //Check for boundaries. 
                if (m_AnimatedPosition > MaxPosition)
                {
                    // Reaching an edge stops the motion at once, so the fill rests exactly at 0 or
                    // at full length, where Draw's exact equality check can match.
                    m_AnimatedPosition = MaxPosition;
                    m_TickDistance = 0;
                }

                if (m_AnimatedPosition < MinPosition)
                {
                    m_AnimatedPosition = MinPosition;
                    m_TickDistance = 0;
                }
            }

            //Should we idle? 
            if (Math.Abs(m_AnimatedPosition - CurrentPosition) <= 0.1 && m_TickDistance <= 0.1)
            {
                // At rest means within 0.1 px of the target with a speed of at most 0.1. The speed
                // is zeroed so the next value change starts from rest.
                m_IsIdle = true;
                m_TickDistance = 0;
            }

        }

        private float GetNextBoundary()
        {
            switch (m_TrueDirection)
            {
                case eDirection.Increasing:
                    if (CurrentPosition < this.ClientRectangle.Width && CurrentPosition > this.m_AnimatedPosition)
                    {
                        return CurrentPosition;
                    }
                    else
                    {
                        return this.ClientRectangle.Width;
                    }
                case eDirection.Decreasing:
                    if (CurrentPosition > 0 && CurrentPosition < m_AnimatedPosition)
                    {
                        return CurrentPosition;
                    }
                    else
                    {
                        return this.ClientRectangle.Width;
                    }
            }
            return 0;
        }

        private TimeSpan GetDelta()
        {
            // Returns the time since the previous call and stores the current time for the next
            // one. The first call measures from DateTime's default value.
            DateTime now = DateTime.Now;
            TimeSpan delta = now - m_OldFrameTime;

            m_OldFrameTime = DateTime.Now;
            return delta;
        }

        private float GetDeltaAcceleration()
        {
            return this.m_Acceleration * GetDelta().Milliseconds / 100;
        }

        private float GetStoppingDistance()
        {
            // Distance covered if the speed fell by Acceleration each frame until it reached 0 or
            // below, counting the current step. E.g. speed 0.35 with acceleration 0.1 gives 0.35 +
            // 0.25 + 0.15 + 0.05 = 0.8.
            float distance = 0;
            float computedDistance = Math.Abs(m_TickDistance);

            while (computedDistance > 0)
            {
                distance += computedDistance;
                computedDistance -= m_Acceleration;
            }
            return distance;
        }

        private float DistanceToBoundary()
        {
            // Pixels from the animated position to where travel must stop. That is the target if
            // it lies ahead in the direction of motion and inside the range, otherwise the edge in
            // that direction. E.g. moving up from 40 toward a target of 60 gives 20; with the
            // target at 30, behind, it is the distance to MaxPosition.
            switch (m_TrueDirection)
            {
                case eDirection.Increasing:
                    if (CurrentPosition < MaxPosition && CurrentPosition > this.m_AnimatedPosition)
                        return Math.Abs(this.m_AnimatedPosition - CurrentPosition);
                    else
                        return Math.Abs(this.m_AnimatedPosition - MaxPosition);
                case eDirection.Decreasing:
                    if (CurrentPosition > MinPosition && CurrentPosition < this.m_AnimatedPosition)
                        return Math.Abs(this.m_AnimatedPosition - CurrentPosition);
                    else
                        return Math.Abs(this.m_AnimatedPosition - MinPosition);
            }
            return 0;
        }

        private void ApplyAccelaration()
        {
            // Brakes against the current motion once the stopping distance reaches the distance
            // left; otherwise pushes toward the goal. E.g. speed 0.35 (stopping distance 0.8) with
            // 0.5 px left drops the speed to 0.25.
            if (GetStoppingDistance() >= DistanceToBoundary())
            {
                switch (m_TrueDirection)
                {
                    case eDirection.Increasing:
                        m_TickDistance -= this.m_Acceleration;
                        break;
                    case eDirection.Decreasing:
                        m_TickDistance += this.m_Acceleration;
                        break;
                }
            }
            else
            {
                switch (m_GoalDirection)
                {
                    case eDirection.Increasing:
                        m_TickDistance += this.m_Acceleration;
                        break;
                    case eDirection.Decreasing:
                        m_TickDistance -= this.m_Acceleration;
                        break;
                }
            }

            // The sign after this frame's change sets the direction used for braking on the next
            // frame.
            if (m_TickDistance < 0) 
            {
                m_TrueDirection = eDirection.Decreasing;
            }
            else
                m_TrueDirection = eDirection.Increasing;
        }


        private void CheckDirection()
        {
            // If the two positions are equal, the goal side is left as it was.
            if (m_AnimatedPosition < CurrentPosition)
                m_GoalDirection = eDirection.Increasing;
            if (m_AnimatedPosition > CurrentPosition)
                m_GoalDirection = eDirection.Decreasing;
        }
        #endregion
        #region Timer Methods
        /// <summary>
        /// Must run before TimerStop, which works on the timer created here.
        /// </summary>
        public void TimerStart()
        {
            if (m_AnimationTimer != null)
                m_AnimationTimer.Dispose();
            m_AnimationTimer = new System.Threading.Timer(new System.Threading.TimerCallback(this.DrawWrapper));
            // The first frame comes after 100 ms, then one every TICK_DURATION (25 ms). Each call
            // creates a new timer and releases an earlier one.
            m_AnimationTimer.Change(100, TICK_DURATION);
        }
        public void TimerStop()
        {
            // Pauses ticks by setting both the due time and the period to infinite; TimerStart
            // resumes them with a new timer.
            m_AnimationTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        }
        #endregion
        #region Event Handlers
        private void ValmebexProgressBar_Resize(object sender, System.EventArgs e)
        {
            // The buffer is rebuilt at the new client size; it is kept as it is while the width or
            // height is not positive, which the Bitmap constructor rejects, e.g. when the control is
            // minimised.
            if (this.ClientRectangle.Width <= 0 || this.ClientRectangle.Height <= 0)
                return;
            // The old buffer is disposed before a new one replaces it. Draw then repaints it at
            // once, and Invalidate makes OnPaint copy it to the screen.
            if (m_BufferImage != null)
                m_BufferImage.Dispose();
            m_BufferImage = new System.Drawing.Bitmap(this.ClientRectangle.Width, this.ClientRectangle.Height);
            Draw();
            Invalidate();
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Hooks Resize so that the buffer follows the control's size.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Name = "ValmebexProgressBar";
            this.Size = new System.Drawing.Size(361, 22);
            this.Resize += new System.EventHandler(this.ValmebexProgressBar_Resize);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
