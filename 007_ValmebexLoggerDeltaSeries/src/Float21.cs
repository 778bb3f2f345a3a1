/*
 * Converts the logger's packed 21-bit float between its three wire forms (three low-first bytes,
 * six hex characters, three 7-bit characters) and a .NET float. Every reader ends in the private
 * constructor, which keeps only the low 21 bits. ToString(Float21DataType) re-encodes that raw
 * value, the explicit float operator decodes it, and each IConvertible member goes through that
 * float. Equality and hashing use the raw bits, not the decoded value.
 */
using System;
using System.Globalization;
using DalleRex.CommonData;

namespace Valmebex.Logger.DeltaSeries
{
    /// <summary>
    /// The logger's 21-bit float: bit 20 the sign, bits 14-19 the exponent (31 is 2^0), bits 0-13
    /// the mantissa. Exponent 0 holds small values scaled by 2^-44; exponent 63 means overflow
    /// (mantissa 0) or no value.
    /// </summary>
    public struct Float21 : IConvertible
    {
        /// <summary>
        /// Raw encoding, never above 0x1FFFFF; 1.0 is 0x07C000 (exponent 31, mantissa 0).
        /// </summary>
        private readonly uint m_Raw;

        private Float21(uint raw)
        {
            // The mask drops the top three bits of the third byte, so FromBytes and FromHex ignore
            // them.
            m_Raw = raw & 0x1FFFFF;
        }

        /// <summary>
        /// Reads the value from its first three bytes, low byte first.
        /// </summary>
        public static Float21 FromBytes(byte[] bytes)
        {
            // Needs at least three bytes; any after the third are ignored.
            return new Float21((uint)(bytes[0] | (bytes[1] << 8) | (bytes[2] << 16)));
        }

        /// <summary>
        /// Reads the value from 6 hex characters, low byte first ("0040B0" is 0xB04000).
        /// </summary>
        public static Float21 FromHex(string hex)
        {
            if (hex == null || hex.Length != 6)
                throw new FormatException("A Float21 needs 6 hex characters");

            // Hex pairs in text order become bytes 0-2, so 1.0 is "00C007"; byte.Parse throws
            // FormatException on a non-hex pair.
            byte[] bytes = new byte[3];
            for (int i = 0; i < 3; i++)
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return FromBytes(bytes);
        }

        /// <summary>
        /// Reads the value from 3 characters of 7 bits each, low bits first. 0-63 are sent as
        /// '0' (48) upwards, 64-127 as character 176 upwards, so no separator is ever sent.
        /// </summary>
        public static Float21 FromASCII(string text)
        {
            if (text == null || text.Length != 3)
                throw new FormatException("A Float21 needs 3 characters");

            uint raw = 0;
            // Walks from the last character down, shifting 7 bits each time, so text[0] ends up in
            // bits 0-6; "00O" gives 31<<14 = 0x07C000, which is 1.0.
            for (int i = 2; i >= 0; i--)
            {
                int c = text[i];
                int bits = c < 112 ? c - 48 : c - 176 + 64;
                if (bits < 0 || bits > 127)
                    throw new FormatException("Invalid Float21 character");
                // Three 7-bit groups fill exactly 21 bits, so the constructor's mask drops nothing
                // here.
                raw = (raw << 7) | (uint)bits;
            }
            return new Float21(raw);
        }

        /// <summary>
        /// Writes the value in the form FromHex or FromASCII reads.
        /// </summary>
        public string ToString(Float21DataType dataType)
        {
            // Any data type other than HexCharacters gets the character form.
            if (dataType == Float21DataType.HexCharacters)
                return string.Format(CultureInfo.InvariantCulture, "{0:X2}{1:X2}{2:X2}", m_Raw & 0xFF, (m_Raw >> 8) & 0xFF, (m_Raw >> 16) & 0xFF);

            char[] chars = new char[3];
            for (int i = 0; i < 3; i++)
            {
                // Group i of 7 bits goes to chars[i], the inverse of FromASCII.
                uint bits = (m_Raw >> (7 * i)) & 0x7F;
                chars[i] = (char)(bits < 64 ? bits + 48 : bits - 64 + 176);
            }
            return new string(chars);
        }

