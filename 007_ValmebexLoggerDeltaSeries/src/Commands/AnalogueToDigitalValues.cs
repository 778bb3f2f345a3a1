/*
 * Holds two signed 16-bit analogue-to-digital readings, ADC1 and ADC2, under the numbered "ACC"
 * prefix for the given channel.
 */
using Valmebex.Logger.DeltaSeries.Fields;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.Commands
{ 
    public class AnalogueToDigitalValues : NumberedCommand
    {
        public FieldInt16 ADC1 { get { return (FieldInt16)Fields[0]; } }
        public FieldInt16 ADC2 { get { return (FieldInt16)Fields[1]; } }

        public AnalogueToDigitalValues(int channelnumber, string strSendPrefix, string strReceivePrefix)
            : base("ACC", channelnumber)
        {
            Fields.Add(new FieldInt16()); // field0
            Fields.Add(new FieldInt16()); // field1
        }
    }
}
