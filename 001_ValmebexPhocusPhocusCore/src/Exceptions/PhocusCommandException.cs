namespace Valmebex.Phocus.PhocusCore.Exceptions
{
    using System;
    
    /// <summary>
    /// Exception notifying an error on PhocusCommand
    /// </summary>
    public class PhocusCommandException: Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PhocusCommandException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public PhocusCommandException(string message = "", Exception innerException = null) : base(message, innerException)
        {

        }
    }
}
