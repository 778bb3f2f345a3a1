/*
 * Digital channel reading that adds an optional subchannel with its own value and units. Each
 * setter raises PropertyChanged through the base class.
 */
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries
{
   public class DigitalChannelValue:ChannelValueBase
    {
        private float m_SubChannelValue = 0.0f;
        private bool m_HasSubChannel = false;

        DataUnitsEnum m_SubUnits;
        public DataUnitsEnum SubChannelUnits
        {
            get { return m_SubUnits; }
            set { m_SubUnits = value; NotifyPropertyChanged("SubChannelUnits"); }
        }

        public float SubChannelValue
        {
            get { return m_SubChannelValue; }
            set
            {
                m_SubChannelValue = value;
                NotifyPropertyChanged("SubChannelValue");
            }
        }
        
        /// <summary>
        /// Set independently of SubChannelValue; nothing here keeps the flag and the value in step.
        /// </summary>
        public bool HasSubChannel
        {
            get { return m_HasSubChannel; }
            set { m_HasSubChannel = value;
            NotifyPropertyChanged("HasSubChannel");
            }
        }

    }
}
