/*
 * Event data for a field being added to or removed from FieldCollection, where an add sets only
 * NewField and a removal sets only OldField.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldsChangedEventArgs : EventArgs
    {
        public FieldBase NewField { get; private set; }
        public FieldBase OldField { get; private set; }

        public FieldsChangedEventArgs(FieldBase newField, FieldBase oldField)
        {
            // The field that does not apply is passed as null, so handlers must read the property
            // that matches the event.
            NewField = newField;
            OldField = oldField;
        }
    }
}
