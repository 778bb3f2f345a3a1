/*
 * Converts between a Nullable<bool>[] and a NullableBoolList in both directions, adding each
 * element in array order, null entries included. A null input passes through as null. Any other
 * input type throws NotSupportedException with Source set to this converter's ToString().
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    public class NullableBoolListToArrayConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            // If there is no value to convert, supply a value for the target.
            if (value == null)
                return null;

            if (value is Nullable<bool>[])
            {
                NullableBoolList list = new NullableBoolList();
                Nullable<bool>[] array = value as Nullable<bool>[];
                foreach (Nullable<bool> b in array)
                {
                    list.Add(b);
                }
                return list;
            }
            else
                throw new NotSupportedException("Expecting Nullable<Boolean>[]")
                { Source = this.ToString() };
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter,
            CultureInfo culture)
        {
            if (value == null)
                return null;

            if (value is NullableBoolList)
            {
                NullableBoolList list = value as NullableBoolList;
                // The list is copied into a List<bool?> and then into a new array, so the returned
                // array is separate from the bound list.
                List<Nullable<bool>> array = new List<Nullable<bool>>(list);
                return array.ToArray();
            }
            else
                throw new NotSupportedException("Expecting a NullableBoolList")
                { Source = this.ToString() };
        }
    }
}
