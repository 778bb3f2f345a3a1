namespace Valmebex.Phocus.PhocusCore.Fields
{
    /// <summary>
    /// Represents validation arguments
    /// </summary>
    public class FieldValidationArgs
    {
        /// <summary>
        /// Gets the new value.
        /// </summary>
        /// <value>The new value.</value>
        public object NewValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldValidationArgs"/> class.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        public FieldValidationArgs(object newValue)
        {
            // Set only here; the private setter keeps the candidate value fixed while the callback
            // inspects it.
            NewValue = newValue;
        }
    }
}
