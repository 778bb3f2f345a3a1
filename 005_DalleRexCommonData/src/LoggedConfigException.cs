using System;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Exception thrown when an error occurs related to logger data.
    /// </summary>
    public class LoggedConfigException : ApplicationException
    {
        /// <summary>
        /// Create an instance of this exception.
        /// </summary>
        /// <param name="strMessage">Error text.</param>
        public LoggedConfigException(string strMessage) : base(strMessage)
        {}

        /// <summary>
        /// Create an instance of this exception.
        /// </summary>
        /// <param name="strMessage">Error text.</param>
        /// <param name="innerException">Inner exception.</param>
        public LoggedConfigException(string strMessage, Exception innerException) : base(strMessage, innerException)
        { }
    
    }
}
