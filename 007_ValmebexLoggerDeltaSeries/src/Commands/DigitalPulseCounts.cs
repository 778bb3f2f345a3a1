/*
 * Holds the two 16-bit pulse counts that the numbered "DPC" command carries for one digital input.
 * They are read as fields 0 and 1.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    //ALRRDR only has 2 channels
    public class DigitalPulseCounts : NumberedCommand
    {
        public FieldUInt16 PulseCountA
        {
            get { return this.Fields[0] as FieldUInt16; }
        }

        public FieldUInt16 PulseCountB
        {
            get { return this.Fields[1] as FieldUInt16; }
        }

        /// <param name="channelnumber">Digital Input number, 1 or 2 depending on required input</param>
        public DigitalPulseCounts(int channelnumber)
            : base("DPC", channelnumber)
        {
            // The order of these Adds sets the indexes that PulseCountA and PulseCountB read.
            this.Fields.Add(new FieldUInt16());
            this.Fields.Add(new FieldUInt16());
        }
    }
}
