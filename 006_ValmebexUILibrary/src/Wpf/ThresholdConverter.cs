using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    /// <summary>
    /// Derive or copy this class to change converter behavior.  Assign and array of ThresholdObjects to this class to perform
    /// special conversion:  For example, to set a color based on specific ranges.
    /// </summary>
    public class ThresholdConverter : IValueConverter
    {
        private Threshold[] m_Thresholds = new Threshold[0];
        public Threshold[] Thresholds
        {
            get { return m_Thresholds; }
            set { m_Thresholds = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A converter with no thresholds throws on every conversion.
            if (Thresholds.Length > 0)
            {
                // Convert the source value.
                double sourceValue = 0;
                try
                {
                    sourceValue = System.Convert.ToDouble(value);
                }
                catch
                {
                    throw new Exception("Value was not a number.");
                }

                // Sort the threshold objects.
                List<Threshold> objs = new List<Threshold>(m_Thresholds);
                // Sorting a copy keeps the assigned array in its original order.
                objs.Sort(SortThresholds);

                // Match the value with a threshold object.
                Threshold thresh = null;
                foreach (Threshold obj in objs)
                {
                    // The comparison is strict, so a value equal to a bound falls into the next
                    // band. With bounds 10 and 50, 9.9 matches the first, 10 matches the second,
                    // and 50 or more matches none, leaving thresh null.
                    if (obj.UpperBound > sourceValue)
                    {
                        thresh = obj;
                        break;
                    }
                }

                // Convert the matched value to a UI type.  Generally a Color. A value that no
                // threshold matches gives no value, so the binding falls back.
                if (thresh == null)
                    return DependencyProperty.UnsetValue;
                return thresh.Value;
            }
            else
                throw new Exception("ThresholdConverter must have a collection of thresholds.");  
        }

        /// <summary>
        /// Cannot convert back.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sorts ascending by UpperBound. List.Sort is unstable, so thresholds with equal bounds
        /// can come out in any order.
        /// </summary>
        private int SortThresholds(Threshold a, Threshold b)
        {
            if (a.UpperBound > b.UpperBound)
                return 1;
            else if (a.UpperBound < b.UpperBound)
                return -1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Value is chosen for a source below UpperBound and at or above the next lower bound.
    /// </summary>
    public class Threshold
    {
        public object Value { get; set; }
        public double UpperBound { get; set; }
    }
}
