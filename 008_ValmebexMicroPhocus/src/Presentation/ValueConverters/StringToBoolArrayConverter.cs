/*
 * Passes values through unchanged toward the target and, going back, turns a string of flag
 * characters into a nullable bool array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace Valmebex.MicroPhocus.Presentation.ValueConverters
{
    /// <summary>
    /// <example><BindingList="{BindingPath=DataArray,Converter={StaticResource s2bConverter}}"/></example>
    /// </summary>
    public class StringToBoolArrayConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string BoolArrayInString = value as string;
            if (!string.IsNullOrEmpty(BoolArrayInString))
            {
                char[] CharArray = BoolArrayInString.ToCharArray();
                var BoolList = new List<bool?>();
                foreach(char chr in CharArray)
                {
                    // Each character maps to one element: '0' to false, '1' to true and anything
                    // else to null, so "10x" gives {true, false, null}.
                    if (chr =='0')
                    {
                        BoolList.Add(false);
                    }
                    else if (chr == '1')
                    {
                        BoolList.Add(true);
                    }
                    else
                    {
                        BoolList.Add(null);
                    }
                }
                return BoolList.ToArray();
            }
            // A null, empty or non-string value returns Binding.DoNothing, so the source property
            // is left as it was.
            return Binding.DoNothing;
        }
    }
}
