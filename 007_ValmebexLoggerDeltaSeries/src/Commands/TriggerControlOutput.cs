/*
 * A numbered command whose prefix is "TRO" followed by the output number, for example 2 gives
 * TRO2. It holds two flags and a short-time date field, read through typed properties by position.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class TriggerControlOutput : NumberedCommand
    {
        public FieldFlag ImmediateFlag { get { return (FieldFlag)Fields[0]; } }
        public FieldFlag TimeOfDayFlag { get { return (FieldFlag)Fields[1]; } }
        public FieldDateTime TimeToTrigger { get { return (FieldDateTime)Fields[2]; } }
        public TriggerControlOutput(int controlOutputNumber) : base("TRO", controlOutputNumber)
        {
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldFlag());
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.ShortTime));
        }
    }
}
