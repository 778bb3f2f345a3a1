/*
 * Base for a field built from child fields. Accepting or rejecting pending changes is passed to
 * each child in list order.
 */
using Valmebex.Logger.DeltaSeries.Fields;
using System.Collections.Generic;


namespace Valmebex.Logger.DeltaSeries.CommonLib_Files.GenericFields
{
    public abstract class FieldMultiField : FieldBase
    {
        #region Fields

        /// <summary>
        /// Children that receive AcceptChanges and RejectChanges. When the list is empty, both do
        /// nothing.
        /// </summary>
        List<FieldBase> m_Fields = new List<FieldBase>();
        #endregion

        #region Methods

        #region Accept, Reject changes
        protected override void OnAcceptChanges()
        {
            foreach (FieldBase obj in m_Fields)
            {
                obj.AcceptChanges();
            }
        }

        protected override void OnRejectChanges()
        {
            foreach (FieldBase obj in m_Fields)
            {
                obj.RejectChanges();
            }
        }
        #endregion

        #endregion
    }
}
