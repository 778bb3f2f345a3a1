/*
 * Base for a single channel reading: value, presence flag, integer channel index and units. Each
 * setter raises PropertyChanged with the property name, even when the new value equals the old
 * one.
 */
using System.ComponentModel;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries
{
    public abstract class ChannelValueBase : INotifyPropertyChanged
    {
        float m_Value = 0;
        /// <summary>
        /// Starts true, but the constructor sets it false, so a new channel counts as absent until
        /// something marks it present.
        /// </summary>
        bool m_ValueExists = true;
        int m_ChannelIndex = 0;
        DataUnitsEnum m_Units;

        public float Value
        {
            get { return m_Value; }
            set { m_Value = value; NotifyPropertyChanged("Value"); }
        }

        /// <summary>
        /// When false the channel shouldn't be considered for displaying values.
        /// Because it isn't an available part of the payload.
        /// </summary>
        public bool ValueExists
        {
            get { return m_ValueExists; }
            set { m_ValueExists = value; NotifyPropertyChanged("ValueExists"); }
        }

        public int ChannelIndex
        {
            get { return m_ChannelIndex; }
            set { m_ChannelIndex = value; NotifyPropertyChanged("ChannelIndex"); }
        }

        public DalleRex.CommonData.DataUnitsEnum Units
        {
            get { return m_Units; }
            set { m_Units = value; NotifyPropertyChanged("Units"); }
        }

        public ChannelValueBase()
        {
            ValueExists = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so subclasses raise the same event for their own properties.
        /// </summary>
        public void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
