using System;
using System.Windows.Forms;

namespace Valmebex.Utilities
{
	/// <summary>
	/// A dialog which lists messages received after the dialog is shown.
	/// </summary>
	public class ListMsgBox : Form
	{
		/// <summary>
		/// ListBox which displays received messages.
		/// </summary>
		private ListBox lstMsg;
		/// <summary>
		/// The header for the dialog.
		/// </summary>
		private DalleRex.CommonLib.DalleRexHeader pwhImport;
		/// <summary>
		/// OK button.
		/// </summary>
		private Button button1;
		/// <summary>
		/// Copies the messages to the clipboard.
		/// </summary>
		private Button m_btnCopy;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="a_arrMessages"></param>
		/// <param name="a_strLabel">The title of the dialog.</param>
		public ListMsgBox(string[] a_arrMessages, string a_strLabel) : this(false, a_strLabel)
		{
			// Built with hideOnClose false, so OK closes the dialog.
			lstMsg.Items.AddRange(a_arrMessages);
		}

		/// <summary>
		/// If true then the dialog is hidden after the user clicks OK, otherwise it is closed.
		/// </summary>
		private bool m_HideOnClose = false;

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Object to lock for making clipboard copy thread safe.
		/// </summary>
		private	object				copyLock		= new object();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="hideOnClose">See <seealso cref="m_HideOnClose"/>.</param>
		/// <param name="a_strLabel">The title of the dialog.</param>
		public ListMsgBox(bool hideOnClose, string a_strLabel)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			pwhImport.LabelText = a_strLabel;
			m_HideOnClose = hideOnClose;
			// Reading Handle creates the window handle now, so InvokeRequired and BeginInvoke work
			// from other threads before the dialog is ever shown.
			IntPtr dummy = Handle;
		}

		/// <summary>
		/// Add a message to the dialog
		/// </summary>
		/// <param name="msg">Message to add.</param>
		public void AddMsg(string msg)
		{
			// From another thread, null becomes an empty string and still adds a blank line; on
			// the UI thread, null is ignored.
			if(InvokeRequired)
			{
				delAddMsg addMessage = new delAddMsg(AddMsgEx);
				if (msg == null)
					BeginInvoke(addMessage, new object[] {String.Empty});
				else
					BeginInvoke(addMessage, new object[] {msg});
			}
			else
			{
				if (msg != null)
					AddMsgEx(msg);
			}
		}

		private void AddMsgEx(string msg)
		{
			if (lstMsg != null)
			{
				// CR becomes a space and the text is split on LF. For example, "a\r\nb" adds "a ",
				// "b" and then the " " separator line.
				msg = msg.Replace('\r', ' ');
				string[] args = msg.Split('\n');
				foreach (string sLine in args)
				{
					lstMsg.Items.Add(sLine);
				}
				lstMsg.Items.Add(" ");
				// The first message shows the dialog, as does the first message after it was
				// hidden.
				if(!Visible)
				{
					Visible = true;
					BringToFront();
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Designer generated method.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListMsgBox));
			this.lstMsg = new System.Windows.Forms.ListBox();
			this.pwhImport = new DalleRex.CommonLib.DalleRexHeader();
			this.button1 = new System.Windows.Forms.Button();
			this.m_btnCopy = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstMsg
			// 
			this.lstMsg.AccessibleDescription = null;
			this.lstMsg.AccessibleName = null;
			resources.ApplyResources(this.lstMsg, "lstMsg");
			this.lstMsg.BackgroundImage = null;
			this.lstMsg.Font = null;
			this.lstMsg.Name = "lstMsg";
			// 
			// pwhImport
			// 
			this.pwhImport.AccessibleDescription = null;
			this.pwhImport.AccessibleName = null;
			resources.ApplyResources(this.pwhImport, "pwhImport");
			this.pwhImport.BackgroundImage = null;
			this.pwhImport.Font = null;
			this.pwhImport.LabelText = "Import";
			this.pwhImport.Name = "pwhImport";
			this.pwhImport.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// button1
			// 
			this.button1.AccessibleDescription = null;
			this.button1.AccessibleName = null;
			resources.ApplyResources(this.button1, "button1");
			this.button1.BackgroundImage = null;
			this.button1.Font = null;
			this.button1.Name = "button1";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// m_btnCopy
			// 
			this.m_btnCopy.AccessibleDescription = null;
			this.m_btnCopy.AccessibleName = null;
			resources.ApplyResources(this.m_btnCopy, "m_btnCopy");
			this.m_btnCopy.BackgroundImage = null;
			this.m_btnCopy.Font = null;
			this.m_btnCopy.Name = "m_btnCopy";
			this.m_btnCopy.Click += new System.EventHandler(this.m_btnCopy_Click);
			// 
			// ListMsgBox
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.m_btnCopy);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.pwhImport);
			this.Controls.Add(this.lstMsg);
			this.Font = null;
			this.Name = "ListMsgBox";
			this.ResumeLayout(false);

		}
	
		/// <summary>
		/// Callback for OK button. Closes or hides the window, depending on <seealso cref="m_HideOnClose"/>.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button1_Click(object sender, System.EventArgs e)
		{
			if (m_HideOnClose)
			{
				// When hiding, the list is cleared so that the next batch starts empty and the
				// same instance can be reused.
				Visible = false;
				lstMsg.Items.Clear();
			}
			else
			{
				Close();
			}
		}

		/// <summary>
		/// Copy the messages to the clipboard.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void m_btnCopy_Click(object sender, System.EventArgs e)
		{
			lock(copyLock)
			{
				if(InvokeRequired)
				{
					// Marshal onto main GUI thread.
					this.Invoke(new EventHandler(m_btnCopy_Click), new object[] {sender, e});
				}
				else
				{
					string sData = "";

					foreach (object item in lstMsg.Items)
					{
						// Each item is terminated with CRLF, including the last one.
						sData += item.ToString() + "\r\n";
					}

					Clipboard.SetDataObject(sData);
				}
			}
		}
		/// <summary>
		/// Used to marshal AddMsgEx onto the UI thread.
		/// </summary>
		private delegate void delAddMsg(string msg);
	}
}
