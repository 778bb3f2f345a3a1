namespace Valmebex.Phocus.PhocusCore.Fields
{
    using System;

    /// <summary>
    /// Defines a field class. A Field is a object members that stores info and state. 
    /// </summary>
    /// <seealso cref="Valmebex.Phocus.PhocusCore.Fields.FieldBase"/>
    /// <typeparam name="T">Type of field. Can be Nullable.</typeparam>
    public abstract class Field<T> : FieldBase
    {
        /// <summary>
        /// Initializes an instance of the <see cref="Field{T}"/> class.
        /// </summary>
        public Field()
        {
        }

        /// <summary>
        /// Initializes an instance of the <see cref="Field{T}"/> class.
        /// </summary>
        /// <param name="validationCallback">Validation callback.</param>
        public Field(FieldValidationCallback validationCallback)
            : base(validationCallback)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value of this instance has changed.
        /// </summary>
        /// <value><c>true</c> if this instance has changed; otherwise, <c>false</c>.</value>
        public bool HasChanged { get; set; }

        /// <summary>
        /// Gets or sets the current value of this instance.
        /// </summary>
        /// <value>The value.</value>
        public new T Value
        {
            // Unboxing a null into a non-nullable value type would throw, so a null stored value
            // reads as default(T); for int that is 0.
            get
            {
                //If type is not nullable and value is null, returns the deafult value of that type
                return (!IsTypeNullable() && base.Value == null) ? default(T) : (T)base.Value;
            }

            set
            {
                // This goes through the base setter, so ValueChanging handlers can veto it.
                // HasChanged below is computed from what was actually stored.
                base.Value = value;

                // An equal value clears HasChanged. For reference or nullable types, null equals
                // only null.
                HasChanged = Value == null ? OriginalValue != null : !Value.Equals(OriginalValue);
            }
        }

        /// <summary>
        /// Gets the original value of this instance.
        /// </summary>
        /// <value>The original value.</value>
        public new T OriginalValue
        {
            get
            {
                //If type is not nullable and value is null, returns the deafult value of that type
                return (!IsTypeNullable() && base.OriginalValue == null) ? default(T) : (T)base.OriginalValue;
            }
        }

        /// <summary>
        /// Delegate of field value changed event
        /// </summary>
        /// <param name="sender">Object that generated the event</param>
        /// <param name="e">Event args</param>
        public new delegate void ValueChangedDelegate(object sender, ValueChangedEventsArgs<T> e);

        /// <summary>
        /// Delegate of field value changing event
        /// </summary>
        /// <param name="sender">Object that generated the event</param>
        /// <param name="e">Event args</param>
        public new delegate void ValueChangingDelegate(object sender, ValueChangingEventsArgs<T> e);

        /// <summary>
        /// Occurs on value changing. This event must be cancellable.
        /// </summary>
        public new event ValueChangingDelegate ValueChanging;

        /// <summary>
        /// Occurs on value changed.
        /// </summary>
        public new event ValueChangedDelegate ValueChanged;

        #region Helpers

        /// <summary>
        /// Determines whether the typeof(T) is a nullable or a reference type.
        /// </summary>
        /// <returns></returns>
        private bool IsTypeNullable()
        {
            // True for Nullable<> and for reference types: int gives false, int? and string give
            // true. Nullable<> needs its own check because it is itself a value type.
            Type t = typeof(T);
            return (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Nullable<>))) || !(t.IsEnum || t.IsPrimitive || t.IsValueType);
        }

        #endregion

        /// <summary>
        /// Determines if value has changed from the original value.
        /// </summary>
        /// <returns></returns>
        protected override bool OnHasChanges()
        {
            // Exactly one null counts as a change and both null as no change; otherwise Equals
            // decides.
            return Value == null ^ OriginalValue == null ? true : Value == null ? false : !Value.Equals(OriginalValue);
        }

        /// <summary>
        /// Called when value has changed, for every set operation.
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="isParsing">True if current operation is parsing</param>
        protected override void OnValueChanged(object newValue, object oldValue, bool isParsing)
        {
            // Runs only after the base class has stored the value and raised its untyped
            // ValueChanged event, so typed handlers see the new value.
            ValueChangedEventsArgs<T> e = new ValueChangedEventsArgs<T>(this, newValue, oldValue, isParsing);

            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// Called when value is going to changing, before the set operation.
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="isParsing">True if current operation is parsing</param>
        /// <returns>True if can continue with the set operation</returns>
        protected override bool OnValueChanging(object newValue, object oldValue, bool isParsing)
        {
            ValueChangingEventsArgs<T> e = new ValueChangingEventsArgs<T>(this, newValue, oldValue, isParsing);

            if (ValueChanging != null)
            {
                ValueChanging(this, e);
            }

            // Any handler may clear AllowChange. The base class combines this result with its own
            // untyped event before storing.
            return e.AllowChange;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <param name="getOriginalValue">if set to <c>true</c> [get original value]; otherwise, current value.</param>
        /// <returns></returns>
        public new T GetValue(bool getOriginalValue)
        {
            return  !getOriginalValue ? Value : OriginalValue;
        }

        /// <summary>
        /// Pops the last value from the backup collection and return it.
        /// </summary>
        /// <returns></returns>
        public new T PopBackup()
        {
            // The base returns null when the stack is empty, and casting null to a non-nullable
            // value type throws. Use TryPopBackup when the stack may be empty.
            return (T)base.PopBackup();
        }

        /// <summary>
        /// Pushes current value to the backup collection, and return it.
        /// </summary>
        /// <returns></returns>
        public new T PushBackup()
        {
            // The base pushes the raw stored object, so a null stored for a non-nullable T throws
            // here instead of reading as default(T).
            return (T)base.PushBackup();
        }

        /// <summary>
        /// Tries to pop the last value from the backup collection and return it.
        /// </summary>
        /// <param name="result">If no backup has been found, return the default value</param>
        /// <returns>True if backup value has been retrieved</returns>
        public bool TryPopBackup(out T result)
        {
            object o;
            bool r = base.TryPopBackup(out o);

            // An empty stack and a popped null both give default(T); only the return value tells
            // them apart.
            result = o == null ? default(T) : (T)o;

            return r;
        }

    }
}
