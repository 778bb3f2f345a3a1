// Stand-in for WPFSoundVisualizationLib's IWaveformPlayer and WaveformTimeline (not served). No
// waveform is drawn: the timeline keeps the player it is given and redraws when the player
// reports a change.
using System.ComponentModel;
using System.Windows.Controls;

namespace WPFSoundVisualizationLib
{
    /// <summary>
    /// A sound player a waveform timeline can follow. The program's player implements it; the
    /// stand-in asks for no members.
    /// </summary>
    public interface IWaveformPlayer
    {
    }

    /// <summary>
    /// The waveform view of the sound being played.
    /// </summary>
    public class WaveformTimeline : Control
    {
        private IWaveformPlayer m_SoundPlayer;

        /// <summary>
        /// The player this timeline follows.
        /// </summary>
        public IWaveformPlayer SoundPlayer
        {
            get { return m_SoundPlayer; }
        }

        /// <summary>
        /// Follows a player in place of the previous one.
        /// </summary>
        public void RegisterSoundPlayer(IWaveformPlayer soundPlayer)
        {
            if (m_SoundPlayer is INotifyPropertyChanged old)
            {
                old.PropertyChanged -= SoundPlayer_PropertyChanged;
            }
            m_SoundPlayer = soundPlayer;
            if (m_SoundPlayer is INotifyPropertyChanged player)
            {
                player.PropertyChanged += SoundPlayer_PropertyChanged;
            }
            InvalidateVisual();
        }

        private void SoundPlayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(InvalidateVisual));
        }
    }
}
