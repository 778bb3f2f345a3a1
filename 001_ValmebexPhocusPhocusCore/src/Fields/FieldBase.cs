namespace Valmebex.Phocus.PhocusCore.Fields
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// Defines a field class. A Field is a object members that stores info and state. 
    /// </summary>
    /// <seealso cref="Valmebex.Phocus.PhocusCore.Fields.FieldBase"/>
    public abstract class FieldBase : INotifyPropertyChanged, IXmlSerializable
    {
        /// <summary>
        /// The original value
        /// </summary>
        private object originalvalue;

        /// <summary>
        /// The current value
        /// </summary>
        private object currentValue;

        /// <summary>
        /// The validation callback
        /// </summary>
        private FieldValidationCallback m_ValidationCallback;

        /// <summary>
        /// The m_ is parsing
        /// </summary>
        private bool m_IsParsing;

        /// <summary>
        /// The m_ lock object
        /// </summary>
        private Object m_LockObject;

        /// <summary>
        /// The m_ break on change
        /// </summary>
        private bool m_BreakOnChange;

        /// <summary>
        /// The m_ backup values
        /// </summary>
        private Stack<object> m_BackupValues = new Stack<object>();

        /// <summary>
        /// The set value lock
        /// </summary>
        private object setValueLock = new object();

        /// <summary>
        /// Delegate of value changed event.
        /// </summary>
        /// <param name="sender">Object that generated the event</param>
        /// <param name="e">Event arguments</param>
        public delegate void ValueChangedDelegate(object sender, ValueChangedEventsArgs<object> e);

        /// <summary>
        /// Delegate of value changing event.
        /// </summary>
        /// <param name="sender">Object that generated the event</param>
        /// <param name="e">Event arguments</param>
        public delegate void ValueChangingDelegate(object sender, ValueChangingEventsArgs<object> e);

        /// <summary>
        /// Occurs on property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a value indicating whether the value of the field changed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is changed; otherwise, <c>false</c>.
        /// </value>
        public bool? ForceChangedState { get; set; }

        /// <summary>
        /// Gets or sets the original value.
        /// </summary>
        /// <value>The original value.</value>
        public object OriginalValue
        {
            get
            {
                return this.originalvalue;
            }

            set
            {
                this.originalvalue = value;
                // Only OriginalValue is notified here; no IsChanged notification follows, even
                // though IsChanged may now differ.
                this.NotifyPropertyChanged("OriginalValue");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the value of this instance has changed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has changed; otherwise, <c>false</c>.
        /// </value>
        public bool IsChanged
        {
            // A non-null ForceChangedState overrides the computed comparison, in either direction.
            get { return this.ForceChangedState == null ? this.OnHasChanges() : this.ForceChangedState.Value; }
        }

        /// <summary>
        /// Gets or sets the field priority.
        /// </summary>
        /// <value>The priority.</value>
        public FieldPriority Priority { get; set; }

        /// <summary>
        /// Gets or sets the current value of the field.
        /// </summary>
        /// <value>The value.</value>
        public object Value
        {
            get
            {
                return currentValue;
            }
            set
            {
                // Always takes the cancellable path, because ignoreEventCancellation is false
                // here.
                SetValue(value, false);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the value of this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Occurs on value changing. This event is raied before the set operation.
        /// </summary>
        public event ValueChangingDelegate ValueChanging;
        
        /// <summary>
        /// Occurs on value changed. This event is raied after the set operation.
        /// </summary>
        public event ValueChangedDelegate ValueChanged;

        /// <summary>
        /// Called when accepting changes.
        /// </summary>
        protected virtual void OnAcceptChanges()
        {
        }

        /// <summary>
        /// Called when rejecting changes.
        /// </summary>
        protected virtual void OnRejectChanges()
        {

        }

        /// <summary>
        /// Determines if value has changed from the original value.
        /// </summary>
        /// <returns></returns>
        protected abstract bool OnHasChanges();

        /// <summary>
        /// Converts current values to a string values to use in Phocus.
        /// </summary>
        /// <returns>String value</returns>
        protected abstract string OnToString();

        /// <summary>
        /// Parse the specified STR field from Phocus.
        /// </summary>
        /// <param name="strField">Phocus field</param>
        /// <returns>True if parsing was succesful</returns>
        protected abstract bool OnParse(string strField);

        /// <summary>
        /// Called when value has changed, for every set operation.
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="isParsing">True if current operation is parsing</param>
        protected abstract void OnValueChanged(object newValue, object oldValue, bool isParsing);

        /// <summary>
        /// Called when value is going to changing, before the set operation.
        /// </summary>
        /// <param name="newValue">New value</param>
        /// <param name="oldValue">Old value</param>
        /// <param name="isParsing">True if current operation is parsing</param>
        /// <returns>True if can continue with the set operation</returns>
        protected abstract bool OnValueChanging(object newValue, object oldValue, bool isParsing);

        /// <summary>
        /// Initializes an instance of the <see cref="FieldBase"/> class.
        /// </summary>
        public FieldBase()
        {

        }

        /// <summary>
        /// Initializes an instance of the <see cref="FieldBase"/> class.
        /// </summary>
        /// <param name="validationCallback">Validation callback.</param>
        public FieldBase(FieldValidationCallback validationCallback)
            : this()
        {
            // Without a callback, IsValid is never assigned and stays false.
            this.m_ValidationCallback = validationCallback;
        }

        /// <summary>
        /// Accepts changes. The original value will be copied with the current value.
        /// </summary>
        public void AcceptChanges()
        {
            // Copies the raw current value without raising value events. The OriginalValue setter
            // raises its own property notification.
            this.OriginalValue = this.currentValue;
            this.OnAcceptChanges();
        }

        /// <summary>
        /// Gets the value as an object.
        /// </summary>
        /// <param name="getOriginalValue">if set to <c>true</c> [get original value]; otherwise, current value.</param>
        /// <returns></returns>
        public object GetValue(bool getOriginalValue)
        {
            return  !getOriginalValue ? this.Value : this.OriginalValue;
        }

        /// <summary>
        /// Rejects changes. The original value will be move to the current value.
        /// </summary>
        public void RejectChanges()
        {
            // Writes the field directly, so no changing or changed events fire, no Value
            // notification or validation runs, and the restore cannot be vetoed.
            this.currentValue = this.originalvalue;
            this.OnRejectChanges();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return ToString(false);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance, specifing format.
        /// </summary>
        /// <param name="changesOnly">if set to <c>true</c> returns the string only if has changed.</param>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public string ToString(bool changesOnly)
        {
            // With changesOnly, an unchanged field yields an empty string. IsChanged honours
            // ForceChangedState here.
            return (this.IsChanged || !changesOnly) ? this.OnToString() : String.Empty;
        }

        /// <summary>
        /// Parses the specified STR field.
        /// </summary>
        /// <param name="strField">The field from Phocus.</param>
        /// <returns>True if parsing was successful.</returns>
        public bool Parse (string strField)
        {
            // SetValue reads this flag, so events raised while OnParse assigns values report
            // isParsing as true.
            this.m_IsParsing = true;

            bool b = this.OnParse(strField);

            this.m_IsParsing = false;

            return b;
        }

        /// <summary>
        /// Pushes current value to the backup collection, and return it.
        /// </summary>
        /// <returns></returns>
        public virtual object PushBackup()
        {
            // The raw stored object is pushed, null included, and Peek returns that same entry.
            m_BackupValues.Push(this.Value);
            return m_BackupValues.Peek();
        }
        
        /// <summary>
        /// Pops the last value from the backup collection and return it.
        /// </summary>
        /// <returns></returns>
        public virtual object PopBackup()
        {
            if (m_BackupValues.Count > 0)
            {
                return m_BackupValues.Pop();
            }

            // An empty stack also gives null, which cannot be told apart from a popped null;
            // TryPopBackup reports which case it was.
            return null;
        }

        /// <summary>
        /// Tries to pop the last value from the backup collection and return it.
        /// </summary>
        /// <param name="result">If no backup has been found, return null</param>
        /// <returns>True if backup value has been retrieved</returns>
        public virtual bool TryPopBackup(out object result)
        {
            result = null;

            // Checked before popping so that the return value, not the result, signals an empty
            // stack.
            if (m_BackupValues.Count > 0)
            {
                result = PopBackup();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the value to the specified value.
        /// </summary>
        /// <param name="newValue">New value.</param>
        /// <param name="ignoreEventCancellation">if set to <c>true</c> [ignore event cancellation].</param>
        private void SetValue(object newValue, bool ignoreEventCancellation)
        {
            // Captured before the write so the events can report the previous value.
            object oldValue = this.currentValue;

            bool changeValue = false;

            //If both aren't null, and are not equal, set changeValue true
            if (this.Value != null && newValue != null)
            {
                // This uses equality, not reference identity: a boxed 5 replacing another boxed 5
                // counts as no change.
                if (!newValue.Equals(this.Value))
                {
                    changeValue = true;
                }
            }
            else if (this.Value == null ^ newValue == null) //IF not both null, and only one of them is null , changeValue = true
            {
                // Exactly one null is a change. Both null falls through with changeValue false, so
                // an equal assignment raises no events, validation or notifications.
                changeValue = true;
            }

            // The changing hooks are called before ignoreEventCancellation is tested, so they
            // always run; the flag only overrides their veto.
            if (changeValue)
            {
                //Checks event cancellation
                if (ValueChangingInternal(newValue, oldValue, this.m_IsParsing) || ignoreEventCancellation)
                {
                    //Granble the value setting
                    lock (this.setValueLock)
                    {
                        // Only the write is under setValueLock; events, validation and
                        // notifications run outside it.
                        this.currentValue = newValue;
                    }

                    // Raised after the write so handlers read the new value through Value.
                    ValueChangedInternal(newValue, oldValue);

                    //Notfies that value has changed
                    NotifyPropertyChanged("Value");
                }

                //Checks field validation
                if (m_ValidationCallback != null)
                {
                    // Runs for every detected change, vetoed or not, and receives the candidate
                    // value rather than the stored one.
                    this.IsValid = m_ValidationCallback(this, new FieldValidationArgs(newValue));
                }

                //Notifes IsChanged property, as its state may have changed either way
                NotifyPropertyChanged("IsChanged");
            }
        }

        /// <summary>
        /// Valeus the changed internal.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="oldValue">The old value.</param>
        private void ValueChangedInternal(object newValue, object oldValue)
        {
            if (ValueChanged != null)
            {
                // The untyped event fires first, then the OnValueChanged hook, which in Field<T>
                // raises the typed event.
                ValueChanged(this, new ValueChangedEventsArgs<object>(this, newValue, oldValue, this.m_IsParsing));
            }
            
            OnValueChanged(newValue, oldValue, this.m_IsParsing);
        }

        /// <summary>
        /// Valeus the changing internal.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="isParsing">if set to <c>true</c> [is parsing].</param>
        /// <returns></returns>
        private bool ValueChangingInternal(object newValue, object oldValue, bool isParsing)
        {
            // The hook runs first, and the untyped event is still raised even if the hook refused.
            // Both must allow the change.
            bool allowChange = OnValueChanging(newValue, oldValue, isParsing);

            ValueChangingEventsArgs<object> e = new ValueChangingEventsArgs<object>(this, newValue, oldValue, isParsing);

            if (ValueChanging != null)
            {
                ValueChanging(this, e);
            }

            return allowChange && e.AllowChange;
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns null
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetSchema()
        {
            // IXmlSerializable expects null here; the element carries plain text.
            return null;
        }

        /// <summary>
        /// Reads the XML. Parses the value.
        /// </summary>
        /// <param name="reader">The reader.</param>
        public void ReadXml(XmlReader reader)
        {
            // Reads the text and moves past the end tag, leaving the reader after this element as
            // XmlSerializer expects.
            string s = reader.ReadElementContentAsString();

            this.Parse(s);
        }

        /// <summary>
        /// Writes the XML. Writes the string as element text.
        /// </summary>
        /// <param name="writer">The writer.</param>
        public void WriteXml(XmlWriter writer)
        {
            // The text is written escaped as element content; ReadXml receives it back as the
            // element text.
            writer.WriteString(this.ToString(false));
        }
    }
}
