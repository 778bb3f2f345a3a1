/*
 * ArrayList of channel configurations with a typed add, removal by index with a bounds check, and
 * a casting accessor.
 */
using System;
using System.Collections;

namespace DalleRex.CommonData
{
    public class ChannelConfigList : System.Collections.ArrayList
    {
        /// <summary>
        /// Accepts any object, so Item can later throw InvalidCastException on an entry that is not
        /// a ChannelConfig.
        /// </summary>
        public new void Add(object item)
        {
            base.Add(item);
        }

        public new int Add(ChannelConfig objChannelConfig)
        {
            return base.Add(objChannelConfig);
        }

        /// <summary>
        /// An int argument binds here, so it removes by position, not by value.
        /// </summary>
        public new void Remove(int iIndex)
        {
            if (iIndex > Count - 1 || iIndex < 0)
                throw new IndexOutOfRangeException();
            RemoveAt(iIndex);
        }

        public ChannelConfig Item(int iIndex)
        {
            return (ChannelConfig)this[iIndex];
        }

    }
}
