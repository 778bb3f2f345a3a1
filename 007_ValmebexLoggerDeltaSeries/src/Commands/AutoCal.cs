/*
 * Read-only numbered ACAL command carrying one float, the auto-calibration offset, which starts at
 * 0.
 */
using Valmebex.Logger.DeltaSeries.Fields;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class AutoCal : NumberedCommand
    {
        public AutoCal(int commandNumber)
            : base("ACAL", commandNumber)
        {
            this.IsReadOnly = true;
            this.Fields.Add(new FieldFloat(0));
        }

        public FieldFloat AutoCalOffset { get { return (FieldFloat)this.Fields[0]; } }
    }
}
