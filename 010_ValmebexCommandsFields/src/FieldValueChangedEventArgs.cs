/*
 * Event data for a field value change, carrying the field and its new and old values as object.
 * FieldCollection creates it when relaying a field's ValueChanged.
 */
using System;

namespace Valmebex.Commands.Fields
{
    public class FieldValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The setters are private, so the values are fixed once the constructor has run.
        /// </summary>
        public FieldBase ChangedField { get; private set; }
        public object NewValue { get; private set; }
        public object OldValue { get; private set; }

        public FieldValueChangedEventArgs(FieldBase changedField, object newValue, object oldValue)
        {
            ChangedField = changedField;
            NewValue = newValue;
            OldValue = oldValue;
        }
    }
}
