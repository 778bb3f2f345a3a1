using System.Collections.Generic;
using System.Text;
namespace Valmebex.Logger.DeltaSeries.Additions
{
    /// <summary>
    /// Class to contain escape sequences for strings in the logger.
    /// </summary>
    public static class EscapeSequence
    {
        /// <summary>
        /// string repesentation of Comma
        /// </summary>
        public const string Comma = "$,";

        /// <summary>
        /// string repesentation of a carriage return and a Line feed.
        /// </summary>
        public const string CarriageReturnLineFeed = "$>";

        /// <summary>
        /// string repesentation of a Dollar.
        /// </summary>
        public const string Dollar = "$$";

        /// <summary>
        /// string repesentation of a String Terminator. Most likely never used in communication. 
        /// </summary>
        public const string StringTerminator = "$0";

        /// <summary>
        /// string repesentation of a Comma, this is used in replacing commas temporarily in some parts of communication to stop them from being seen as separator bytes. 
        /// </summary>
        public const string CommaReplacement = "$*";

        /// <summary>
        /// The order matters when adding escapes. Removing escapes reads each sequence once, so "$$,"
        /// becomes "$,". Adding escapes replaces "$" first, so the dollars it adds are not doubled
        /// again.
        /// </summary>
        private static List<EscapeSequenceItem> LoggerEscapeSequences = new List<EscapeSequenceItem>() {
            new EscapeSequenceItem(Dollar, "$"),
            new EscapeSequenceItem(Comma, ","),
            new EscapeSequenceItem(CarriageReturnLineFeed, "\r\n"),
            new EscapeSequenceItem(StringTerminator, "\0")
        };

        /// <summary>
        /// Removes all escaped sequences from the parameter.
        /// </summary>
        /// <param name="a_strValue"></param>
        /// <returns></returns>
        public static string RemoveEscapedCharacters(string a_strValue)
        {
            // The string is read once from left to right, so the output of one pair is never
            // matched by a later pair.
            string m_strResult = a_strValue;
            StringBuilder m_sbResult = new StringBuilder();
            int i = 0;
            // Null input throws here, from the Length access.
            while (i < m_strResult.Length)
            {
                bool m_bMatched = false;
                foreach (var sequence in LoggerEscapeSequences)
                {
                    if (string.CompareOrdinal(m_strResult, i, sequence.Escaped, 0, sequence.Escaped.Length) == 0)
                    {
                        m_sbResult.Append(sequence.Viewable);
                        i += sequence.Escaped.Length;
                        m_bMatched = true;
                        break;
                    }
                }
                if (!m_bMatched)
                {
                    m_sbResult.Append(m_strResult[i]);
                    i++;
                }
            }
            return m_sbResult.ToString();
        }


        /// <summary>
        /// Put the escaped characters back in for sending.
        /// </summary>
        /// <param name="a_strValue"></param>
        /// <returns></returns>
        public static string AddEscapedCharacters(string a_strValue)
        {
            // Same list order: "$" is escaped before "," and "\r\n" add their own "$", which keeps
            // those added dollars from being doubled.
            string m_strResult = a_strValue;
            foreach (var sequence in LoggerEscapeSequences)
            {
                // A lone "\r" or "\n" is not escaped. Only the pair is.
                m_strResult = m_strResult.Replace(sequence.Viewable, sequence.Escaped);
            }
            return m_strResult;
        }

        /// <summary>
        /// Replaces commas in the string with a fake comma allowing the logger to ignore them.
        /// </summary>
        /// <param name="a_strValue">String to process the commas out of</param>
        /// <returns>An escaped string,</returns>
        public static string ChangeEscapedCommaToFakeComma(string a_strValue)
        {
            // Acts only on already escaped commas ("$,"). Bare commas are left as separators.
            return a_strValue.Replace(Comma, CommaReplacement);
        }

        /// <summary>
        /// Replaces fake commas back to escaped commas. 
        /// </summary>
        /// <param name="a_strValue">String to process the false commas out of</param>
        /// <returns>A Comma escaped string</returns>
        public static string ChangeFakeCommaToEscapedComma(string a_strValue)
        {
            // Reverses ChangeEscapedCommaToFakeComma. A literal "$*" in the text also becomes
            // "$,".
            return a_strValue.Replace(CommaReplacement, Comma);
        }
    }

    /// <summary>
    /// Contains the escaped -> viewable etc and the codes.
    /// </summary>
    public class EscapeSequenceItem
    {
        /// <summary>
        /// Gets the viewable value.
        /// </summary>
        public string Viewable { get { return m_strViewable; } }

        /// <summary>
        /// Gets the escaped value.
        /// </summary>
        public string Escaped { get { return m_strEscaped; } }

        /// <summary>
        /// Defaults are empty strings, but the only constructor always sets both fields.
        /// </summary>
        string m_strEscaped = string.Empty;
        string m_strViewable = string.Empty;

        /// <summary>
        /// Sets up a new item with a pair of sequences for processing.
        /// </summary>
        /// <param name="a_strEscaped">Escaped sequence of characters.</param>
        /// <param name="a_strViewable">Real Value</param>
        public EscapeSequenceItem(string a_strEscaped, string a_strViewable)
        {
            // A pair maps the escaped form to the viewable text. An empty Escaped value would make
            // Replace throw.
            m_strEscaped = a_strEscaped;
            m_strViewable = a_strViewable;
        }
    }
}
