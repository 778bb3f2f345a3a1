/*
 * ArrayList of logging function configurations; Add returns the new entry's index, as
 * ArrayList.Add does.
 */
using System;

namespace DalleRex.CommonData
{
    public class LoggingFunctionConfigList : System.Collections.ArrayList
    {
        public new int Add(LoggingFunctionConfig objLoggingFunctionConfig)
        {
            return base.Add(objLoggingFunctionConfig);
        }

        public new void Remove(int iIndex)
        {
            if (iIndex > Count - 1 || iIndex < 0)
                throw new IndexOutOfRangeException();
            RemoveAt(iIndex);
        }

        /// <summary>
        /// Other types can still get in through Insert or an ArrayList reference, and casting them
        /// here throws InvalidCastException.
        /// </summary>
        public LoggingFunctionConfig Item(int iIndex)
        {
            return (LoggingFunctionConfig)this[iIndex];
        }
    }
}
