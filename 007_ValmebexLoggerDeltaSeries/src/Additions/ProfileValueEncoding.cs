/*
 * Turns floats into a string of six-hex-digit groups and back, using DeltaFile's 21-bit encoder
 * and decoder. Each value takes exactly six characters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Valmebex.Logger.DeltaSeries.Additions
{
    public class ProfileValueEncoding
    {

        public static string EncodeValues(IEnumerable<float> values)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var value in values)
            {
                builder.Append(DeltaFile.EncodeToFloat21Hex(value));
            }
            return builder.ToString();
        }

        public static string EncodeValue(float value)
        {
            return DeltaFile.EncodeToFloat21Hex(value);
        }

        public static float[] DecodeValues(string characters)
        {
            List<float> values = new List<float>();
            // The loop only reads whole groups. With 14 characters it reads at indexes 0 and 6,
            // and the last two characters are ignored.
            for (int index = 0; index + 5 < characters.Length; index += 6)
            {
                // The hex pairs fill the low three bytes in the order they are written, under a
                // zero top byte. On a little-endian machine "ABCDEF" becomes 0x00EFCDAB, which
                // undoes EncodeToFloat21Hex's reversed byte layout. A non-hex pair throws from
                // Byte.Parse.
                List<Byte> bytes = new List<byte>()
                {
                    Byte.Parse(characters.Substring(index, 2), NumberStyles.HexNumber),
                    Byte.Parse(characters.Substring(index + 2, 2), NumberStyles.HexNumber),
                    Byte.Parse(characters.Substring(index + 4, 2), NumberStyles.HexNumber),
                    0,
                };
                UInt32 compressed = BitConverter.ToUInt32(bytes.ToArray(), 0);
                values.Add(DeltaFile.CompressedTo32bitFloat(compressed));
            }


            return values.ToArray();
        }

    }
}
