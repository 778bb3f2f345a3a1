/*
 * A Windows Forms user control that draws a progress gauge: a capsule filled in proportion to
 * StatusPosition between StartPoint and EndPoint, coloured by comparing the position with the Good
 * and Bad thresholds. Every paint goes through RefreshDisplay(Graphics), which draws the status
 * capsule, then the text, then the border. Each drawing helper recomputes the capsule rectangle
 * through StatusRect, so all parts share one layout chosen by AnimationStyle. Setting
 * StatusPosition or Updating, calling Step, and resize or move events repaint at once; other
 * setters only store values that take effect on the next paint. A mouse press raises ClickEx.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DalleRex.CommonLib
{
	public class StatusControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Values for AnimationStyle that DrawStatus, StatusRect, DrawText and DrawMarkers switch
		/// on; any other value makes DrawStatus fill the whole capsule with a hatch pattern and
		/// leaves StatusRect returning the unadjusted rectangle.
		/// </summary>
		public const int StyleBottomToTop = 1;
		public const int StyleLeftToRight = 2;
		public const int StyleLeftToRightVertText = 3;
        /// <summary>
        /// ClickEx passes only the control itself, with no button or position data.
        /// </summary>
        public delegate void dClick(StatusControl sender);
		public event dClick ClickEx;


		/// <summary>
		/// Loaded once in the constructor; DrawBitmaps shows m_bmpUpdating while Updating is set
		/// and m_bmpNoStatus when the position equals StartPoint, and DrawText checks m_bmpUpdating
		/// for null to choose where the value text goes.
		/// </summary>
		private System.Drawing.Bitmap m_bmpNoStatus;
		private System.Drawing.Bitmap m_bmpUpdating;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		//Private Properties
		int m_animationStyle=StyleLeftToRightVertText;
		/// <summary>
		/// Pixel inset used for the capsule origin and the title box; a value above 1 also turns on
		/// the inner border line.
		/// </summary>
		int m_BorderSize=8;
		long m_stepSize=1;
		long m_startPoint=0;
		/// <summary>
		/// EndPoint is a double while StartPoint is a long; GetPercent converts both to float
		/// before dividing.
		/// </summary>
		double m_endPoint=100;
		double m_currentPosition=0;
		/// <summary>
		/// Thresholds on the position: at or above m_Good counts as excellent, from m_Bad up to
		/// below m_Good as good, and below m_Bad as bad.
		/// </summary>
		long m_Good=25;
		long m_Bad=20;
		System.Drawing.SolidBrush m_brushExcellent=new SolidBrush(System.Drawing.Color.LimeGreen);
		System.Drawing.SolidBrush m_brushGood=new SolidBrush(System.Drawing.Color.Orange);
		System.Drawing.SolidBrush m_brushBad=new SolidBrush(System.Drawing.Color.Red);
		System.Drawing.SolidBrush m_textBrush =new SolidBrush(System.Drawing.Color.Black);
		System.Drawing.SolidBrush m_statusBackground =new SolidBrush(System.Drawing.Color.White);
		System.Drawing.Font m_textFont=new Font("Arial",8,FontStyle.Regular);
		string m_Title="Status";
		string m_DataUnit="%";
		bool m_Updating=false;
		bool m_DisplayImages=true;
		System.Drawing.Pen m_penBorderOutSide=new System.Drawing.Pen(System.Drawing.Color.DarkGray);
		System.Drawing.Pen m_penBorderInSide=new System.Drawing.Pen(System.Drawing.Color.WhiteSmoke);
		private bool m_ShowBorder=true ;
		private bool m_ShowMarkers  =true;
		private bool m_ShowText  =true;
		private string m_HelpText  ="";
		/// <summary>
		/// Chooses the formatting in CurrentPositionText: Double or Single give two decimals, and
		/// any other type truncates to a whole number.
		/// </summary>
		private Type m_DataUnitType=typeof(System.Int32);
		private Type m_typeDouble=typeof(System.Double);
		private Type m_typeFloat=typeof(System.Single);


		/// <summary>
		/// Overrides the field default so a new control starts in bottom-to-top style;
		/// InitializeComponent hooks Resize, LocationChanged and Paint, and all three repaint
		/// through RefreshDisplay.
		/// </summary>
		public StatusControl()
		{
			//Default to bottom to top
			m_animationStyle=StyleBottomToTop;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

            m_bmpNoStatus = GetImage("NoStatus");
            m_bmpUpdating = GetImage("Updating");

			this.MouseDown+=new MouseEventHandler(StatusControl_MouseDown);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// StatusControl
			//
			this.SuspendLayout();
			this.Name = "StatusControl";
			this.Size =new System.Drawing.Size(64, 224);
			this.LocationChanged+=new EventHandler(StatusControl_LocationChanged);
			this.Resize+=new EventHandler(StatusControl_Resize);
			this.Paint+=new PaintEventHandler(StatusBarProgressPanel_Paint);
			this.ResumeLayout(false);
		}
		#endregion

		[System.ComponentModel.Category("Text")]
		public  Type DataUnitType
		{
			get{return m_DataUnitType;}
			set{m_DataUnitType=value;}
		}
		
		[System.ComponentModel.Category("Text")]
		public string Title
		{
			get {return m_Title;}
			set {m_Title=value;}
		}

		[System.ComponentModel.Category("Text")]
		public string HelpText
		{
			get {return m_HelpText;}
			set {m_HelpText=value;}
		}

		[System.ComponentModel.Category("Text")]
		public bool ShowText
		{
			get {return m_ShowText;}
			set {m_ShowText=value;}
		}
		[System.ComponentModel.Category("Text")]
		public	 string DataUnit
		{
			get {return m_DataUnit;}
			set {m_DataUnit=value;}
		}
		
		[System.ComponentModel.Category("Drawing")]
		public bool ShowBorder
		{
			get {return m_ShowBorder;}
			set {m_ShowBorder=value;}
		}
		[System.ComponentModel.Category("Drawing")]
		public bool ShowMarkers
		{
			get {return m_ShowMarkers;}
			set {m_ShowMarkers=value;}
		}

		[System.ComponentModel.Category("Drawing")]
		public int BorderSize
		{
			get {return m_BorderSize;}
			set{m_BorderSize=value;}
		}

		[System.ComponentModel.Category("Upadate")]
		public bool Updating
		{
			get {return m_Updating;}
			// Repaints immediately so the updating image appears or disappears without waiting for
			// the next paint.
			set{m_Updating=value;RefreshDisplay();}
		}

		[System.ComponentModel.Category("Drawing")]
		public System.Drawing.Color StatusBackground
		{
			// This setter recolours the existing background brush in place, while the other colour
			// properties replace their brush.
			get {return m_statusBackground.Color;}
			set{ m_statusBackground.Color=value;}
		}

		[System.ComponentModel.Category("Drawing")]
		public bool DisplayImages
		{
			get{return m_DisplayImages;}
			set{m_DisplayImages=value;}
		}

		[System.ComponentModel.Category("Drawing")]
		public System.Drawing.Color TextColor
		{
			get {return m_textBrush.Color;}
			set{ m_textBrush =new SolidBrush(value);}
		}
		[System.ComponentModel.Category("Drawing")]
		public System.Drawing.Color ExcellentColor
		{
			get {return m_brushExcellent.Color;}
			set{ m_brushExcellent =new SolidBrush(value);}
		}
		
		[System.ComponentModel.Category("Drawing")]
		public System.Drawing.Color GoodColor
		{
			get {return m_brushGood.Color;}
			set{ m_brushGood =new SolidBrush(value);}
		}

		[System.ComponentModel.Category("Drawing")]
		public System.Drawing.Color BadColor 
		{
			get {return m_brushBad.Color;}
			set{ m_brushBad =new SolidBrush(value);}
		}

		[System.ComponentModel.Category("Ranges")]
		public long Good
		{
			get {return m_Good;}
			set{m_Good=value;}
		}

		[System.ComponentModel.Category("Ranges")]
		public long Bad
		{
			get {return m_Bad;}
			set{m_Bad=value;}
		}

		[System.ComponentModel.Category("Text")]
		public string CurrentPositionText
		{
			get{
				// Example: position 42.678 with DataUnit "%" gives "42.68%" for Double or Single
				// and "42%" otherwise, because the cast to long drops the fraction.
				if(DataUnitType ==m_typeDouble || DataUnitType == m_typeFloat)
				{
					return m_currentPosition.ToString("0.00")+ DataUnit;
				}
				return ((long)m_currentPosition).ToString() + DataUnit;
			}
		}
		[System.ComponentModel.Category("Drawing")]
		public int AnimationStyle
		{
			get {return m_animationStyle;}
			set{m_animationStyle=value;}
		}

		[System.ComponentModel.Category("Ranges")]
		public long StepSize
		{
			get {return m_stepSize;}
			set{m_stepSize=value;}
		}

		[System.ComponentModel.Category("Ranges")]
		public long StartPoint
		{
			get {return m_startPoint;}
			set{m_startPoint=value;}
		}

		[System.ComponentModel.Category("Ranges")]
		public double EndPoint
		{
			get {return m_endPoint;}
			set{m_endPoint=value;}
		}

		[System.ComponentModel.Category("Text")]
		public System.Drawing.Font TextFont
		{
			get {return m_textFont;}
			set{m_textFont=value;}
		}

		[System.ComponentModel.Category("Ranges")]
		public double StatusPosition
		{ 
			get {return m_currentPosition;} 
			// The value is stored without clamping; DrawStatus clamps only a local copy, so the
			// text can show a value outside StartPoint..EndPoint.
			set {m_currentPosition=value;RefreshDisplay();}
		}

		/*
		 * steps control forward only by step size value. 
		 * Calls  StatusBarProgressPanel_Paint to draw the control
		 * */
		public void Step()
		{
			// Advances only while below EndPoint, so the last step can pass it: position 99 with
			// step size 5 becomes 104, and the fill is still drawn as full.
			if (m_currentPosition < m_endPoint) m_currentPosition+=m_stepSize;
			RefreshDisplay();
		}

		/*
		 * resets the control position to the start point
		 * */
		public void Reset()
		{m_currentPosition=m_startPoint;}


		private void DrawBorder(Graphics g)
		{
			if (m_ShowBorder)
			{
				// The inner rectangle starts one pixel in and is one pixel wider and taller, so
				// its right and bottom edges lie two pixels beyond the outer ones.
				Rectangle rectOutSide= new Rectangle(0,0,this.Width-4, this.Height-4);
				Rectangle rectInSide= new Rectangle(1,1,this.Width-3, this.Height-3);

				g.DrawRectangle(m_penBorderOutSide,rectOutSide);
				if(BorderSize>1)
				{
					g.DrawRectangle(m_penBorderInSide,rectInSide);
				}
			}
		}


		/// <summary>
		/// Paints with the Graphics supplied by the Paint event.
		/// </summary>
		private void StatusBarProgressPanel_Paint(object sender, PaintEventArgs e)
		{
			RefreshDisplay(e.Graphics);
		}

		/// <summary>
		/// Draws at once onto a Graphics from CreateGraphics and disposes it; Invalidate and
		/// Refresh then force a normal paint, which runs RefreshDisplay(Graphics) again through the
		/// Paint handler.
		/// </summary>
		public void RefreshDisplay() 
		{
			if (this!= null)
			{
				Graphics g = this.CreateGraphics();
			
				//This re-paints the control now, not waiting for Windows
				RefreshDisplay(g);
				g.Dispose();

				this.Invalidate();
				this.Refresh();
			}
		}

		/// <summary>
		/// The order matters: DrawStatus paints the capsule background first, the text goes over
		/// it, and the border is drawn last. Of the rectangle built here, DrawStatus discards it in
		/// favour of StatusRect, and DrawText uses only its Top and Right.
		/// </summary>
		private void RefreshDisplay(Graphics g)
		{
			//Rectangle of the entire control
			Rectangle r = new Rectangle(m_BorderSize, m_BorderSize, this.Width-m_BorderSize, this.Height-m_BorderSize);

			DrawStatus(r, g);
			DrawText(r, g);
			DrawBorder(g);
		}

		/*
		 * Draws the capsule display 
		 * */
		private void DrawStatus(Rectangle bounds, Graphics g)
		{
			// The layout always comes from StatusRect; r keeps the full capsule for the black
			// outline after bounds is shrunk to the filled part.
			bounds=StatusRect(g);
			Rectangle r = bounds;
			//This is the drawing area offset away from the edges
			//Measuring sizes
			float fVal=(float) m_currentPosition;

			// Clamping only the local copy means an out-of-range position draws as an empty or
			// full bar.
			if (fVal < m_startPoint) fVal= (float)m_startPoint;
			else if (fVal> m_endPoint) fVal=(float)m_endPoint;
			
			float percent= GetPercent(fVal);
			// The colour is chosen from the unclamped position, not from fVal.
			Brush brushStatus= GetStatusBrush();

			//Draw BackGround
			g.FillRectangle(m_statusBackground,bounds);


			//Draw depending on position
			switch (AnimationStyle)
			{
				case StyleBottomToTop:
				{
					//Meters with Capsule Ends Back to Front
					//Find Offset
					int offset=(int)(percent * bounds.Height); 
					offset=bounds.Height-offset;
					//Create Rectangle
					bounds=new Rectangle(bounds.Left, bounds.Top + offset,  bounds.Width, bounds.Height-offset);
				}
					break;
				case StyleLeftToRight:
				case StyleLeftToRightVertText:
				{
					//Meters with Capsule Ends
					bounds.Width=(int)(percent * bounds.Width);
				}
					break;
				default:
				{
					// Unknown styles show a hatch pattern over the whole capsule instead of a
					// level.
					brushStatus=new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross,System.Drawing.Color.Black,System.Drawing.Color.WhiteSmoke);
				}
					break;
			}

			//Fill shape
			g.FillRectangle(brushStatus, bounds);
			// Only the hatch brush is created per paint; the stored status brushes are reused by
			// later paints, so they are not disposed.
			if (brushStatus is System.Drawing.Drawing2D.HatchBrush) brushStatus.Dispose();

			//Outline in black border thick
			using (Pen p = new Pen(Color.Black, 2)) g.DrawRectangle(p, r);

			// Images and marker lines come after the outline so they sit on top of the fill.
			DrawBitmaps(g);
			DrawMarkers(g);

		}

		/// <summary>
		/// The capsule is sized from the measured EndPoint text, so a longer end value widens the
		/// vertical capsule, and a larger font makes the horizontal one taller.
		/// </summary>
		private Rectangle StatusRect(Graphics g)
		{
			//===============Draw Value Count==============================
			SizeF stEndPoint= g.MeasureString(m_endPoint.ToString(),m_textFont);

			Rectangle capsule= new Rectangle(m_BorderSize,m_BorderSize,this.Width, this.Height); 

			//depending on animation type the dimenstions are slightly different
			switch (AnimationStyle)
			{ 
				case StyleBottomToTop:
				{
					int titleHeight=0;
					if(ShowText)
					{
						// The title height is measured wrapped to the control width, plus 2
						// pixels; an empty title takes no space.
						titleHeight=(int)(g.MeasureString(Title,this.m_textFont,this.Width).Height+2);
						if(Title.Length==0) titleHeight =0;
					}
		
					// The vertical capsule is just wide enough for the EndPoint text plus 4 pixels
					// and fills the height left under the title after a border margin at top and
					// bottom and 2 more pixels.
					capsule=new Rectangle(capsule.Left,  capsule.Top +titleHeight, (int)stEndPoint.Width+4,this.Height-titleHeight-m_BorderSize*2-2);
				}
					break;
				case StyleLeftToRight: 
				{
					//Set capsule in thin center bottom
					capsule=new Rectangle(capsule.Left, capsule.Top+(int)stEndPoint.Height+4, capsule.Width-m_BorderSize*2, (int)stEndPoint.Height+2);

				}
					break;
				case StyleLeftToRightVertText: 
				{
					if(ShowText)
					{
						SizeF stTitle= g.MeasureString(Title,this.m_textFont);
						SizeF stStatus= g.MeasureString(CurrentPositionText,this.m_textFont);
						// The capsule sits between the title on the left and the value text on the
						// right: it starts 5 pixels after the title width and ends 5 pixels plus
						// the value width before the control's right edge.
						int left= capsule.Left+(int)stTitle.Width+5;
						capsule=new Rectangle(left, m_BorderSize, capsule.Width-left-5-(int)stStatus.Width, (int)stEndPoint.Height+4);
					}
					else
					{
						//Set capsule in thin center bottom
						capsule=new Rectangle(capsule.Left, capsule.Top+1, capsule.Width-m_BorderSize*2-2, (int)stEndPoint.Height+2);
					}
				}
					break;
			}

			return capsule;
		}

		/*
		 * Draws the text values, start/end points and Status Position
		 * Uses similar formulae to DrawStatus() above
		 * */
		public void DrawText(Rectangle bounds, Graphics g)
		{
			// Recomputes the same capsule as DrawStatus so the labels line up with the fill.
			Rectangle capsule= StatusRect(g);

			string strStartPoint= m_startPoint.ToString() ;
			string strEndPoint= m_endPoint.ToString() ;
			SizeF stEndPoint= g.MeasureString(strEndPoint,this.m_textFont);

			//Start Position
			Point ptStartPoint= new Point(capsule.Left, capsule.Top);

			//End Position
			Point ptEndPoint = new Point(capsule.Right - (int)stEndPoint.Width-2, capsule.Top);

			//Status Position
			Point ptCurrentPosition=new Point(capsule.Right/2, capsule.Bottom+2);

			//adjust the marker position to style
			switch(m_animationStyle)
			{
				case StyleBottomToTop: 
				{//vertical capsule
					// The vertical style puts the EndPoint label at the top and the StartPoint
					// label at the bottom inside the capsule, and the value text right of it at
					// half the capsule's bottom coordinate.
					ptEndPoint= new Point(capsule.Left+2, capsule.Top);
					ptStartPoint= new Point(capsule.Left+2, capsule.Bottom-(int)stEndPoint.Height);
					ptCurrentPosition.X=capsule.Right+2;
					ptCurrentPosition.Y=capsule.Bottom/2;
				}
					break;
				case StyleLeftToRight:
				{//horizontal capsule
					ptEndPoint= new Point(capsule.Right-(int)stEndPoint.Width-2, capsule.Top);
					ptStartPoint= new Point(capsule.Left+2, capsule.Top);
				}
					break;
				case StyleLeftToRightVertText:
				{//horizontal status bar with vertical text 
					ptCurrentPosition.X=capsule.Right+2;
					// Centres the value text vertically on the capsule and aligns the start label
					// with it, while the end label stays at the capsule top.
					ptCurrentPosition.Y = capsule.Top +(int)(capsule.Height/2 - stEndPoint.Height /2);
					ptStartPoint.Y= ptCurrentPosition.Y;
					ptEndPoint.Y = ptEndPoint.Y ;
				}
					break;
			}
			
			if (ShowText)
			{
				g.DrawString(strStartPoint, m_textFont,m_textBrush, (float)ptStartPoint.X, (float)ptStartPoint.Y );
				g.DrawString(strEndPoint, m_textFont,m_textBrush,(float)ptEndPoint.X, (float)ptEndPoint.Y);

				// The title box is two text lines tall at the border offset, so a long title wraps
				// inside it.
				Rectangle rText = new Rectangle(m_BorderSize,m_BorderSize,this.Width-m_BorderSize, (int)stEndPoint.Height*2);
				g.DrawString(Title, m_textFont,m_textBrush,rText);
			}

			string displayText="";
			Brush displayBrush=m_textBrush;
			Font displayFont=m_textFont;
			// When help text is set and the position is exactly 0 (not StartPoint), the help text
			// replaces the value, in bold italic dark red, placed just right of the start label.
			if (HelpText.Length>0 && StatusPosition==0)
			{
				displayText=HelpText;
				ptCurrentPosition.X=ptStartPoint.X+4;
				ptCurrentPosition.Y=bounds.Top/2+2;
				displayBrush=new SolidBrush(System.Drawing.Color.DarkRed);
				displayFont=new Font(m_textFont.Name, m_textFont.Size, FontStyle.Bold | FontStyle.Italic);
			}
			else
			{
				// Without the updating image, the value text moves to a point derived from the
				// rectangle passed in, not from the style's position.
				if (m_bmpUpdating==null)
				{
					ptCurrentPosition.X=bounds.Right/2;
					ptCurrentPosition.Y=bounds.Top/2+2;
				}
				displayText = CurrentPositionText;
			}

			// Laying the text out in a box the width of the control and the height of the capsule
			// makes it wrap instead of running on one line.
			g.DrawString(displayText, displayFont, displayBrush,new RectangleF(ptCurrentPosition.X, ptCurrentPosition.Y, this.Width, capsule.Height));
			// The brush and font are disposed only when the help-text branch created them; the
			// default ones belong to the control.
			if (displayBrush != m_textBrush) { displayBrush.Dispose(); displayFont.Dispose(); }
		}

		public void DrawBitmaps(Graphics g)
		{
			Rectangle capsule= StatusRect(g);
			//Work out Image dimentions
			if (!m_DisplayImages) return ;
			int imageHeight= capsule.Height;
			// The image is a square whose side is the capsule's smaller dimension.
			int imageWidth =capsule.Width;
			if(imageWidth>imageHeight) imageWidth=imageHeight;
			else imageHeight=imageWidth;

			Rectangle rImage=new Rectangle(0,0,20,20);
			
			if (AnimationStyle==StyleBottomToTop)
			{
				// Vertical style places the image at the capsule's left edge, starting at half its
				// bottom coordinate; other styles place it at half the right coordinate on the
				// capsule top.
				rImage= new Rectangle(capsule.Left,capsule.Bottom/2, imageWidth,imageHeight);
			}
			else
			{
				rImage= new Rectangle(capsule.Right/2,capsule.Top, imageWidth,imageHeight);
			}

			Bitmap bitmap=null;
			// Updating takes precedence; when neither condition holds, no image is drawn.
			if (Updating)
			{
				bitmap = m_bmpUpdating;
			}
			else if (m_currentPosition==m_startPoint)
			{
				bitmap = m_bmpNoStatus;
			}
		
			if (bitmap!=null)
			{
				//Scale to size inside Capsule
				g.DrawImage(bitmap, rImage.Left, rImage.Top,rImage.Width,rImage.Height);
			}
		}

		public void DrawMarkers(Graphics g)
		{
			if (!ShowMarkers) return ;
			Rectangle capsule= StatusRect(g);

			// Both lines are drawn once either threshold lies above StartPoint.
			if(Bad>StartPoint || Good >StartPoint)
			{
				Point pt1=new Point(0,0);
				Point pt2=new Point(0,0);
				Point pt3=new Point(0,0);
				Point pt4=new Point(0,0);
				switch (AnimationStyle)
				{
					case StyleBottomToTop:
					{
						//Find Bad 
						int t= (int)(GetPercent(Bad) *capsule.Height);
						int BadHeight=capsule.Top + (capsule.Height - t );

						//Find Good
						t= (int)(GetPercent(Good) *capsule.Height);
						int GoodHeight=capsule.Top + (capsule.Height - t);

						pt1=new Point(capsule.Left,GoodHeight);
						pt2=new Point(capsule.Right,GoodHeight);
						pt3=new Point(capsule.Left,BadHeight);
						pt4=new Point(capsule.Right,BadHeight);
					}
						break;
					case StyleLeftToRight:
					case StyleLeftToRightVertText:
					{
						//Find Bad 
						int t= (int)(GetPercent(Bad) *capsule.Width);
						int BadHeight=capsule.Left + t  ;

						//Find good
						t= (int)(GetPercent(Good) *capsule.Width);
						int GoodHeight=capsule.Left + t  ;

						pt1=new Point(GoodHeight,capsule.Top);
						pt2=new Point(GoodHeight,capsule.Bottom);
						pt3=new Point(BadHeight,capsule.Top);
						pt4=new Point(BadHeight,capsule.Bottom);
					}
						break;
				}
				// For any other style the points stay at 0,0, so both lines have zero length.
				Pen p=new Pen(Color.Black);
				g.DrawLine(p,pt1.X, pt1.Y,pt2.X,pt2.Y);
				g.DrawLine(p,pt3.X, pt3.Y,pt4.X,pt4.Y);
				p.Dispose();
			}
		}

		/// <summary>
		/// Divides the value's offset from StartPoint by the range, so the result is a fraction
		/// of the range, e.g. 25 over 0..100 gives 0.25.
		/// </summary>
		private float GetPercent(float val)
		{
			//For a gauge to be drawn currentPos has to be bigger than startPoint
			//Find good Offset
			float percent= ((float)val -m_startPoint)/(((float)m_endPoint) -m_startPoint);
			// A val outside the range gives a result below 0 or above 1; DrawStatus clamps before
			// calling, while DrawMarkers passes the thresholds as they are.
			return percent;
		}

		/// <summary>
		/// With markers hidden, the bar keeps the excellent colour at every position; otherwise
		/// thresholds are checked from the top down.
		/// </summary>
		private Brush GetStatusBrush()
		{
			//If you are not displaying good and bad markers then set brush to the first
			if (!ShowMarkers) return m_brushExcellent;

			if (IsExcellent()) return m_brushExcellent;
			if (IsGood()) return m_brushGood;
			return m_brushBad;
		}


		/// <summary>
		/// Example with Good 25 and Bad 20: 30 is excellent, 22 is good and 15 is bad; if Bad is
		/// set above Good, IsGood never holds.
		/// </summary>
		public bool IsExcellent()
		{
			return (m_currentPosition>=Good)?true:false;
		}

		public bool IsGood()
		{
			if (m_currentPosition >= Bad && m_currentPosition < Good) return true;

			return false;
		}

		public bool IsBad()
		{
			return (m_currentPosition< Bad)?true:false;
		}

		//Event Bindings
		private void StatusControl_Resize(object sender, System.EventArgs e)
		{RefreshDisplay();}

		/// <summary>
		/// Moving the control also repaints it immediately.
		/// </summary>
		private void StatusControl_LocationChanged(object sender, System.EventArgs e)
		{RefreshDisplay();}

        /// <summary>
        /// DrawBitmaps skips an image that comes back null.
        /// </summary>
        private System.Drawing.Bitmap GetImage(string id)
        {
            return Valmebex.Utilities.ResourceManagerEx.GetImage(id);
        
        }

		private void StatusControl_MouseDown(object sender, MouseEventArgs e)
		{
			// Raised on a press of any mouse button, not on release.
			if (ClickEx!= null) ClickEx(this);
		}
	}
}
