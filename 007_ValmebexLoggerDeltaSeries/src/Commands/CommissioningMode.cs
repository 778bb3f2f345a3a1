/*
 * CM command with caller-chosen prefixes, holding one commissioning-mode flag whose priority is
 * AlwaysNeverQuery.
 */
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class CommissioningMode : DeltaCommand
    {
        #region Properties

        public FieldFlag CommisioningModeFlag
        {
            get
            {
                return (FieldFlag)this.Fields[0];
            }
        }
        #endregion

        #region Cosntruction

        public CommissioningMode(string strSendPrefix, string strReceivePrefix)
            : base("CM", strSendPrefix, strReceivePrefix)
        {
            this.Fields.Add(new FieldFlag() { Priority = FieldPriority.AlwaysNeverQuery });
        }
        #endregion
    }
}
