/*
 * CFI command holding two flags that both start true. Field 0 is the current-invalid flag and
 * field 1 the nonvolatile-invalid flag, so the properties appear in the reverse of field order.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class ConfigFileValid : DeltaCommand
    {
        #region Properties

        public FieldFlag IsNonvolatileInvalid
        {
            get
            {
                return (FieldFlag)this.Fields[1];
            }
        }

        public FieldFlag IsCurrentInvalid
        {
            get
            {
                return (FieldFlag)this.Fields[0];
            }
        }
        #endregion

        
		#region Cosntruction
        /// <summary>
        /// Constructor
        /// </summary>
		public ConfigFileValid()
            : base("CFI", "#", "d")
        {
            // Index 0 is IsCurrentInvalid and index 1 is IsNonvolatileInvalid; swapping these
            // lines would swap their meaning.
            this.Fields.Add(new FieldFlag(true));
            this.Fields.Add(new FieldFlag(true));
        }
		#endregion
    }
}
