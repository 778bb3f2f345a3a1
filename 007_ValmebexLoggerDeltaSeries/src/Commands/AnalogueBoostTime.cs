/*
 * Wraps the ABT command, whose only field is an unsigned 16-bit boost time that starts at 50 and
 * is read and written through BoostTime.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class AnalogueBoostTime : DeltaCommand
    {
        public ushort BoostTime
        {
            get { return (ushort)((FieldUInt16)this.Fields[0]).Value; }
            set { ((FieldUInt16)this.Fields[0]).Value = value; }
        }

        public AnalogueBoostTime()
            : base("ABT", "#", "d")
        {
            Fields.Add(new FieldUInt16(50));
        }
    }
}
