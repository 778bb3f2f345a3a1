/*
 * ArrayList of event configurations with a typed add, removal by index with a bounds check, and a
 * casting accessor.
 */
using System;

namespace DalleRex.CommonData
{
    public class EventConfigList : System.Collections.ArrayList
    {
        public new int Add(EventConfig objEventConfig)
        {
            return base.Add(objEventConfig);
        }

        /// <summary>
        /// An index below zero, or equal to Count or above it, throws IndexOutOfRangeException
        /// before RemoveAt runs.
        /// </summary>
        public new void Remove(int iIndex)
        {
            if (iIndex > Count - 1 || iIndex < 0)
                throw new IndexOutOfRangeException();
            RemoveAt(iIndex);
        }

        public EventConfig Item(int iIndex)
        {
            return (EventConfig)this[iIndex];
        }
    }
}
