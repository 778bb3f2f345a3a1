using System;
using NAudio.Wave;
using Valmebex.MVVM;
using WPFSoundVisualizationLib;

namespace Valmebex.MicroPhocus.Foundation
{
    /// <summary>
    /// The one sound player of the program: opens a recording (.wav) and plays, pauses and stops
    /// it on the default output device. The Can flags drive the sound page's buttons. Without an
    /// output device (no winmm) the file is still opened and positioned, and nothing is heard.
    /// </summary>
    public class AudioEngine : ViewModelBase, IWaveformPlayer
    {
        private static readonly AudioEngine m_Instance = new AudioEngine();
        private WaveStream m_ActiveStream;
        private IWavePlayer m_Output;
        private bool m_CanPlay;
        private bool m_CanPause;
        private bool m_CanStop;

        private AudioEngine()
        {
        }

        public static AudioEngine Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// The open recording; its Position returns to 0 when playback stops or ends.
        /// </summary>
        public WaveStream ActiveStream
        {
            get { return m_ActiveStream; }
            private set { m_ActiveStream = value; OnPropertyChanged(() => ActiveStream); }
        }

        public bool CanPlay
        {
            get { return m_CanPlay; }
            set { m_CanPlay = value; OnPropertyChanged(() => CanPlay); }
        }

        public bool CanPause
        {
            get { return m_CanPause; }
            set { m_CanPause = value; OnPropertyChanged(() => CanPause); }
        }

        public bool CanStop
        {
            get { return m_CanStop; }
            set { m_CanStop = value; OnPropertyChanged(() => CanStop); }
        }

        /// <summary>
        /// Closes what was open and opens the file at its start, ready to play.
        /// </summary>
        public void OpenFile(string path)
        {
            StopAndReset();
            ActiveStream = new WaveFileReader(path);
            try
            {
                var output = new WaveOutEvent();
                output.Init(ActiveStream);
                output.PlaybackStopped += (s, e) => { if (s == m_Output) Stop(); };
                m_Output = output;
            }
            catch (Exception)
            {
                // No output device here.
                m_Output = null;
            }
            CanPlay = true;
        }

        public void Play()
        {
            if (ActiveStream == null)
            {
                return;
            }
            if (m_Output != null)
            {
                m_Output.Play();
            }
            CanPlay = false;
            CanPause = true;
            CanStop = true;
        }

        public void Pause()
        {
            if (m_Output != null)
            {
                m_Output.Pause();
            }
            CanPlay = ActiveStream != null;
            CanPause = false;
        }

        /// <summary>
        /// Stops and goes back to the start of the recording, which stays open.
        /// </summary>
        public void Stop()
        {
            if (m_Output != null && m_Output.PlaybackState != PlaybackState.Stopped)
            {
                m_Output.Stop();
            }
            if (ActiveStream != null)
            {
                ActiveStream.Position = 0;
            }
            CanPlay = ActiveStream != null;
            CanPause = false;
            CanStop = false;
        }

        /// <summary>
        /// Stops and closes the recording; nothing can be played until a file is opened.
        /// </summary>
        public void StopAndReset()
        {
            if (m_Output != null)
            {
                var output = m_Output;
                m_Output = null;
                output.Dispose();
            }
            if (ActiveStream != null)
            {
                ActiveStream.Dispose();
                ActiveStream = null;
            }
            CanPlay = false;
            CanPause = false;
            CanStop = false;
        }
    }
}
