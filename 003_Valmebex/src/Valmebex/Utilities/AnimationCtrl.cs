/*
 * Hosts the Windows common animation control inside a WinForms user control. At run time it swaps
 * the window class to SysAnimate32 and drives it with ACM_OPEN, ACM_PLAY and ACM_STOP messages.
 * Setting FileName or AVIAnimationStyle stops and closes the current clip, then reopens from the
 * new source, and that open starts playback at once. Opening needs a native handle, so a source
 * set earlier is opened later from OnHandleCreated. Two flags track open and playing state and
 * gate Stop, Close and Play. In design mode the plain control with its group box is shown instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Valmebex.Win32;

namespace Valmebex.Utilities
{
	/// <summary>
	/// Description: This is a user control that handles animation controls (AVI). This implementation is committed using Win32
	/// API calls.
	/// </summary>
	public class AnimationCtrl : UserControl
	{

		#region Enumerations

		/// <summary>
		/// Nonzero members are passed to ACM_OPEN as resource identifiers, together with the loaded
		/// shell32 module; ExternalFile (0) means the FileName path is opened instead.
		/// </summary>
		public enum AnimationStyle : int
		{
			ExternalFile = 0,
			SearchFolder = 150,
			SearchFile = 151,
			SearchComputer = 152, 
			MoveFile = 160, 
			CopyFile = 161, 
			RecycleBin1 = 162, 
			RecycleBin2 = 163, 
			DeleteFile = 164, 
			CheckFiles = 165, 
			WebSearch = 166,
			Copy1 = 167, 
			Copy2 = 168, 
			DeleteFile2 = 169, 
			WebCopy = 170
		}

		#endregion Enumerations
		#region Declarations

		/// <summary>
		/// Set true only when ACM_PLAY returns nonzero, and cleared again by Stop.
		/// </summary>
		private bool m_isPlaying;
		/// <summary>
		/// Holds the result of the last ACM_OPEN; Close, Stop and Play do nothing while it is
		/// false.
		/// </summary>
		private bool m_isOpen;
		private string m_fileName;
		private AnimationCtrl.AnimationStyle m_aviAnimationStyle;
		/// <summary>
		/// Handle of shell32.dll loaded as a data file, or 0 until the first built-in style is
		/// opened; it is kept for the control's lifetime and freed in Dispose.
		/// </summary>
		private int m_hShellModule;

		private System.Windows.Forms.GroupBox groupBox1;

		#endregion Declarations
		#region Contructor

		public AnimationCtrl()
		{

			InitializeComponent();

			// With UserPaint off, painting is left to the native animation window rather than to
			// OnPaint.
			this.SetStyle( ControlStyles.Selectable, false );
			this.SetStyle( ControlStyles.UserPaint, false );
			this.SetStyle( ControlStyles.ResizeRedraw, true );
			this.SetStyle( ControlStyles.SupportsTransparentBackColor, false );

		}

		#endregion Constructor
		#region Properties

		public bool IsPlaying
		{
			get{ return m_isPlaying; }
		}

		public bool IsOpen
		{
			get{ return m_isOpen; }
		}

		public override Color BackColor
		{
			get{ return base.BackColor; }
			set
			{
				if ( base.BackColor == value )
				{
					return;
				}
				base.BackColor = value;
				// Rebuilding the native window fires OnHandleCreated again, which reopens the
				// current clip or file so playback continues on the new handle.
				this.RecreateHandle();
			}
		}

		public string FileName
		{
			get{ return m_fileName; }
			set
			{
				m_fileName = value;
				// Choosing a file switches the source to ExternalFile, so Open takes the path
				// branch.
				m_aviAnimationStyle = AnimationCtrl.AnimationStyle.ExternalFile;
				if ( this.IsPlaying ) this.Stop();
				if ( this.IsOpen ) this.Close();
				// If no handle exists yet, OpenAVI returns without doing anything, and the source
				// is opened later in OnHandleCreated.
				this.Open();
			}
		}

		public AnimationCtrl.AnimationStyle AVIAnimationStyle
		{
			get{ return m_aviAnimationStyle; }
			set
			{
				m_aviAnimationStyle = value;
				// Choosing a built-in clip discards any file name; OnHandleCreated still reopens
				// the clip because the style is no longer ExternalFile.
				m_fileName = "";
				if ( this.IsPlaying ) this.Stop();
				if ( this.IsOpen ) this.Close();
				this.Open();
			}
		}


		protected override CreateParams CreateParams
		{
			get
			{
				// The designer keeps the base window class so the control can be laid out there;
				// only at run time does the window become SysAnimate32.
				if ( !this.DesignMode )
				{
					CreateParams param;
					param = base.CreateParams;
					param.ClassName = "SysAnimate32";
					param.Style |= 0x1; // ACS_CENTER
					param.Style |= 0x4; // ACS_AUTOPLAY
					param.Style |= 0x2; // ACS_TRANSPARENT
					return param;
				}
				else
					return base.CreateParams;
			}
		}


		#endregion Properties
		#region Functions


		protected override void CreateHandle()
		{
			if( !this.RecreatingHandle ) // really should never get here if already created.
			{
				if( !this.DesignMode ) // do not do when in design mode, or designer doesn't maintain state in resx.
				{
					// Win2k and above...
					Win32API.INITCOMMONCONTROLSEX icc = new Win32API.INITCOMMONCONTROLSEX( 0x80 ); // ICC_ANIMATE_CLASS

					// Must run before base.CreateHandle, because that call creates a window of the
					// SysAnimate32 class, which has to be registered first.
					Win32API.InitCommonControls( icc );
				}
			}

			base.CreateHandle();
		}

		protected override void OnHandleCreated( EventArgs e )
		{
			base.OnHandleCreated( e );
			// Skips opening when no source was ever set, which is the default ExternalFile style
			// with a null or empty file name.
			if ( m_aviAnimationStyle != AnimationCtrl.AnimationStyle.ExternalFile || ( m_fileName != null && m_fileName.Length > 0 ) )
				this.Open();
		}
		 
		protected override void Dispose( bool disposing )
		{
			this.Close();
			// The module is freed only if an OpenAVI(style) call loaded it.
			if ( m_hShellModule != 0 )
			{
				Win32API.FreeLibrary( m_hShellModule );
				m_hShellModule = 0;
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(272, 80);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Animation Control";
            // 
            // AnimationCtrl
            // 
            this.Controls.Add(this.groupBox1);
            this.Name = "AnimationCtrl";
            this.Size = new System.Drawing.Size(280, 88);
            this.Load += new System.EventHandler(this.AnimationCtrl_Load);
            this.ResumeLayout(false);

		}


		/// <summary>
		/// Loads an external AVI file or a system animation and plays it
		/// </summary>
		public void Open()
		{
			try
			{
				// Design mode never opens a clip, matching CreateParams, which keeps the ordinary
				// window there.
				if ( this.DesignMode ) return;

				if ( this.AVIAnimationStyle != AnimationCtrl.AnimationStyle.ExternalFile )
					this.OpenAVI( m_aviAnimationStyle );
				else
					this.OpenAVI( m_fileName );
			}
			catch( Exception ex )
			{
				// Failures are only written to debug output; callers learn the outcome through
				// IsOpen.
				Debug.WriteLine( ex.Message );
			}
		}

		/// <summary>
		/// Closes any opened AVI file
		/// </summary>
		public void Close()
		{
			try
			{
				if ( !this.IsHandleCreated || !this.IsOpen ) return;

				this.Stop();
				m_isOpen = false;
				// An ACM_OPEN with a null path closes whatever clip the animation window has
				// loaded.
				Win32API.SendMessage( new HandleRef( this, this.Handle ), Win32API.ACM_OPEN, 0, IntPtr.Zero );
                // IMPORTANT. without this invalidate, the stop and open is not done until play is finished
				this.Invalidate();
			}
			catch( Exception ex )
			{
				Debug.WriteLine( ex.Message );
			}
		}

		/// <summary>
		/// Stops playing or ("view") the AVI
		/// </summary>
		public void Stop()
		{
			try
			{
                if (!this.IsHandleCreated || !this.IsOpen) return;
                Win32API.SendMessage(new HandleRef(this, this.Handle), 1126, 0, IntPtr.Zero); // ACM_STOP
				m_isPlaying = false;
			}
			catch( Exception ex )
			{
				Debug.WriteLine( ex.Message );
			}
		}

		/// <summary>
		/// Plays or ("shows") the AVI
		/// </summary>
		public void Play()
		{
			// use it "infinite" times
			try
			{
				// A repetition count of -1 makes ACM_PLAY repeat the clip until it is stopped.
				Play(-1);
			}
			catch( Exception ex )
			{
				Debug.WriteLine( ex.Message );
			}
		}

		/// <summary>
		/// Plays or ("shows") the AVI
		/// </summary>
		/// <param name="repetitions">how many times it should be played</param>
		public void Play( int repetitions )
		{
			// Play the whole AVI
			if ( !this.IsHandleCreated || !this.IsOpen ) return;
			// Sets the frame range from 0 to 65535; ACM_PLAY treats 65535 as the last frame, so
			// the whole clip plays.
			int fromTo = Win32API.MakeLong( 0, 65535 );

			HandleRef handle = new HandleRef( this, this.Handle );
            // ACM_PLAY returns nonzero on success, and that result alone decides IsPlaying.
            if (Win32API.SendMessage(handle, 1125, repetitions, (long)fromTo) != 0) // ACM_PLAY
				m_isPlaying = true;
			else
				m_isPlaying = false;
		}

		private void OpenAVI( string fileName )
		{
			try
			{
				if ( !this.IsHandleCreated ) return;
				// Closing first means a failed open leaves IsOpen false instead of still pointing
				// at the old clip.
				this.Close();
				HandleRef handle = new HandleRef( this, this.Handle );
                if (Win32API.SendMessage(handle, Win32API.ACM_OPEN, 0, fileName) != 0)
					m_isOpen = true;
				else
					m_isOpen = false;
				// Play is always attempted, but it returns at once when the open failed.
				this.Play();
			}
			catch( Exception ex )
			{
				Debug.WriteLine( ex.Message );
			}
		}

		private void OpenAVI( AnimationCtrl.AnimationStyle type )
		{
			try
			{
				if ( !this.IsHandleCreated ) return;
				this.Close();

				if ( m_hShellModule == 0 )
				{
					// The module is loaded once and reused for every built-in style until Dispose.
					m_hShellModule = Win32API.LoadLibraryEx( "shell32.dll", 
                        0, 
                        2 ); // LOAD_LIBRARY_AS_DATAFILE
				}

				HandleRef handle = new HandleRef( this, this.Handle );
                // Passing the module handle and the enum value as a resource identifier tells
                // ACM_OPEN to load the clip from shell32's resources.
                if (Win32API.SendMessage(handle, Win32API.ACM_OPEN, 
                    m_hShellModule, (long)type) != 0)
				{
					m_isOpen = true;
				}
				else
				{
					m_isOpen = false;
				}
				this.Play();
			}
			catch( Exception ex )
			{
				Debug.WriteLine( ex.Message );
			}
		}

		private void AnimationCtrl_Load(object sender, System.EventArgs e)
		{
			try
			{
				// The group box only frames the control on the design surface; at run time it is
				// hidden.
				if ( !this.DesignMode )  groupBox1.Visible = false;
			}
			catch( Exception ex )
			{
				Debug.WriteLine( ex.Message );
			}
		}
		#endregion Functions
	}
}
