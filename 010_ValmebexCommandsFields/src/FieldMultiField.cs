/*
 * Abstract base for a field made of sub-fields, where accepting or rejecting changes passes down
 * to each field in its private list.
 */
using System.Collections.Generic;

namespace Valmebex.Commands.Fields
{
    public abstract class FieldMultiField : FieldBase
    {
        private List<FieldBase> m_Fields = new List<FieldBase>();

        protected FieldMultiField()
        {
        }

        /// <summary>
        /// Accepts each sub-field in list order; the base value of this field is not touched here.
        /// </summary>
        protected override void OnAcceptChanges()
        {
            foreach (FieldBase field in m_Fields)
            {
                field.AcceptChanges();
            }
        }

        protected override void OnRejectChanges()
        {
            foreach (FieldBase field in m_Fields)
            {
                field.RejectChanges();
            }
        }
    }
}
