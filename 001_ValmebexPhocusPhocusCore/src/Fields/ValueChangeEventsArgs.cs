namespace Valmebex.Phocus.PhocusCore.Fields
{
    using System;

    /// <summary>
    /// Event data of a field's value changed event.
    /// </summary>
    /// <typeparam name="T">Type of the field's value.</typeparam>
    public class ValueChangedEventsArgs<T> : EventArgs
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ValueChangedEventsArgs{T}"/> class.
        /// </summary>
        /// <param name="field">Field whose value changed.</param>
        /// <param name="newValue">New value.</param>
        /// <param name="oldValue">Old value.</param>
        /// <param name="isParsing">True if the change comes from parsing.</param>
        public ValueChangedEventsArgs(FieldBase field, object newValue, object oldValue, bool isParsing)
        {
            Field = field;
            NewValue = newValue == null ? default(T) : (T)newValue;
            OldValue = oldValue == null ? default(T) : (T)oldValue;
            IsParsing = isParsing;
        }

        /// <summary>
        /// Gets the field whose value changed.
        /// </summary>
        public FieldBase Field { get; private set; }

        /// <summary>
        /// Gets the new value.
        /// </summary>
        public T NewValue { get; private set; }

        /// <summary>
        /// Gets the old value.
        /// </summary>
        public T OldValue { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the change comes from parsing.
        /// </summary>
        public bool IsParsing { get; private set; }
    }

    /// <summary>
    /// Event data of a field's value changing event; a handler may refuse the change.
    /// </summary>
    /// <typeparam name="T">Type of the field's value.</typeparam>
    public class ValueChangingEventsArgs<T> : ValueChangedEventsArgs<T>
    {
        /// <summary>
        /// Initializes an instance of the <see cref="ValueChangingEventsArgs{T}"/> class.
        /// </summary>
        public ValueChangingEventsArgs(FieldBase field, object newValue, object oldValue, bool isParsing)
            : base(field, newValue, oldValue, isParsing)
        {
            AllowChange = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the change may go ahead.
        /// </summary>
        public bool AllowChange { get; set; }
    }
}
