/*
 * A WinForms user control that draws an HH:MM:SS clock with six digit panels and two colon panels,
 * running either as a countdown or as a stopwatch. A one-second forms timer calls Step, which
 * moves the stored hour, minute and second by one second and redraws the digits, while a
 * half-second timer toggles the colons. Timer drawing goes through a Graphics taken from the
 * window handle in OnLoad, so it needs the control to have loaded first; Paint redraws the digits
 * through the event's Graphics. Time sets the start value and Reset copies it into the display
 * fields, and Start, Stop and CountDownDone let a caller run the clock and learn when a countdown
 * reaches zero.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DalleRex.CommonLib
{
	/// <summary>
	/// Summary description for DigitalTimerCtrl.
	/// </summary>
	public class DigitalTimerCtrl : UserControl
	{
		private System.ComponentModel.IContainer components;
		private Timer m_ShowTimer;
		private Timer m_ColonTimer;

		// Invocation delegate
		public delegate void CountDown();
		/// <summary>
		/// Raised from Step on the UI thread, because forms timers tick there, at the moment a
		/// countdown reaches 00:00:00.
		/// </summary>
		public event CountDown CountDownDone = null;

		private ClockFormat m_clockDisplayFormat = ClockFormat.Twelvem_HourFormat;
		private ClockType	m_clockType = ClockType.CountDown;
		private DigitalDisplay[] m_DigitDisplay = null;
		private DigitalDisplay[] m_ColonDisplay = null;

		/// <summary>
		/// Stays null until OnLoad runs; the colon timer and Step both draw through it.
		/// </summary>
		private Graphics m_Graphics = null;

		private TimeSpan	m_tsStart = new TimeSpan(0);
		private int			m_Hour = 0;
		private int			m_Min = 0;
		/// <summary>
		/// Until Time or ClockType is set, the display starts at 00:00:30 from these fields, even
		/// though m_tsStart is zero.
		/// </summary>
		private int			m_Sec = 30;
		private bool		m_Blink = false;

		//Border parameters
		private bool		m_ShowBorder=true;
		private Pen			m_penBorderOutSide = new Pen(Color.DarkGray);
		private Pen			m_penBorderInSide = new Pen(Color.WhiteSmoke);

		public DigitalTimerCtrl()
		{
			// Indexes 0 to 5 hold the tens and units of hours, minutes and seconds. Both arrays
			// are built before InitializeComponent, because its BackColor assignment runs the
			// override below, which loops over them.
			m_DigitDisplay = new DigitalDisplay[6];
			m_ColonDisplay = new DigitalDisplay[2];

			for(int i =0; i<m_DigitDisplay.Length; i++)
			{
				m_DigitDisplay[i]= new DigitalDisplay();
			}
			for(int i =0; i<m_ColonDisplay.Length; i++)
			{
				m_ColonDisplay[i]= new DigitalDisplay();
			}

			InitializeComponent();

			BackColor = Color.SkyBlue;
			NumberColor = Color.GreenYellow;

			PreparePanels();

			// With 500 ms ticks, each colon is switched on and off once per second.
			m_ShowTimer.Interval = 1000;
			m_ColonTimer.Interval = 500;
		}

		private Rectangle PreparePanels()
		{
			Rectangle oClientRect = new Rectangle(0,0,this.Width, this.Height);


			int dt = 8; 

			int h,w,ph,dp;
            // The width is split into 5.5 digit slots to leave room for two narrow colon panels.
            // For the default 354x70 size, w = 64 - 8 = 56, the panel height is limited by the
            // control height to 54 and each colon is 18 wide.
            w = (int)((float)oClientRect.Width/5.5);
			h = (oClientRect.Height/2);
			w -= dt;
			h -= dt;
			dp = 2;
			if (dp < 1) dp =1;
			ph = Math.Min(2*w, 2*h);
			// Colon width is a third of a digit width, for example 56 / 3 = 18.
			int dc = w/3;

			Rectangle rectComp = new Rectangle(0,0, w, ph);
			
			// Starting x at dt - dp means the first digit lands at x = 8 after its gap is added.
			// The order of panels is then digit 8, digit 66, colon 124, digit 146, and so on, with
			// an extra dp of space before each digit pair.
			int x = dt - dp;
			int y = dt;

			for(int i=0; i<2; i++)
			{
				x += dp;
				Rectangle rectPanel = rectComp;
				rectPanel.Offset(x,y);
				x+=w;
				m_DigitDisplay[i].CalculateAllParameters(rectPanel);
			}

			x += dp;
			Rectangle rectPanel1 = rectComp;
			rectPanel1.Width = dc;
			rectPanel1.Offset(x,y);
			m_ColonDisplay[0].CalculateAllParameters(rectPanel1);
			x+= dc;

			x += dp;
			for(int i=2; i<4; i++)
			{
				x += dp;
				Rectangle rectPanel = rectComp;
				rectPanel.Offset(x,y);
				x+=w;
				m_DigitDisplay[i].CalculateAllParameters(rectPanel);
			}

			x += dp;
			Rectangle rectPanel2 = rectComp;
			rectPanel2.Width = dc;
			rectPanel2.Offset(x,y);
			m_ColonDisplay[1].CalculateAllParameters(rectPanel2);
			x+= dc;

			x += dp;
			for(int i=4; i<6; i++)
			{
				x += dp;
				Rectangle rectPanel = rectComp;
				rectPanel.Offset(x,y);
				x+=w;
				m_DigitDisplay[i].CalculateAllParameters(rectPanel);
			}

			return oClientRect;
		}

		public TimeSpan Time
		{
			get { return m_tsStart; }
			// Reset copies the new value into the display fields but does not redraw, so the
			// change shows at the next paint or Step.
			set { m_tsStart = value; Reset(); }
		}
		//
		//	Should we show the border
		//
		public bool ShowBorder
		{
			set { m_ShowBorder = value; }
			get { return m_ShowBorder; }
		}
		/// <summary>
		/// Changes the backcolor for the background and all the panels
		/// </summary>
		public override Color BackColor
		{
			set {
				base.BackColor = value;
				// Sets each panel's DimPen to the new background colour as well, so the panels
				// follow the control's background.
				for(int i =0; i<m_DigitDisplay.Length; i++)
				{
					m_DigitDisplay[i].DimPen = value;
				}

				for(int i =0; i<m_ColonDisplay.Length; i++)
				{
					m_ColonDisplay[i].DimPen = value;
				}

			}
			get { return base.BackColor; }
		}

		public ClockFormat ClockDisplayFormat
		{
			set { m_clockDisplayFormat = value; }
		}

		public ClockType ClockType
		{
			get { return this.m_clockType; }
			// Either clock type resets the display to m_tsStart, so switching type mid-run
			// restarts from the start value.
			set { 
				m_clockType = value; 
				switch(m_clockType)
				{
					case ClockType.StopWatch: Reset(); break;
					case ClockType.CountDown: Reset(); break;
				}
			}
		}

		public Color NumberColor
		{
            get { return m_DigitDisplay[0].PenColor; }
			set {
                this.Invalidate();
                foreach(DigitalDisplay panel in m_DigitDisplay)
				{
					if (panel != null)
						panel.PenColor = value;
				}
				for(int i =0; i<m_ColonDisplay.Length; i++)
				{
					m_ColonDisplay[i].PenColor = value;
				}
            }
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				m_ShowTimer.Stop();
				m_ColonTimer.Stop(); 

				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
			m_ShowTimer.Dispose();
			m_ColonTimer.Dispose();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.m_ShowTimer = new System.Windows.Forms.Timer(this.components);
			this.m_ColonTimer = new System.Windows.Forms.Timer(this.components);
			this.m_ShowTimer.Tick += new EventHandler(OnClockTimer);
			this.m_ColonTimer.Tick += new EventHandler(OnColonTimer);
			this.BackColor = Color.Black;
			this.Name = "DigitalClockCtrl";
			this.Size = new System.Drawing.Size(354, 70);
			this.Load += new EventHandler(OnLoad);
			this.Paint += new PaintEventHandler(OnPaint);
		}

		private void OnPaint(object sender, PaintEventArgs e)
		{
			lock(this)
			{
				DisplayTime(e.Graphics);
			}
		}
		/// <summary>
		/// Digits come from integer division and remainder: a minute value of 47 draws 4 and 7.
		/// Colons are not drawn here; only the colon timer draws them. The border is drawn last so
		/// it sits on top of the panels.
		/// </summary>
		private void DisplayTime(Graphics g)
		{
			g.FillRectangle(new SolidBrush(this.BackColor), 0,0, this.Width, this.Height);

			m_DigitDisplay[0].Draw(m_Hour/10, g);
			m_DigitDisplay[1].Draw(m_Hour%10, g);
			m_DigitDisplay[2].Draw(m_Min/10, g);
			m_DigitDisplay[3].Draw(m_Min%10, g);
			m_DigitDisplay[4].Draw(m_Sec/10, g);
			m_DigitDisplay[5].Draw(m_Sec%10, g);

			DrawBorder(g);
		}
		private void DrawBorder(Graphics g)
		{
			//
			//	Now we can create the border
			//
			if(m_ShowBorder)
			{
				Rectangle oBorderArea = new Rectangle(0,0, this.Width -1, this.Height -1);
				// The inner rectangle starts one pixel in but keeps the full size, so its right
				// and bottom lines fall outside the client area and only its top and left lines
				// appear.
				Rectangle oInnerBorder = new Rectangle(1,1, this.Width, this.Height);
				//
				//	Draw the border which surrounds the control, always visible
				//
				g.DrawRectangle(m_penBorderOutSide, oBorderArea);
				g.DrawRectangle(m_penBorderInSide, oInnerBorder);
			}	


		}
		private void OnClockTimer(object sender, EventArgs e)
		{
			Step();
		}

        private void OnColonTimer(object sender, EventArgs e)
        {
            m_ColonDisplay[0].DrawColon(m_Graphics, ColonType.Rectangular, m_Blink);
            m_ColonDisplay[1].DrawColon(m_Graphics, ColonType.Rectangular, m_Blink);
            // Alternates the flag passed to DrawColon on each half-second tick.
            m_Blink = !m_Blink;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Kept for drawing outside Paint. Layout is recomputed here with the loaded size, and
            // Resize is only hooked afterwards, so resizing never runs before this Graphics
            // exists.
            m_Graphics = Graphics.FromHwnd(Handle);
            PreparePanels();
            this.Resize += new EventHandler(OnResize);
        }

        private void OnResize(object sender, EventArgs e)
        {
            lock (this)
            {
                Rectangle rect = PreparePanels();
            }
            DisplayTime(m_Graphics);
        }

        public void Start()
        {
            m_ShowTimer.Start();
            this.StartColon();
        }

        /// <summary>
        /// Public on its own so the colons can blink without the digits stepping.
        /// </summary>
        public void StartColon()
        {
            m_ColonTimer.Start();
        }

        public void Stop()
        {
            m_ShowTimer.Stop();
            m_ColonTimer.Stop();
        }

        /// <summary>
        /// TimeSpan.Hours drops whole days: a Time of 1.02:03:04 shows as 02:03:04.
        /// </summary>
        public void Reset()
        {
            m_Hour = m_tsStart.Hours;
            m_Min = m_tsStart.Minutes;
            m_Sec = m_tsStart.Seconds;
        }

        public void Step()
        {
            DateTime tmLast = System.DateTime.Now;
            // Only the time of day is used. The fields always stay in the 0 to 23 and 0 to 59
            // ranges, so this constructor accepts them.
            tmLast = new DateTime(tmLast.Year, tmLast.Month, tmLast.Day, m_Hour, m_Min, m_Sec, 0);

            switch (this.ClockType)
            {
                case ClockType.CountDown:
                    // A countdown at 00:01:00 becomes 00:00:59. One already at 00:00:00 moves to
                    // 23:59:59 of the previous day, so the zero test is false and counting
                    // continues.
                    tmLast = tmLast.Subtract(new TimeSpan(0, 0, 0, 1));
                    // If we've hit zero raise the count down done event.
                    if (tmLast.Hour == 0 && tmLast.Minute == 0 && tmLast.Second == 0 && tmLast.Millisecond == 0)
                    {
                        if (CountDownDone != null)
                            CountDownDone();
                        // Stop halts both timers; the zero values are still stored and drawn
                        // below.
                        this.Stop();
                    }
                    break;
                case ClockType.StopWatch:
                    // A stopwatch at 23:59:59 moves into the next day, and only 00:00:00 is kept.
                    tmLast = tmLast.Add(new TimeSpan(0, 0, 0, 1));
                    break;
            }
            
            m_Hour = tmLast.Hour;
            m_Min = tmLast.Minute;
            m_Sec = tmLast.Second;

            DisplayTime(m_Graphics);
        }
	}
}
