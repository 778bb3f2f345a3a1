/*
 * Stores a digital channel setting as one byte, with the sensor type in the low four bits and the
 * event flags in the high four. The enum properties write through SetValue, which recombines the
 * byte. Parsing works the other way, splitting a decimal byte into both enums before storing it.
 * DigitalEventsA and DigitalEventsB translate the shared event flags into rising and falling edges
 * for one input each.
 */
using System;
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldDigitalType : Field<Byte>
    {
        DigitalSensorType m_digitalSensorType = DigitalSensorType.None;

        public DigitalEventType DigitalEvents
        {
            get { return m_digitalEvents; }
            set
            {
                m_digitalEvents = value;
                SetValue();
            }
        }

        DigitalEventType m_digitalEvents = DigitalEventType.None;

        public DigitalSensorType DigitalSensorType
        {
            get { return m_digitalSensorType; }
            set
            {
                m_digitalSensorType = value;
                SetValue();
            }
        }

        /// <summary>
        /// Events on input A are allowed for sensor types up to and including Simple, and events on
        /// input B only below it. Both checks rely on the enum's numeric order.
        /// </summary>
        public bool CanUseEventsOnA
        {
            get { return m_digitalSensorType <= DigitalSensorType.Simple; }
        }

        public bool CanUseEventsOnB
        {
            get { return m_digitalSensorType < DigitalSensorType.Simple; }
        }

        public EventType DigitalEventsA 
        {
            get
            {
                EventType retVal = EventType.None;
                if ((m_digitalEvents & DigitalEventType.FallingEdgeA) == DigitalEventType.FallingEdgeA)
                {
                    retVal |= EventType.FallingEdge;
				}
                if ((m_digitalEvents & DigitalEventType.RisingEdgeA) == DigitalEventType.RisingEdgeA)
                {
                    retVal |= EventType.RisingEdge;
                }
                return retVal;
            }
            set 
            {
                DigitalEventType def = DigitalEventType.None;
                if ((value & EventType.FallingEdge) == EventType.FallingEdge)
                    def |= DigitalEventType.FallingEdgeA;
                if ((value & EventType.RisingEdge) == EventType.RisingEdge)
                    def |= DigitalEventType.RisingEdgeA;
                // Keeps the event bits under mask 12 and replaces the rest with the new flags for
                // input A. The B setter mirrors this using mask 3.
                m_digitalEvents = (DigitalEventType)(((byte)m_digitalEvents & 12) | (byte)def);
                SetValue();
            }
        }

        public EventType DigitalEventsB
        {
            get
            {
                EventType retVal = EventType.None;
                if ((m_digitalEvents & DigitalEventType.FallingEdgeB) == DigitalEventType.FallingEdgeB)
                {
                    retVal |= EventType.FallingEdge;
                }
                if ((m_digitalEvents & DigitalEventType.RisingEdgeB) == DigitalEventType.RisingEdgeB)
                {
                    retVal |= EventType.RisingEdge;
                }
                return retVal;
            }
            set
            {
                DigitalEventType def = DigitalEventType.None;
                if ((value & EventType.FallingEdge) == EventType.FallingEdge)
                    def |= DigitalEventType.FallingEdgeB;
                if ((value & EventType.RisingEdge) == EventType.RisingEdge)
                    def |= DigitalEventType.RisingEdgeB;
                m_digitalEvents = (DigitalEventType)(((byte)m_digitalEvents & 3) | (byte)def);
                SetValue();
            }
        }

        public FieldDigitalType()
            : base()
        {
            // Zero is set and accepted, which means no events and sensor type 0.
            Value = 0;
            AcceptChanges();
        }

        private void SetValue()
        {
            // For example, events 0b0101 with sensor type 2 give 0x52 (82). Convert.ToByte throws
            // OverflowException when the shifted events exceed one byte.
            Value = Convert.ToByte((byte)m_digitalEvents << 4 | (byte)m_digitalSensorType);
            NotifyPropertyChanged("DigitalEvents");
            NotifyPropertyChanged("DigitalSensorType");
        }

        protected override bool OnParse(string strField)
        {
            bool ret = true;
            try
            {
                // Input is decimal text such as "82". The enums are set directly before Value, so
                // SetValue does not run. Non-numeric or out-of-range text returns false and
                // changes nothing.
                byte bvalue = Convert.ToByte(strField, 10);
                SetEnumValues(bvalue);
                Value = bvalue;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        private void SetEnumValues(byte bvalue)
        {
            // Splits the byte, so 82 gives events 5 and sensor type 2.
            m_digitalEvents = (DigitalEventType)((bvalue & 0xF0) >> 4);
            m_digitalSensorType = (DigitalSensorType)(bvalue & 0x0F);
            NotifyPropertyChanged("DigitalEvents");
            NotifyPropertyChanged("DigitalSensorType");
        }

        protected override string OnToString()
        {
            string strField = string.Empty;
            // Written back as the decimal byte, which is the form OnParse reads.
            strField = Value.ToString();
            return strField;
        }

        protected override bool OnHasChanges()
        {
            return Value != OriginalValue;
        }
    }
}