        public override string ToString()
        {
            return ((float)this).ToString(CultureInfo.InvariantCulture);
        }

        public static explicit operator float(Float21 value)
        {
            // For an exponent e from 1 to 62 the value is (1 + mantissa/16384) * 2^(e-31);
            // exponent 32 with mantissa 0x2000 gives 1.5 * 2 = 3.
            int exponent = (int)((value.m_Raw >> 14) & 0x3F);
            float mantissa = value.m_Raw & 0x3FFF;
            float result;

            // Exponent 0 has no implied leading 1: mantissa * 2^-30 / 16384, which is mantissa *
            // 2^-44.
            if (exponent == 0)
                result = mantissa * (float)Math.Pow(2, -30) / 0x4000;
            else if (exponent == 0x3F)
            {
                // Mantissa 0 gives float.MaxValue, which the sign bit below can negate; any other
                // mantissa gives NO_VALUE, returned without the sign.
                result = mantissa == 0 ? float.MaxValue : (float)LoggingFunction.NO_VALUE;
                if (result == (float)LoggingFunction.NO_VALUE)
                    return result;
            }
            else
                result = (float)((1.0 + (double)mantissa / 0x4000) * Math.Pow(2, exponent - 31));

            // Bit 20 set negates the result, so 0x17C000 decodes to -1.0.
            return (value.m_Raw & 0x100000) != 0 ? -result : result;
        }

        public static bool operator ==(Float21 a, Float21 b)
        {
            // Compares raw bits, so 0 and 0x100000 are unequal although both decode to zero.
            return a.m_Raw == b.m_Raw;
        }

        public static bool operator !=(Float21 a, Float21 b)
        {
            return a.m_Raw != b.m_Raw;
        }

        public override bool Equals(object obj)
        {
            return obj is Float21 && ((Float21)obj).m_Raw == m_Raw;
        }

        public override int GetHashCode()
        {
            return (int)m_Raw;
        }

        #region IConvertible

        /// <summary>
        /// Numeric conversions go through the decoded float; Convert rounds it for integer types
        /// and throws OverflowException outside their range, while char and DateTime are refused.
        /// </summary>
        TypeCode IConvertible.GetTypeCode() { return TypeCode.Object; }
        bool IConvertible.ToBoolean(IFormatProvider provider) { return (float)this != 0; }
        byte IConvertible.ToByte(IFormatProvider provider) { return Convert.ToByte((float)this); }
        char IConvertible.ToChar(IFormatProvider provider) { throw new InvalidCastException(); }
        DateTime IConvertible.ToDateTime(IFormatProvider provider) { throw new InvalidCastException(); }
        decimal IConvertible.ToDecimal(IFormatProvider provider) { return Convert.ToDecimal((float)this); }
        double IConvertible.ToDouble(IFormatProvider provider) { return (float)this; }
        short IConvertible.ToInt16(IFormatProvider provider) { return Convert.ToInt16((float)this); }
        int IConvertible.ToInt32(IFormatProvider provider) { return Convert.ToInt32((float)this); }
        long IConvertible.ToInt64(IFormatProvider provider) { return Convert.ToInt64((float)this); }
        sbyte IConvertible.ToSByte(IFormatProvider provider) { return Convert.ToSByte((float)this); }
        float IConvertible.ToSingle(IFormatProvider provider) { return (float)this; }
        string IConvertible.ToString(IFormatProvider provider) { return ((float)this).ToString(provider); }
        object IConvertible.ToType(Type conversionType, IFormatProvider provider) { return Convert.ChangeType((float)this, conversionType, provider); }
        ushort IConvertible.ToUInt16(IFormatProvider provider) { return Convert.ToUInt16((float)this); }
        uint IConvertible.ToUInt32(IFormatProvider provider) { return Convert.ToUInt32((float)this); }
        ulong IConvertible.ToUInt64(IFormatProvider provider) { return Convert.ToUInt64((float)this); }

        #endregion
    }
}
