/*
 * Holds binding converters built on equality tests. NotValueConverter compares a value with the
 * parameter. EnumToBoolConverter checks whether an enum value is one of the members given in the
 * parameter, and EnumToVisibilityConverter runs that check and maps the result through WPF's
 * BooleanToVisibilityConverter. The first three converters have a Not flag that inverts the match.
 * DecimalToIntConverter truncates a decimal to an int and converts back using the binding culture.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;

namespace Valmebex.UILibrary.Wpf
{
    public class NotValueConverter : IValueConverter
    {
        private bool _Not;
        public bool Not
        {
            get { return _Not; }
            set { _Not = value; }
        }

        #region IValueConverter Members


        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // Values of different runtime types are never compared; UnsetValue makes the binding
            // use its fallback or default value instead of false.
            if (value.GetType() == parameter.GetType())
            {
                // XOR with Not: value 3 with parameter 3 gives true, or false when Not is set.
                return Not ^ value.Equals(parameter);
            }
                return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(Enum), typeof(Visibility))]
    public class EnumToVisibilityConverter : IValueConverter
    {
        private bool m_Not = false;
        public bool Not
        {
            get
            {
                return m_Not;
            }
            set
            {
                m_Not = value;
            }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A fresh EnumToBoolConverter carrying the same Not flag does the test, so the
            // inversion is applied once, before the visibility mapping.
            EnumToBoolConverter converter = new EnumToBoolConverter();
            converter.Not = m_Not;
            bool b = (bool)converter.Convert(value, typeof(Enum), parameter, culture);
            var converter2 = new System.Windows.Controls.BooleanToVisibilityConverter();
            // True maps to Visible and false to Collapsed, so an inverted match collapses the
            // element.
            return (Visibility)converter2.Convert(b, typeof(bool), null, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    [ValueConversion(typeof(Enum), typeof(bool))]
    public class EnumToBoolConverter : IValueConverter
    {
        private bool m_Not = false;
        public bool Not
        {
            get
            {
                return m_Not;
            }
            set
            {
                m_Not = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool found = false;
            if(value is Enum)
            {
                if(parameter is string)
                {
                    // Parameter text such as "Red,Blue" is split on commas and each name is parsed
                    // against the value's own enum type; a name that is not a member makes
                    // Enum.Parse throw.
                    string[] items = (parameter as string).Split(',');
                    foreach(string item in items)
                    {
                        object o = Enum.Parse(value.GetType(), item);
                        // Stops at the first matching member.
                        if(o.Equals(value))
                        {
                            found = true;
                            break;
                        }

                    }
                }
                // A parameter holding enum values is checked by plain equality, with no name
                // parsing.
                if(parameter is IEnumerable<Enum>)
                {
                    List<Enum> enums = new List<Enum>(parameter as IEnumerable<Enum>);
                    foreach(Enum item in enums)
                    {
                        if(item.Equals(value))
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }
            // A non-enum value or any other parameter kind leaves found false, so the result is
            // just Not.
            return found ^ m_Not;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A false value yields null rather than a member, so only a true value writes the
            // parameter's member back.
            if(value is bool && ((bool)value) == false) return null;
            string sParam = parameter as string;
            // With no string parameter there is no member to return, so the binding gets
            // UnsetValue.
            if(sParam == null) return DependencyProperty.UnsetValue;
            try
            {
                // The whole parameter is parsed into targetType; for a comma list Enum.Parse
                // combines the names as flags rather than picking one.
                return Enum.Parse(targetType, sParam);
            }
            catch
            {
                // Any parse failure returns false, not UnsetValue.
                return false;
            }
        }
    }

    [ValueConversion(typeof(decimal), typeof(int))]
    public class DecimalToIntConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes, so the source must hold a boxed decimal.
            decimal valueToConvert = (decimal)value;
            // The explicit cast truncates toward zero: 3.9 becomes 3 and -3.9 becomes -3; values
            // outside the Int32 range throw OverflowException.
            int result = (int)valueToConvert;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding culture is applied, so the text "1,5" reads as 1.5 under a culture with
            // a decimal comma.
            return System.Convert.ToDecimal(value, culture);
        }

        #endregion
    }
}
