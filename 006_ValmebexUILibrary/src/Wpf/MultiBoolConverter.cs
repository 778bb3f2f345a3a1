/*
 * Combines several bound values into one bool for a multi-binding. Convert keeps only the bool
 * inputs, applies the AND, OR or XOR chosen by Operation, then flips the result when Not is set.
 * ConvertBack hands the same bool to every source.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using System.Globalization;

namespace Valmebex.UILibrary.Wpf
{
    public class MultiBoolConverter : IMultiValueConverter
    {
        public enum Operator
        {
            AND,
            OR,
            XOR
        }

        private Operator _Operation;
		public Operator Operation
		{
			get { return _Operation; }
			set { _Operation = value; }
		}

        private bool _Not;
		public bool Not
		{
			get { return _Not; }
			set { _Not = value; }
		}

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty input returns false directly, without Not applied.
            if (values.Length == 0)
                return false;

            List<bool?> vals = new List<bool?>();
            // Stays false for an Operation outside the three cases.
            bool result = false;

            foreach(object val in values)
            {
                // A boxed null matches neither test, so nulls are dropped along with values that
                // are not bools. If every input is dropped, AND gives true and OR and XOR give
                // false.
                if (val is bool? || val is bool)
                {
                    vals.Add((bool?)val);
                }
                // Else not a bool type so don't add it.
            }

            switch (Operation)
            {
                case Operator.AND:
                    result = AndOperation(vals);
                    break;
                case Operator.OR:
                    result = OrOperation(vals);
                    break;
                case Operator.XOR:
                    result = XorOperation(vals);
                    break;
                default:
                    break;
            }

            // Returns true < result xor Not > results.
            return result ^ Not;
        }

        /// <summary>
        /// Sets all possible output to the same value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            List<object> vals = new List<object>();
            // One entry per target type: the incoming value when it is a bool, otherwise false.
            foreach (Type type in targetTypes)
            {
                if (value is bool)
                {
                    vals.Add(value);
                }
                else
                    vals.Add(false);
            }
            return vals.ToArray();
        }

        private bool AndOperation(List<bool?> values)
        {
            foreach (bool? boolValue in values)
            {
                if (boolValue == false)
                    return false;
            }
            return true;
        }

        private bool OrOperation(List<bool?> values)
        {
            foreach (bool? boolValue in values)
            {
                if (boolValue == true)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when exactly one input is true, which is not parity: true, true, true gives
        /// false here, and no true input also gives false.
        /// </summary>
        private bool XorOperation(List<bool?> values)
        {
            bool hadOne = false;
            foreach (bool? boolValue in values)
            {
                if (boolValue == true)
                {
                    if (hadOne)
                        return false;
                    else
                        hadOne = true;
                }
            }
            return hadOne;
        }
    }
}
