using System;
using System.Drawing;
using System.Threading;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using System.IO;
using System.Reflection;
using System.Data;
using System.Text;
using Valmebex.GDI;

///////////////////////////////////////////////////////////////////////////////
namespace Valmebex.Utilities
{
	/// <summary>
	/// Yellow pop-up tip that shows a message near the mouse cursor and hides itself after the
	/// timer interval. Setting Text shows it in yellow; setting Alert shows it in red.
	/// </summary>
	public class MessageTip : System.Windows.Forms.Control
	{
		private System.Windows.Forms.TextBox m_Text=new System.Windows.Forms.TextBox();
		private System.Windows.Forms.Timer m_Timer=new System.Windows.Forms.Timer();

		public MessageTip()
		{
			base.Text="";
			this.Size=new Size(300, 80);
			this.Visible=false;

			m_Text.Visible=true;
			this.BackColor=Color.LightYellow;
			m_Text.BackColor=this.BackColor;
			m_Text.BorderStyle=System.Windows.Forms.BorderStyle.None;
			m_Text.Multiline=true;
			m_Text.ReadOnly=true;
			m_Text.TextAlign=HorizontalAlignment.Center;
			this.Controls.Add(m_Text);
			this.Resize+=new System.EventHandler(MessageTip_Resize);

			// The tip hides itself 10000 ms (ten seconds) after each Show. Show stops the timer
			// and starts it again, so each new message restarts the full interval.
			m_Timer.Interval=10000;
			m_Timer.Tick+=new System.EventHandler(m_Timer_Tick);

			// Called once by hand because Resize does not fire for the size set above. This places
			// the inner text box at 2,2 with a size of 296 by 76.
			MessageTip_Resize(null, null);
		}

		/// ///////////////////////////////////////////////////////////////////////

		protected override void OnPaint(PaintEventArgs e)
		{
			Draw(e.Graphics);
		}

		void Draw(Graphics g)
		{
			g.FillRectangle(new SolidBrush(Color.LightYellow),this.ClientRectangle);
			g.DrawRectangle(new Pen(Color.Black),0,0,this.Width-1,this.Height-1);
		}

