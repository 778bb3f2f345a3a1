using System;

namespace Valmebex.Utilities
{
    /// <summary>
    /// Enum helpers.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The member named by the text, ignoring case; the enum's default when none is.
        /// </summary>
        public static T FromString<T>(string text) where T : struct
        {
            T value;
            return Enum.TryParse(text == null ? "" : text.Trim(), true, out value) && Enum.IsDefined(typeof(T), value) ? value : default(T);
        }
    }
}
