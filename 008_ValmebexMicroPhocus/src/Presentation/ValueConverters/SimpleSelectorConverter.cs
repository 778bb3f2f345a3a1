using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Data;

// An extremely simple data template selector that selects the corresponding data template 
// based on the exact value.

namespace Valmebex.MicroPhocus.Presentation.ValueConverters
{
    public class SimpleSelectorConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a value indicating whether selection keys that are strings treat the value as
        /// a regular expression pattern when finding a match.
        /// </summary>
        public bool MatchStringsAsRegex { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter is IEnumerable<SelectorPair>)
            {
                // Duplicate keys collapse to the first pair with that key. The dictionary value is
                // the Selection of that pair, so the matching Selection is what gets returned. A null Key
                // throws when the dictionary is built.
                var selectionDictionary = (parameter as IEnumerable<SelectorPair>)
                    .GroupBy(p => p.Key)
                    .ToDictionary(p => p.Key, p => p.First().Selection);

                // Regex keys are tried in dictionary order and the first match wins. An unanchored
                // pattern matches anywhere in the string, so "a" matches "bad".
                if (MatchStringsAsRegex && value as string != null)
                {
                    // attempt match using regex patterns
                    var regexKey = selectionDictionary.Keys
                        .OfType<string>()
                        .FirstOrDefault(p => MatchRegex(p, value as string));
                    // When no pattern matches, the code falls through to exact lookup. That lookup
                    // throws KeyNotFoundException for an unknown value and ArgumentNullException
                    // for null.
                    if (regexKey != null)
                        return selectionDictionary[regexKey];
                }

                // attempt direct lookup
                return selectionDictionary[value];
            }
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// An invalid pattern makes Regex.IsMatch throw ArgumentException.
        /// </summary>
        public bool MatchRegex(string pattern, string value)
        {
            return Regex.IsMatch(value, pattern);
        }
    }

    /// <summary>
    /// Keys are compared with Equals, so a boxed 1 and the string "1" are different keys.
    /// </summary>
    public class SelectorPair
    {
        public object Key { get; set; }
        public object Selection { get; set; }
    }
}
