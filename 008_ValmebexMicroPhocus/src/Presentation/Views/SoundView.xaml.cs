/*
 * Registers the shared AudioEngine with the waveform timeline. A button click starts a five-second
 * timer that polls the active stream. When the stream's position is back at 0, the "A" key is sent
 * through the UI dispatcher and the timer's handler is detached.
 */
using Valmebex.MicroPhocus.Foundation;
using System;
using System.Timers;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Valmebex.MicroPhocus.Presentation.Views
{
    /// <summary>
    /// Lógica de interacción para SoundView.xaml
    /// </summary>
    public partial class SoundView : UserControl
    {
        /// <summary>
        /// Replaced on each button click; its Elapsed event runs on a thread-pool thread, not the
        /// UI thread.
        /// </summary>
        private System.Timers.Timer myTimer;

        public SoundView()
        {
            InitializeComponent();
            AudioEngine player = AudioEngine.Instance;
            waveformTimeline.RegisterSoundPlayer(player);
        }
        /// <summary>
        /// Runs every 5000 ms; a null ActiveStream or a position above 0 leaves polling going.
        /// </summary>
        private void CheckIfFinished(object source, ElapsedEventArgs e)
        {
            if (AudioEngine.Instance.ActiveStream != null)
            {
                if (AudioEngine.Instance.ActiveStream.Position == 0)
                {
                    // SendKeys needs an STA thread; Join blocks the timer thread until SendKeyAndStopWatching has
                    // queued its work.
                    Thread play = new Thread(SendKeyAndStopWatching);
                    play.SetApartmentState(ApartmentState.STA);
                    play.Start();
                    play.Join();
                }
            }
        }

        public void SendKeyAndStopWatching()
        {
            // SendKeys and the detach run on the UI thread through BeginInvoke, so this method
            // returns as soon as the work is queued.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                try
                {
                    System.Windows.Forms.SendKeys.SendWait("A");
                    // Detaching CheckIfFinished stops later polls from sending more keys, though
                    // the timer itself stays enabled.
                    myTimer.Elapsed -= new ElapsedEventHandler(CheckIfFinished);
                }
                catch (Exception)
                {
                }
            }));
        }

        private void Button_Click(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Detaches the handler from any earlier timer before replacing it; on the first
                // click myTimer is null and the exception is swallowed.
                myTimer.Elapsed -= new ElapsedEventHandler(CheckIfFinished);
            }
            catch
            {
            }
            myTimer = new System.Timers.Timer();
            myTimer.Elapsed += new ElapsedEventHandler(CheckIfFinished);
            myTimer.Interval = 5000;
            myTimer.Enabled = true;
        }
    }
}
