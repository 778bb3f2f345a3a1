/*
 * Packs an event channel and a trigger state into one hex field: bit 4 holds the trigger state and
 * the low four bits hold the channel. Setting either property rebuilds Value, and parsing unpacks
 * Value back into both.
 */
using System;
using Valmebex.Logger.DeltaSeries.Interfaces;

namespace Valmebex.Logger.DeltaSeries.Fields
{
    public class FieldControlOutputEventGate : FieldHex
    {

        int m_EventChannel = 0;

        public int EventChannel
        {
            get
            {
                return m_EventChannel;
            }
            set
            {
                m_EventChannel = value;
                CompileValue();
            }
        }

        bool m_TriggerState = false;

        public bool TriggerState
        {
            get
            {
                return m_TriggerState;
            }
            set
            {
                m_TriggerState = value;
                CompileValue();
            }
        }

        private void CompileValue()
        {
            // For example, channel 3 with the trigger on gives 0x13. A channel above 15 loses its
            // high bits.
            Value = Convert.ToInt32(Convert.ToByte(TriggerState) << 4 | EventChannel & 0x0F);
        }

        private void DecompileValue()
        {
            int parsedValue = Value;
            // Any set bit from 4 upward counts as a trigger. The setters then rebuild Value from
            // the two parts.
            TriggerState = Convert.ToBoolean(parsedValue >> 4);
            EventChannel = Convert.ToInt32(parsedValue & 0x0F);
        }

        protected override bool OnParse(string strField)
        {
            bool ret = base.OnParse(strField);
            DecompileValue();
            return ret;
        }

    }
}
