using Valmebex.Logger.DeltaSeries.Fields;
namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// Totaliser class. The Contained fields are: 
    /// <list type="bullet">
    /// <item><term>The Current channel A value.</term></item>
    /// <item><term>The Fractional amount of the the current 'A' field normalised to 1000000</term></item>
    /// <item><term>The TCAL A value</term></item>
    /// <item><term>The Current channel B value.</term></item>
    /// <item><term>The Fractional amount of the the current 'B' field normalised to 1000000</term></item>
    /// <item><term>The TCAL B value</term></item>
    /// <item><term>The totaliser units field contained within totaliser setup command. Eg; L or M3 etc.</term></item>
    /// </list>
    /// </summary>
    public class Totaliser : NumberedCommand
    {
        /// <summary>
        /// Gets the current volume of channel A.
        /// </summary>
        public FieldLong CurrentValueA { get { return (FieldLong)Fields[0]; } }
        /// <summary>
        /// Gets the fractional count of channel A (normalised to one million).
        /// </summary>
        public FieldFloat FractionalA { get { return (FieldFloat)Fields[1]; } }
        /// <summary>
        /// Gets the TCAL of Channel A.
        /// </summary>
        public FieldFloat TCALA { get { return (FieldFloat)Fields[2]; } }
        /// <summary>
        /// Gets the current volume of channel B.
        /// </summary>
        public FieldLong CurrentValueB { get { return (FieldLong)Fields[3]; } }
        /// <summary>
        /// Gets the fractional volume of channel B (normalised to one million).
        /// </summary>
        public FieldFloat FractionalB { get { return (FieldFloat)Fields[4]; } }
        /// <summary>
        /// Gets the TCAL of channel B. 
        /// </summary>
        public FieldFloat TCALB { get { return (FieldFloat)Fields[5]; } }
        /// <summary>
        /// Gets the volume units of totaliser A (eg; L, M3, Ex).
        /// </summary>
        public FieldTotaliserUnits VolumeUnitsA { get { return (FieldTotaliserUnits)Fields[6]; } }
        /// <summary>
        /// Gets the volume units of totaliser B (eg L, M3, Ex).
        /// </summary>
        public FieldTotaliserUnits VolumeUnitsB { get { return (FieldTotaliserUnits)Fields[7]; } }
        /// <summary>
        /// Fields are added in the same order the index-based getters above read them, which is
        /// also their order in the command text. Inserting or reordering an Add shifts every
        /// getter. The prefix becomes TOT plus the number, so new Totaliser(2) sends #TOT2=....
        /// There is no parameterless constructor, so TryParse cannot create a copy of this type.
        /// </summary>
        public Totaliser(int intNumber)
            : base("TOT", intNumber)
        {
            // Channel A occupies indices 0 to 2: value, fraction, then TCAL.
            Fields.Add(new FieldLong(0));
            Fields.Add(new FieldFloat(0.0f));
            Fields.Add(new FieldFloat(0.0f));

            // Channel B mirrors channel A at indices 3 to 5.
            Fields.Add(new FieldLong(0));
            Fields.Add(new FieldFloat(0.0f));
            Fields.Add(new FieldFloat(0.0f));

            // Units for A, then B, at indices 6 and 7, both starting at 0.
            Fields.Add(new FieldTotaliserUnits(0));
            Fields.Add(new FieldTotaliserUnits(0));
        }
    }
}