		/// ///////////////////////////////////////////////////////////////////////

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				// An empty string does nothing, so it neither clears the shown text nor hides the
				// tip. base.Text is never assigned here, so the getter always returns "".
				if (value.Length > 0)
				{
					// Measures with a 200 pixel wrap width. The tip is then sized to the measured
					// text plus 20 pixels of width and 5 of height, so a 180 by 30 block gives a
					// 200 by 35 tip.
					SizeF size=CreateGraphics().MeasureString(value,this.Font,200);
					m_Text.Text=value;
					int w=(int)size.Width+20;
					int h=(int)size.Height+5;
					this.Width=w;
					this.Height=h;
					Show(Color.LightYellow);
				}
			}
		}
		/// ///////////////////////////////////////////////////////////////////////

		public string Alert
		{
			set
			{
				// Unlike Text, this does not resize the tip, so a long alert is cut off at the
				// current size.
				m_Text.Text=value;
				Show(Color.IndianRed);
			}
		}

		void Show(Color bkColor)
		{
			this.BackColor=bkColor;
			m_Text.BackColor=bkColor;
			m_Timer.Stop();

			if (this.Parent!=null)
			{
				// Moves the tip to the cursor, measured relative to the parent. If the result
				// falls left of, above, or beyond the parent's right or bottom edge, the tip goes
				// to 5,5 instead.
				int x=Cursor.Position.X-Parent.Location.X;
				int y=Cursor.Position.Y-Parent.Location.Y;
				this.Location=Parent.PointToClient(new Point(x,y));
				if ((Location.X<0)||(Location.Y<0)
					||(Location.X>Parent.Right)||(Location.Y>Parent.Bottom))
				{
					Location=new Point(5,5);
				}
			}
			else
			{
				Location=new Point(5,5);
			}

			Visible=true;
			BringToFront();
			m_Timer.Start();
			this.Invalidate();
			this.Refresh();
		}

		void MessageTip_Resize(object sender, System.EventArgs e)
		{
			m_Text.Location=new Point(2,2);
			m_Text.Size=new Size(this.Width-4, this.Height-4);
		}

		/// <summary>
		/// Stops the timer once the tip is hidden, so the tick does not run again until the next
		/// Show.
		/// </summary>
		void m_Timer_Tick(object sender, System.EventArgs e)
		{
			if (Visible)
			{
				Visible=false;
				m_Timer.Stop();
			}
		}
	}
	/// <summary>
	/// a delegate to process a file in a recursive search
	/// </summary>
	public delegate FileInfo RecurseFileHandler(FileInfo objFileInfo, object objData);

	/// <summary>
	/// Dialog that starts a worker thread when it loads. Its bar range, value and texts can be set
	/// from the owner.
	/// </summary>
	public class Progress : System.Windows.Forms.Form
	{
		private System.Threading.Thread mainThread;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.ProgressBar progressbar;
		private DalleRex.CommonLib.DalleRexHeader pwhHeader;
		private DalleRex.CommonLib.DalleRexHeader pwhFooter;

		#region [ Properties ]

		/// <summary>
		/// Gets or sets the text associated with the header on the <see cref="Progress"/> dialog box.
		/// Used now under the grounds of generic notification and not used within the progress loop and potentially updatable values.
		/// </summary>
		public string HeaderText
		{
			get{ return this.pwhHeader.LabelText; }
			set{ this.pwhHeader.LabelText = "  " + value; }
		}

		/// <summary>
		/// Gets or sets the text associated with the footer on the <see cref="Progress"/> dialog box.
		/// Used now under the grounds of generic notification and not used within the progress loop and potentially updatable values.
		/// </summary>
		public string FooterText
		{
			get{ return this.pwhFooter.LabelText; }
			set{ this.pwhFooter.LabelText = value; }
		}

		/// <summary>
		/// Gets or sets the lower bound of the range this progress bar is working with.
		/// </summary>
		public int Min
		{
			get{ return this.progressbar.Minimum; }
			set{ this.progressbar.Minimum = value; }
		}

		/// <summary>
		/// Gets or sets the upper bound of the range this progress bar is working with.
		/// </summary>
		public int Max
		{
			get{ return this.progressbar.Maximum; }
			set{ this.progressbar.Maximum = value; }
		}

		/// <summary>
		/// Gets or sets the current position within the range of the progress bar.
		/// </summary>
		public int Value
		{
			get{ return this.progressbar.Value; }
			set{ this.progressbar.Value = value; }
		}

		/// <summary>
		/// Gets or sets the progress is indeterminate.
		/// </summary>
		public bool IsIndeterminate
		{
			get{ return this.progressbar.Style == ProgressBarStyle.Marquee; }
			// Turning the marquee off restores the style the bar had when it was built, not
			// Continuous.
			set{ this.progressbar.Style = value ?
					 ProgressBarStyle.Marquee : this.originalStyle; }
		}

		#endregion[ Properties ]


		#region [ Construction and Destruction ]

		/// <summary>
		/// Initializes an instance of the <see cref="Progress"/> dialog box class.
		/// </summary>
		/// <param name="thread">An instance of <see cref="System.Threading.Thread"/> for an associated long operation process.</param>
		public Progress (Thread thread):this(thread, null)
		{
		}

		private object mainValues = null;
		private ProgressBarStyle originalStyle = ProgressBarStyle.Continuous;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Initializes an instance of the <see cref="Progress"/> dialog box class.
		/// </summary>
		/// <param name="thread">An instance of <see cref="System.Threading.Thread"/> for an associated long operation process.</param>
		/// <param name="values">Instances of object used within the thread procedure for its long operation process.</param>
		public Progress (Thread thread, object values)
		{
			this.mainValues = values;
			this.mainThread = thread;
			this.InitializeComponent();
			// Stays Cancel unless other code sets it, so closing the dialog any other way reports
			// Cancel.
			this.DialogResult = DialogResult.Cancel;
			// Saved after InitializeComponent so that the style loaded from the resources is what
			// IsIndeterminate returns to.
			this.originalStyle = this.progressbar.Style;
		}

		private void Progress_Load (object sender, EventArgs e)
		{
			// Runs on every Load event. A thread can be started only once, so showing the same
			// dialog a second time would fail here. With non-null values, the thread must have
			// been built with a parameterized start.
			if (this.mainValues == null)
				this.mainThread.Start();
			else
				this.mainThread.Start(this.mainValues);
		}

		#endregion[ Construction and Destruction ]


		#region[ Windows Form Generated Codes ]

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(typeof(Progress));
			this.pwhHeader = new DalleRex.CommonLib.DalleRexHeader();
			this.progressbar = new System.Windows.Forms.ProgressBar();
			this.pwhFooter = new DalleRex.CommonLib.DalleRexHeader();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pwhHeader
			// 
			resources.ApplyResources(this.pwhHeader, "pwhHeader");
			this.pwhHeader.LabelText = "";
			this.pwhHeader.Name = "pwhHeader";
			this.pwhHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// progressbar
			// 
			resources.ApplyResources(this.progressbar, "progressbar");
			this.progressbar.Name = "progressbar";
			// 
			// pwhFooter
			// 
			resources.ApplyResources(this.pwhFooter, "pwhFooter");
			this.pwhFooter.LabelText = "";
			this.pwhFooter.Name = "pwhFooter";
			this.pwhFooter.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(30)), ((System.Byte)(114)), ((System.Byte)(178)));
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// Progress
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.progressbar);
			this.Controls.Add(this.pwhHeader);
			this.Controls.Add(this.pwhFooter);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Progress";
			this.Load += new System.EventHandler(this.Progress_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
		#endregion[ Windows Form Generated Codes ]
	}

	/// <summary>
	///  progress bar for file operations.
	/// </summary>
	public class ProgressForm : System.Windows.Forms.Form
	{
		public delegate void Cancel();

		private Label m_lblFileName;
		private ProgressBar m_objProgressBar;
		private Label m_lblSubTitle;
		private AnimationCtrl m_animation;
		private Button m_btnCancel;
		TableLayoutPanel tableLayoutPanel1;
		FlowLayoutPanel flowLayoutPanel1;
		private ProcessType m_enProcessType = ProcessType.Checking; //default to initial setting

		/// <summary>
		/// Starts at 1. It is the position passed to NoOfItems, and UpdateNameOfFile counts it
		/// up by one for each file.
		/// </summary>
		private int m_intNoOfItems = 1;
		private AnimationCtrl.AnimationStyle m_AVIStyle = AnimationCtrl.AnimationStyle.CopyFile;

		//used to stop the closing event from being cancelled when we
		//decide that we actually want the window to close
		private bool m_blnAllowClose = false; // default to not allowed to close

		private const int LABEL_GAP = 2;
		private const string FILE_COPY_AVI = "filecopy.avi";

		public event Cancel evtCancel;
		#region [ Properties ]

		/// <summary>
		/// gets/sets allow close
		/// </summary>
		public bool AllowClose
		{
			get { return m_blnAllowClose; }
			set { m_blnAllowClose = value; }
		}

		/// <summary>
		/// gets/ sets max items
		/// </summary>
		public int ProgressBarMaximum
		{
			get { return m_objProgressBar.Maximum; }
			set { m_objProgressBar.Maximum = value; }
		}

		/// <summary>
		/// sets max items
		/// </summary>
		public int MaxItems
		{
			set { m_objProgressBar.Maximum = value; }
		}

		/// <summary>
		/// gets/ sets no of items (updates progress bar)
		/// </summary>
		public int NoOfItems
		{
			get { return m_intNoOfItems; }
			set
			{
				//do not continue progress bar if exceed maximum
				if (value >= m_objProgressBar.Maximum) return;

				m_intNoOfItems = value;
				m_objProgressBar.Value = m_intNoOfItems;
				m_objProgressBar.Invalidate();
				// Sleeps the calling thread for 10 ms on every accepted update.
				Thread.Sleep(10);
			}
		}

		public int Value
		{
			get { return this.NoOfItems; }
			set { this.NoOfItems = value; }
		}
		/// <summary>
		/// gets/sets avi style
		/// </summary>
		public AnimationCtrl.AnimationStyle AnimationStyle
		{
			get { return m_AVIStyle; }
			set { m_AVIStyle = value; }
		}

		/// <summary>
		/// gets/sets the title
		/// </summary>
		public string Title
		{
			get { return this.Text; }
			set { if (value != null) this.Text = value; }
		}

		/// <summary>
		/// gets/sets the Sub Title
		/// </summary>
		public bool SubTitleOnOff
		{
			get { return m_lblSubTitle.Visible; }
			set { m_lblSubTitle.Visible = value; }
		}

		/// <summary>
		/// gets/sets the message/filename
		/// </summary>
		public string Message
		{
			set
			{
				UpdateNameOfFile(value, false);
			}
		}

		delegate void IncrementDelegate(string msg);

		/// <summary>
		/// threadsafe updates the progress form
		/// </summary>
		/// <param name="msg"></param>
		public void Increment(string msg)
		{
			if (this.InvokeRequired)
			{
				// Queues the update on the UI thread without waiting, so updates from a worker
				// arrive later and in order.
				BeginInvoke(new IncrementDelegate(this.Increment), new object[] { msg });
			}
			else
			{   //Update the UI
				this.Message = msg;
				this.Increment();
			}
		}

		/// <summary>
		/// updates the progress form
		/// </summary>
		public void Increment()
		{
			// ProgressBar.Increment clamps Value at Maximum, so the check below it can never be
			// true.
			m_objProgressBar.Increment(1);
			//if we have exceeded the Maximum
			//close the window
			if (m_objProgressBar.Value > m_objProgressBar.Maximum)
				CloseEx();
		}

		/// <summary>
		/// allow cancel
		/// </summary>
		public bool AllowCancel
		{
			get { return m_btnCancel.Visible; }
			set { m_btnCancel.Visible = value; }
		}
		#endregion

		private System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("DalleRex.CommonLib.Language", System.Reflection.Assembly.GetExecutingAssembly());

		#region Constructors
		//defaults
		public ProgressForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// constructs the progress form
		/// </summary>
		/// <param name="a_intNoOfItems">max items</param>
		public ProgressForm(int a_intNoOfItems)
		{
			InitializeComponent();
			//set number of items
			m_objProgressBar.Maximum = a_intNoOfItems;
		}
		#endregion

		/// <summary>
		/// clean up resources being used
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Code generated by Designer
		/// <summary>
		/// loads UI from resource file
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
			this.m_lblSubTitle = new System.Windows.Forms.Label();
			this.m_lblFileName = new System.Windows.Forms.Label();
			this.m_objProgressBar = new System.Windows.Forms.ProgressBar();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_animation = new Valmebex.Utilities.AnimationCtrl();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_lblSubTitle
			// 
			resources.ApplyResources(this.m_lblSubTitle, "m_lblSubTitle");
			this.m_lblSubTitle.BackColor = System.Drawing.SystemColors.Control;
			this.m_lblSubTitle.Name = "m_lblSubTitle";
			// 
			// m_lblFileName
			// 
			resources.ApplyResources(this.m_lblFileName, "m_lblFileName");
			this.m_lblFileName.BackColor = System.Drawing.SystemColors.Control;
			this.m_lblFileName.Name = "m_lblFileName";
			// 
			// m_objProgressBar
			// 
			resources.ApplyResources(this.m_objProgressBar, "m_objProgressBar");
			this.m_objProgressBar.Name = "m_objProgressBar";
			// 
			// m_btnCancel
			// 
			resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Click += new System.EventHandler(this.m_btnCancel_Click);
			// 
			// m_animation
			// 
			this.m_animation.AVIAnimationStyle = Valmebex.Utilities.AnimationCtrl.AnimationStyle.ExternalFile;
			resources.ApplyResources(this.m_animation, "m_animation");
			this.m_animation.FileName = "";
			this.m_animation.Name = "m_animation";
			this.m_animation.TabStop = false;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.m_btnCancel, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.m_objProgressBar, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.m_lblSubTitle);
			this.flowLayoutPanel1.Controls.Add(this.m_lblFileName);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// ProgressForm
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.flowLayoutPanel1);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.m_animation);
			this.DoubleBuffered = true;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Load += new System.EventHandler(this.ProgressForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ProgressForm_Closing);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void ProgressForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Closing is refused unless AllowClose was set, and the flag goes back to false once
			// it has been used. Save runs on every close attempt, including refused ones.
			if (m_blnAllowClose)
			{
				//allow close
				e.Cancel = false;
				//reset for next uses
				m_blnAllowClose = false;
			}
			else
				//do not allow the window to close
				e.Cancel = true;

			Save();
		}
		#endregion

		/// <summary>
		/// changes the look of the progress bar
		/// for when no of items is zero
		/// </summary>
		public void ShowMarquee()
		{
			m_objProgressBar.Style = ProgressBarStyle.Marquee;
		}

		public void HideAnimation()
		{
			m_animation.Visible = false;
		}

		/// <summary>
		/// updates the process description
		/// </summary>
		/// <param name="a_enProcessType">process type</param>
		/// <param name="a_blnLabelVisible">show file name?</param>
		public void UpdateProcessType(ProcessType a_enProcessType, bool a_blnLabelVisible)
		{
			// Does nothing while the subtitle is hidden, so the process type is not recorded
			// either.
			if (!m_lblSubTitle.Visible) return;

			m_enProcessType = a_enProcessType;
			switch (m_enProcessType)
			{
				case ProcessType.Checking:
					SetTextAndLength(resourceManager.GetString("srChecking"), a_blnLabelVisible);
					break;
				case ProcessType.ClearUp:
					SetTextAndLength(resourceManager.GetString("srClearUp"), a_blnLabelVisible);
					break;
				case ProcessType.BackUp:
					SetTextAndLength(resourceManager.GetString("srBackUp"), a_blnLabelVisible);
					break;
				case ProcessType.CreateRestore:
					SetTextAndLength(resourceManager.GetString("srCreateRestore"), a_blnLabelVisible);
					break;
				case ProcessType.Delete:
					SetTextAndLength(resourceManager.GetString("srDelete"), a_blnLabelVisible);
					break;
			}
		}

		public void UpdateNameOfFile(string a_strFileName)
		{
			this.UpdateNameOfFile(a_strFileName, true);
		}
		/// <summary>
		/// updates the file name
		/// </summary>
		/// <param name="a_strFileName">filename</param>
		public void UpdateNameOfFile(string a_strFileName, bool increment)
		{
			// This condition holds for every process type, because no value equals both, so the
			// file name is always shown.
			if (m_enProcessType != ProcessType.ClearUp || m_enProcessType != ProcessType.Checking)
				m_lblFileName.Text = a_strFileName;
			// Adds one step to the bar and then increases the count.
			if (increment) { m_objProgressBar.Increment(1); m_intNoOfItems++; }
		}

		/// <summary>
		/// updates the sub title
		/// </summary>
		/// <param name="a_strText">text</param>
		/// <param name="a_blnLabelVisible">show file name?</param>
		public void SetTextAndLength(string a_strText, bool a_blnLabelVisible)
		{
			m_lblSubTitle.Text = a_strText;
			m_lblFileName.Visible = a_blnLabelVisible;
		}

		/// <summary>
		/// saves settings
		/// </summary>
		private void Save()
		{
			// Stores the window position under ProgressDialog, X and Y. Load reads it back on the
			// next show.
			ConfigFile objConfigFile = new ConfigFile();
			objConfigFile.SetInteger("ProgressDialog", "X", this.Location.X);
			objConfigFile.SetInteger("ProgressDialog", "Y", this.Location.Y);
		}

		private void ProgressForm_Load(object sender, System.EventArgs e)
		{
			ConfigFile objConfigFile = new ConfigFile();
			Point point = new Point(-1, -1);
			point.X = objConfigFile.GetInteger("ProgressDialog", "X", -1);
			// -1 for X means no saved position, so the form keeps its default location.
			if (point.X != -1)
			{
				point.Y = objConfigFile.GetInteger("ProgressDialog", "Y", -1);
				this.Location = point;
			}

			//update avi style
			m_animation.AVIAnimationStyle = m_AVIStyle;
			m_lblFileName.Text = "";
			//start the animation
			m_animation.Play();
		}

		private void m_btnCancel_Click(object sender, System.EventArgs e)
		{
			//fire cancel event
			if (evtCancel != null)
				evtCancel();

			// Posted rather than called directly, so the close runs after the click handler
			// returns.
			BeginInvoke(new CloseExDelegate(CloseEx), new object[] { });
		}

		delegate void CloseExDelegate();

		/// <summary>
		/// threadsafe close, need to chaneg allowclose before calling close
		/// if not it will cancel
		/// </summary>
		public void CloseEx()
		{
			// Invoke blocks the worker until the form has processed the close.
			if (this.InvokeRequired)
			{
				Invoke(new CloseExDelegate(CloseEx), new object[] { });
			}
			else
			{
				// Must be set before Close, or ProgressForm_Closing cancels the close.
				AllowClose = true;
				Close();
			}
		}

		public void ShowDialogEx(Form parent)
		{
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			// Shows the form modeless with m_Parent, which is always null at this point. The
			// parent argument is not used.
			Show(m_Parent);			
			m_Parent = null;
		}

		Form m_Parent = null;
		private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Runs after ProgressForm_Closing. When that handler let the close go ahead, nothing
			// more is done. When closing is not allowed, the cancel event fires instead.
			if (!e.Cancel)
			{
				return;
			}
			else if (evtCancel != null)
				evtCancel();
		}
	}

	public class ReflectionUtilities
	{
		/// <summary>
		/// Compares full type names without regard to case. This is the filter for FindInterfaces.
		/// </summary>
		private static bool FilterEquality(Type typObject, object objCriteria)
		{
			return typObject.ToString().ToUpper() == objCriteria.ToString().ToUpper();
		}

		public static bool DoesObjectSupportInterface(object objObject, string strInterface)
		{
			return DoesTypeSupportInterface(objObject.GetType(), strInterface);
		}

		public static bool DoesTypeSupportInterface(Type objType, Type typInterface)
		{
			string strInterface = typInterface.ToString();
			return DoesTypeSupportInterface(objType, strInterface);
		}

		public static bool DoesTypeSupportInterface(Type objType, string strInterface)
		{
			bool blnSupported = false;
			if (objType != null)
			{
				// The name must match the interface's full name, namespace included. A null type
				// gives false.
				Type[] arrInterfaces = objType.FindInterfaces(new TypeFilter(FilterEquality), strInterface);
				blnSupported = arrInterfaces.Length != 0;
			}
			return blnSupported;
		}
	}

	public class ResourceManagerEx : System.Resources.ResourceManager
	{
		public ResourceManagerEx(Type resourceSource) : base(resourceSource)
		{
		}

		/// <summary>
		/// GetCallingAssembly here takes the assembly that called this constructor, so resources
		/// are looked up in the caller's assembly.
		/// </summary>
		public ResourceManagerEx(string baseName) : base(baseName, Assembly.GetCallingAssembly())
		{
		}

		public ResourceManagerEx(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		public override string GetString(string name, System.Globalization.CultureInfo culture)
		{
			string strValue;
			try
			{
				// Text stored in the resources as escape sequences is turned into real control
				// characters. Any failure, including a missing key, gives "".
				strValue = StringUtilities.ConvertLiteralToRegular(base.GetString(name, culture));
			}
			catch
			{
				strValue = "";
			}
			return strValue;
		}

		public static Bitmap GetImage(string id)
		{
			// Must be read here, in the public overload, so that the caller's assembly is searched
			// and not this library.
			Assembly objAssembly = Assembly.GetCallingAssembly();
			return GetImage(id, objAssembly, true);
		}

		public static Bitmap GetImage(string id, bool transparent)
		{
			Assembly objAssembly = Assembly.GetCallingAssembly();
			return GetImage(id, objAssembly, transparent);
		}

		public static Bitmap GetImage(string id, Assembly target, bool MakeTransparent)
		{
			foreach (string strResource in target.GetManifestResourceNames())
			{
				string strExtension = Path.GetExtension(strResource).ToLower();
				bool blnIsImage = strExtension == ".bmp" || strExtension == ".gif" || strExtension == ".jpg"
					|| strExtension == ".jpeg" || strExtension == ".png";
				if (blnIsImage || strExtension == ".ico")
				{
					// Removes every copy of the extension text, not just the last one. The loop
					// below then keeps the text from the last dot, including that dot.
					string strBaseName = strResource.Replace(strExtension, "");
					string strShortName = "";
					// The loop stops before index 0, so a name with no dot after its first
					// character gives "". An empty id still matches it.
					for (int i = strBaseName.Length - 1; i > 0; i--)
					{
						if (strBaseName[i] == '.')
						{
							strShortName = strBaseName.Substring(i);
							break;
						}
					}

					// Substring match, so "Open" also matches "OpenAll". The first resource in
					// manifest order wins.
					if (strShortName.IndexOf(id) != -1)
					{
						Bitmap objBitmap = (Bitmap)Image.FromStream(target.GetManifestResourceStream(strResource));
						if (strExtension != ".ico" && MakeTransparent)
						{
							// Uses the pixel at 1,1 as the transparent color, so the image must be
							// at least 2 by 2.
							Color objTransparent = objBitmap.GetPixel(1, 1);
							objBitmap.MakeTransparent(objTransparent);
						}
						return objBitmap;
					}
				}
			}
			return null;
		}

		public static Icon GetIcon(string id, Assembly target)
		{
			foreach (string strResource in target.GetManifestResourceNames())
			{
				string strExtension = Path.GetExtension(strResource).ToLower();
				// Matches the id anywhere in the full resource name, and returns the first match.
				// Returns null when there is none.
				if (strExtension == ".ico" && strResource.IndexOf(id) != -1)
				{
					return new Icon(target.GetManifestResourceStream(strResource));
				}
			}
			return null;
		}
	}

	public class Sort
	{
		public static void QuickSort(ArrayList alValues)
		{
			if (alValues.Count <= 0) return;

			// Only the first element is checked. A later element that is not IComparable becomes
			// null, and CompareTo then fails.
			if (!(alValues[0] is IComparable))
				throw new Exception("Cannot perform quick sort on elements unless they implement the IComparable interface");

			IComparable[] arValues = new IComparable[alValues.Count];
			for (int i = 0; i < alValues.Count; i++)
				arValues[i] = alValues[i] as IComparable;

			QuickSort(arValues, 0, arValues.Length - 1);

			// The sort works on a copy, and the list is refilled in sorted order.
			alValues.Clear();
			foreach (IComparable objValue in arValues)
				alValues.Add(objValue);
		}

		/// <summary>
		/// Recursion depth can reach n on already sorted input, because the pivot is always the
		/// first element.
		/// </summary>
		private static void QuickSort(IComparable[] arValues, int iLower, int iUpper)
		{
			if (iLower < iUpper)
			{
				int iPivot = Pivot(arValues, iLower, iUpper);
				QuickSort(arValues, iLower, iPivot - 1);
				QuickSort(arValues, iPivot + 1, iUpper);
			}
		}

		/// <summary>
		/// Partitions around the first element. Items less than or equal to it end up on the left,
		/// and the pivot is placed at its final index, which is returned.
		/// </summary>
		private static int Pivot(IComparable[] arValues, int iLower, int iUpper)
		{
			int iLeft = iLower + 1;
			object objPivot = arValues[iLower];
			int iRight = iUpper;

			while (iLeft <= iRight)
			{
				while (iLeft <= iRight && arValues[iLeft].CompareTo(objPivot) <= 0)
					iLeft++;
				while (iLeft <= iRight && arValues[iRight].CompareTo(objPivot) > 0)
					iRight--;
				if (iLeft < iRight)
				{
					Swap(arValues, iLeft, iRight);
					iLeft++;
					iRight--;
				}
			}

			// iRight now indexes the last item that is less than or equal to the pivot.
			Swap(arValues, iLower, iRight);
			return iRight;
		}

		private static void Swap(object[] arValues, int iLeft, int iRight)
		{
			object objTemp = arValues[iLeft];
			arValues[iLeft] = arValues[iRight];
			arValues[iRight] = objTemp;
		}
	}

	public class StringUtilities
	{
		private const string ILLEGAL_CHARACTERS = "\\/:*?\"<>|";

		public static string RemoveIllegalCharacterrs(string a_strValue)
		{
			string strResult = "";
			for (int i = 0; i < a_strValue.Length; i++)
			{
				// Removes only the listed characters. Control characters are kept.
				if (ILLEGAL_CHARACTERS.IndexOf(a_strValue[i]) == -1)
					strResult += a_strValue[i].ToString();
			}
			return strResult;
		}

		public static string Escape(string strValue)
		{
			string strResult = "";
			for (int i = 0; i < strValue.Length; i++)
			{
				// Control characters and illegal characters become % plus two hex digits, so ':'
				// becomes "%3A". A '%' itself is escaped the same way.
				if (strValue[i] >= ' ' && strValue[i] != '%' && ILLEGAL_CHARACTERS.IndexOf(strValue[i]) == -1)
					strResult += strValue[i].ToString();
				else
					strResult += string.Format("%{0:X2}", (int)strValue[i]);
			}
			return strResult;
		}

		public static string Unescape(string strValue)
		{
			string strResult = "";
			for (int i = 0; i < strValue.Length; i++)
			{
				// "%%" becomes '%'. Otherwise up to two following characters are read as hex, and
				// a trailing lone '%' is kept.
				if (strValue[i] == '%' && i < strValue.Length - 1)
				{
					if (strValue[i + 1] == '%')
					{
						//a doubled percent sign stands for itself
						strResult += strValue[i].ToString();
						i++;
					}
					else
					{
						i++;
						string strHex = strValue[i].ToString();
						if (i < strValue.Length - 1)
						{
							i++;
							strHex += strValue[i].ToString();
						}
						// Hex digits that are not valid throw a FormatException.
						strResult += Convert.ToChar(Convert.ToUInt32(strHex, 16)).ToString();
					}
				}
				else
					strResult += strValue[i].ToString();
			}
			return strResult;
		}

		public static string ConvertLiteralToRegular(string strValue)
		{
			// Applied in table order. The last entry replaces a backslash with itself, so a lone
			// backslash stays as it is.
			foreach (CharSub objSub in CharSubTable)
				strValue = strValue.Replace(objSub.Literal, objSub.Normal);
			return strValue;
		}

		private static CharSub[] CharSubTable = new CharSub[]
		{
			new CharSub("\\a", "\u0007"),
			new CharSub("\\n", "\n"),
			new CharSub("\\r", "\r"),
			new CharSub("\\t", "\t"),
			new CharSub("\\", "\\")
		};

		private class CharSub
		{
			public readonly string Literal = "";
			public readonly string Normal = "";

			public CharSub(string strLiteral, string strNormal)
			{
				Literal = strLiteral;
				Normal = strNormal;
			}
		}
	}

	public enum ProcessType
	{
		Checking = 0,
		BackUp = 1,
		Delete = 2,
		CreateRestore = 3,
		ClearUp = 4,
	}
}
