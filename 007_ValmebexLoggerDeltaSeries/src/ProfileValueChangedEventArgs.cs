/*
 * Event data for a changed profile entry, giving its index and new value, both fixed at
 * construction.
 */
using System;

namespace Valmebex.Logger.DeltaSeries
{
    public class ProfileValueChangedEventArgs : EventArgs
    {
        public int Index { get; private set; }
        public double NewValue { get; private set; }
       
        public ProfileValueChangedEventArgs(int index, double newValue)
        {
            Index = index;
            NewValue = newValue;
        }
    }
}
