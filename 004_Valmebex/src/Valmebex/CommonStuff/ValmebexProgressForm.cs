/*
 * Shows a small dialog holding a caption and an animated ValmebexProgressBar. The bar is driven by
 * the caller or by a worker thread passed to the constructor, which starts when the form loads.
 * Increment, ChangeCaption and CloseEx may be called from any thread; each queues itself onto the
 * UI thread through BeginInvoke. Closing takes two steps: CloseEx only marks the bar as closing,
 * the bar raises Closing once its animation rests on the target, and CloseProgress then closes the
 * form, whose FormClosing handler stops the bar's timer. The Show and ShowDialog wrappers start
 * the bar's timer first, because without it the bar neither animates nor raises Closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Threading;
using Valmebex.CommonStuff;

namespace Valmebex.CommonStuff
{
	/// <summary>
	/// ValmebexProgressForm: A class to display a nice progress bar. The bar mioght be operated manually, from within 
	/// a thread running behing the scene, or we can create a bar with auto magic MaxValue and we can flog the thing
	/// to mowe the Current Value. 
	/// </summary>
	public class ValmebexProgressForm : System.Windows.Forms.Form
	{
        private delegate void CloseProgressDelegate();
        private delegate void ChangeCaptionDelegate(string Caption);
        private delegate void IncrementDelegate(float a_value);
        private delegate void CloseExDelegate();
        private System.Threading.Thread m_Thread;
        /// <summary>
        /// Passed to Start only when it is not null.
        /// </summary>
        private object m_ThreadParams; //params to be passed to the Thread.Start method. 
		private ValmebexProgressBar m_barGraphic;
		private System.Windows.Forms.Label m_lblCaption;
		private int m_OldCaptionHeight = 0;
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Gets or sets the current value of the bar. 
        /// </summary>
        public float Value
        {
            get
            {
                return this.m_barGraphic.CurrentValue;
            }
            set
            {
                // Goes through the bar's setter, so values are clamped to 0..MaxItems.
                this.m_barGraphic.CurrentValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the Maxim value of the BAr. 
        /// </summary>
        public float MaxItems
        {
            set
            {
                this.m_barGraphic.MaxValue = value;
            }
            get
            {
                return this.m_barGraphic.MaxValue;
            }
        }

        /// <summary>
        /// Gradient Higher color. Mixed into GradientLow. There must be enough gradient space. i.e. the progress bar must have space. 
        /// </summary>
        public Color GradientHigh
        {
            get
            {
                return this.m_barGraphic.GradientHigh;
            }
            set
            {
                this.m_barGraphic.GradientHigh = value;
            }
        }

        /// <summary>
        /// Gradient color Lower. Mixed into GradientHigh. There must be enough gradient space. i.e. the progress bar must have space. 
        /// </summary>
        public Color GradientLow
        {
            get
            {
                return this.m_barGraphic.GradientLow;
            }
            set
            {
                this.m_barGraphic.GradientLow = value;
            }
        }

        /// <summary>
        /// Gets or sets the new Caption. After the new Caption is set, one must invoke create bar. 
        /// </summary>
        public string Caption
        {
            get
            {
                return this.m_lblCaption.Text;
            }
            set
            {
                ChangeCaption(value);
            }
        }
        #region Constructors

        public ValmebexProgressForm()
        {
            Init();
        }
        public ValmebexProgressForm(int a_NumItems, System.Threading.Thread a_Thread, object a_Params)
        {
            Init();
            m_Thread = a_Thread;
            m_ThreadParams = a_Params;
            // Set after Init so it overrides the designer's value of 100.
            this.MaxItems = a_NumItems;
        }
        #endregion
        private void Init()
        {
            InitializeComponent();
            m_OldCaptionHeight = m_lblCaption.Height;
            // Links the bar's at-rest signal, which follows CloseEx, to closing this form.
            m_barGraphic.Closing += new ValmebexProgressBar.ClosingDelegate(this.CloseProgress);
        }

        public void ChangeCaption(string newCaption)
        {
            // Created before the thread check; on the queued path it is disposed straight away.
            Graphics CaptionGraphics = this.CreateGraphics();

            if (this.InvokeRequired)
            {
                this.BeginInvoke(new ChangeCaptionDelegate(ChangeCaption), new object[] { newCaption });
                CaptionGraphics.Dispose();
            }
            else
            {

                bool stopResizing = true;
                float heightChangeDelta = 0;
                SizeF ResultingStringPixelSize = new SizeF();
                SizeF PossibleStringSize = new SizeF();


                // The label gets the text as passed in. The line breaks added below go only into
                // the local string used to measure the height.
                m_lblCaption.Text = newCaption;

                int count = 0;
                // Runs at most 10 passes while stopResizing is true. Each pass where the text
                // measures wider than the label adds one break: first in place of the last
                // remaining space, otherwise before the last backslash not already preceded by a
                // break. E.g. "a b c" becomes "a b\nc", then "a\nb\nc".
                while (stopResizing && count < 10) //see if we were not out of vertical space for the specified message. 
                {
                    PossibleStringSize = m_lblCaption.Size;
                    ResultingStringPixelSize = CaptionGraphics.MeasureString(newCaption, m_lblCaption.Font);
                    heightChangeDelta = ResultingStringPixelSize.Height - PossibleStringSize.Height;

                    if (ResultingStringPixelSize.Width <= PossibleStringSize.Width)
                        stopResizing = false; //the width is enough for the text \o/
                    else
                    {
                        int idx = newCaption.LastIndexOf(' ');
                        if (idx > -1)
                        {
                            newCaption = newCaption.Remove(idx, 1);
                            newCaption = newCaption.Insert(idx, "\n");
                        }
                        else
                        {
                            idx = newCaption.LastIndexOf('\\');
                            // Skips backslashes that already have a break before them. E.g. after
                            // "C:\dir\file" becomes "C:\dir\n\file", the search moves on and the
                            // next break goes before "\dir".
                            while (idx > 0 && newCaption[idx - 1] == '\n')
                                idx = newCaption.LastIndexOf('\\', idx - 1);
                            if (idx > -1)
                            {
                                newCaption = newCaption.Insert(idx, "\n"); // insert a line break before the backslash. 
                            }
                        }
                    }

                    count++;
                }

                // Uses the height from the last pass, so the label only ever grows here. The bar
                // is placed 9 px below the label, and the form ends 40 px below the bar.
                if (heightChangeDelta > 0)
                {
                    m_lblCaption.Height = Convert.ToInt32(ResultingStringPixelSize.Height);
                    m_barGraphic.Top = m_lblCaption.Bottom + 9;
                    this.Height = m_barGraphic.Bottom + 40;
                }
                CaptionGraphics.Dispose();
            }
        }
        public void ShowDialogEx()
        {
            // Starts the animation first; ShowDialog then blocks until CloseProgress closes the
            // form.
            m_barGraphic.TimerStart();
            this.ShowDialog();
        }

        public void ShowDialogEx(Form parent)
        {
            m_barGraphic.TimerStart();
            this.ShowDialog(parent);
        }

        public void ShowEx()
        {
            m_barGraphic.TimerStart();
            this.Show();
        }

        public void ShowEx(Form parent)
        {
            m_barGraphic.TimerStart();
            this.Show(parent);
        }

        public void CloseEx()
        {
            // Only flags the bar; the form closes later, when the bar's Closing event reaches
            // CloseProgress.
            if (this.InvokeRequired)
                this.BeginInvoke(new CloseExDelegate(this.CloseEx));
            else
                this.m_barGraphic.IsClosing = true;
        }
        public void Increment()
        {
            Increment(1);
        }
        public void Increment(float a_value)
        {
            // When called off the UI thread the call is queued and returns before the value
            // changes.
            if (this.InvokeRequired)
                this.BeginInvoke(new IncrementDelegate(this.Increment), new object[] { a_value });
            else
                this.Value = this.Value + a_value;
        }
        public void Increment(String a_NewCaption)
        {
            // Off the UI thread, the caption change and the increment are queued as separate
            // calls.
            ChangeCaption(a_NewCaption);
            Increment();
        }
        #region eventHandlers and Delegates
        private void CloseProgress() // Close the progress bar for real. 
        {
            if (this.InvokeRequired)
            {
                CloseProgressDelegate d = new CloseProgressDelegate(this.CloseProgress);
                this.BeginInvoke(d);
            }
            else
            {
                this.Close();
            }
        }
        private void ValmebexProgressForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Stops the bar's frames, so no more draws are queued for a closing form.
            m_barGraphic.TimerStop();
        }

        private void ValmebexProgressForm_Load(object sender, System.EventArgs e)
        {
            // The worker starts only when the form loads, that is, when it is first shown.
            // Start(object) needs a thread built with a ParameterizedThreadStart.
            if (m_Thread != null)
            {
                if (m_ThreadParams == null)
                    m_Thread.Start();
                else
                    m_Thread.Start(m_ThreadParams);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValmebexProgressForm));
            this.m_lblCaption = new System.Windows.Forms.Label();
            this.m_barGraphic = new ValmebexProgressBar();
            this.SuspendLayout();
            // 
            // m_lblCaption
            // 
            this.m_lblCaption.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_lblCaption, "m_lblCaption");
            this.m_lblCaption.Name = "m_lblCaption";
            // 
            // m_barGraphic
            // 
            this.m_barGraphic.Acceleration = 0.1F;
            resources.ApplyResources(this.m_barGraphic, "m_barGraphic");
            this.m_barGraphic.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_barGraphic.Colors = new System.Drawing.Color[] {
                System.Drawing.Color.FromArgb(192, 0, 0),
                System.Drawing.Color.DarkOrange,
                System.Drawing.Color.Yellow,
                System.Drawing.Color.YellowGreen,
                System.Drawing.Color.Lime};
            this.m_barGraphic.CurrentValue = 0F;
            this.m_barGraphic.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.m_barGraphic.GradientHigh = System.Drawing.Color.LightSteelBlue;
            this.m_barGraphic.GradientLow = System.Drawing.Color.RoyalBlue;
            this.m_barGraphic.IsClosing = false;
            this.m_barGraphic.MaxValue = 100F;
            this.m_barGraphic.Name = "m_barGraphic";
            this.m_barGraphic.Orientation = ValmebexProgressBar.eOrientation.Horizontal;
            // 
            // ValmebexProgressForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.m_barGraphic);
            this.Controls.Add(this.m_lblCaption);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValmebexProgressForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Load += new System.EventHandler(this.ValmebexProgressForm_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ValmebexProgressForm_FormClosing);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
