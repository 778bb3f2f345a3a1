using System;

namespace DalleRex.CommonData
{
    /// <summary>
    /// Exception for when no recent data is found.
    /// </summary>
    public class EDNoDataFoundException : ApplicationException
    {
        /// <summary>
        /// Exception for when no data is found.
        /// </summary>
        /// <param name="strSiteName">Name of the site where data was not found.</param>
        /// <param name="strErrorMessage">Error message describing where the data was not found.</param>
        public EDNoDataFoundException(string strSiteName, string strErrorMessage)
            : base(string.Format("{0} {1}", strSiteName, strErrorMessage)) { 
        }

        /// <summary>
        /// Same message format as the two-argument constructor, keeping the cause as
        /// InnerException.
        /// </summary>
        public EDNoDataFoundException(string strSiteName, string strErrorMessage, Exception innerException)
            : base(string.Format("{0} {1}", strSiteName, strErrorMessage), innerException)
        { 
        }
    }
}
