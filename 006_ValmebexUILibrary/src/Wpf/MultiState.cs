/*
 * XAML markup extensions that turn a string of characters into a list or array of nullable bools,
 * plus the list type they produce. Each '1' becomes true, each '0' false and any other character
 * null, so "10x" gives true, false, null. The array extension runs the list extension and copies
 * its result into an array. NullableBoolList compares element by element and prints itself in the
 * same notation inside quotes.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace Valmebex.UILibrary.Wpf
{
    [MarkupExtensionReturnType(typeof(NullableBoolList))]
    public class NullableBoolListExtension : MarkupExtension
    {
        private string m_Value = string.Empty;

        public NullableBoolListExtension(string value)
        {
            // The constructor argument replaces the empty default, so the string comes from the
            // XAML positional argument.
            m_Value = value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            NullableBoolList p_List = new NullableBoolList();
            // One element per character; an empty string yields an empty list.
            foreach (char c in m_Value)
            {
                switch (c)
                {
                    case '1':
                        p_List.Add(true);
                        break;
                    case '0':
                        p_List.Add(false);
                        break;
                    default:
                        p_List.Add(null);
                        break;
                }
            }
            return p_List;
        }
    }


    [MarkupExtensionReturnType(typeof(bool?[]))]
    public class NullableBoolArrayExtension : MarkupExtension
    {
        private string m_Value = string.Empty;

        public NullableBoolArrayExtension(string value)
        {
            m_Value = value;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var p_Extension = new NullableBoolListExtension(m_Value);
            // ToArray copies the list into a new array of the same length.
            return (p_Extension.ProvideValue(serviceProvider) as NullableBoolList).ToArray();
        }
    }

    public class NullableBoolList : List<bool?>
    {
        public override bool Equals(object obj)
        {
            if (obj is NullableBoolList)
            {
                NullableBoolList p_List = obj as NullableBoolList;

                // Lists of different length are unequal without any element being compared.
                if (this.Count != p_List.Count) return false;

                for (int i = 0; i < Count; i++)
                {
                    // Elements are compared pairwise with Extensions.EqualsIndeterminate, and the
                    // first mismatch ends the check.
                    if (!Extensions.EqualsIndeterminate(this[i], p_List[i])) return false;
                }

                return true;
            }
            // Any other object, including null or a plain List<bool?> with the same content, is
            // unequal.
            return false;
        }

        public override string ToString()
        {

            // Capacity is Count, although the two quotes add two more characters.
            StringBuilder p_SB = new StringBuilder(this.Count);
            p_SB.Append("'");
            for (int i = 0; i < Count; i++)
            {
                // HasValue separates null from false, since GetValueOrDefault gives false for
                // both; true, null, false prints as '1?0'.
                if(this[i].GetValueOrDefault() & this[i].HasValue) p_SB.Append("1");
                else if(!this[i].GetValueOrDefault() & this[i].HasValue) p_SB.Append("0");
                else p_SB.Append("?");
            }
            p_SB.Append("'");
            return p_SB.ToString();
        }
    }
}
