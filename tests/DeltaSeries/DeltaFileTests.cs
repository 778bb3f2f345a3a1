/*
 * Checks the DeltaSeries decoder and its value encodings on byte streams the tests build
 * themselves. Chars packs a number into 7-bit file characters. The first test uses it for the
 * float values of a data block and for an event stamp, then parses the whole file. The other tests
 * compare Float21's hex, ASCII and raw forms with DeltaFile's own routines, read each time
 * interval text and check interval order. The last parses a header position under a decimal comma
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Additions;
using Xunit;

namespace MicroPhocus.Tests.DeltaSeries
{
    public class DeltaFileTests
    {
        /// <summary>n characters of 7 bits, low bits first, in the file's character set.</summary>
        private static IEnumerable<byte> Chars(uint raw, int n)
        {
            for (int i = 0; i < n; i++)
            {
                // Character i takes bits 7i to 7i+6. Values 0 to 63 become bytes 48 to 111 and
                // values 64 to 127 become bytes 176 to 239, so 50 gives 98 and 100 gives 212.
                uint bits = (raw >> (7 * i)) & 0x7F;
                yield return (byte)(bits < 64 ? bits + 48 : bits - 64 + 176);
            }
        }

        [Fact]
        public void Delta_file_decodes_a_data_block_and_an_event_block()
        {
            var bytes = new List<byte>(Encoding.ASCII.GetBytes("!A1,130626,10:00:00,15m,0,0,,0,,0,,2\r\n"));
            foreach (float v in new[] { 1.5f, -2.25f, 100f })
                bytes.AddRange(Chars(DeltaFile.EncodeToFloat21(v), 3));
            bytes.AddRange(Encoding.ASCII.GetBytes("\r\n*10:15:00,-2.25,10:45:00,100,0,0,3.6,0,\r\n"));
            bytes.AddRange(Encoding.ASCII.GetBytes("\"D1a,130626,1,0,1\r\n"));
            // Four characters hold 28 bits. The asserts pair bit 27 with state 1, bits 7 to 26
            // (3600) with whole seconds, and the low bits (50) with the extra half second.
            bytes.AddRange(Chars((1u << 27) | (3600u << 7) | 50u, 4));
            bytes.AddRange(Encoding.ASCII.GetBytes("\r\n"));

            var file = new DeltaFile(bytes, bytes.Count);

            var data = Assert.Single(file.DataBlocks);
            Assert.Equal("A1", data.Channel.ToString());
            Assert.Equal(TimeInterval.FIFTEEN_MIN, data.Header.Interval);
            Assert.Equal(2, data.Header.FixQuality);
            Assert.Equal(new DateTime(2026, 6, 13, 10, 15, 0), data.StartTime);
            Assert.Equal(new[] { 1.5f, -2.25f, 100f }, data.Values);
            Assert.Equal(3.6f, data.Footer.IntBatteryVoltage);

            var events = Assert.Single(file.EventBlocks);
            Assert.Equal("D1a", events.Channel.ToString());
            var stamp = Assert.Single(events.EventStamps);
            Assert.Equal(TimeSpan.FromSeconds(3600.5), stamp.Time);
            Assert.Equal(1, stamp.EventState);
        }

        [Fact]
        public void Float21_reads_hex_ascii_and_raw_as_the_file_decoder_does()
        {
            foreach (float v in new[] { 0f, 1.5f, -2.25f, 1234.5f, 3e-12f, 1e12f })
            {
                uint raw = DeltaFile.EncodeToFloat21(v);
                // The decoder's value is the reference that every Float21 form must match.
                float expected = DeltaFile.CompressedTo32bitFloat(raw);

                Float21 fromBytes = Float21.FromBytes(BitConverter.GetBytes(raw));
                Assert.Equal(expected, (float)fromBytes);

                Float21 fromHex = Float21.FromHex(DeltaFile.EncodeToFloat21Hex(v));
                Assert.True(fromHex == fromBytes);
                Assert.Equal(DeltaFile.EncodeToFloat21Hex(v), fromHex.ToString(Float21DataType.HexCharacters));

                // The same 21 bits written as three file characters.
                string ascii = new string(Chars(raw, 3).Select(b => (char)b).ToArray());
                Assert.Equal(expected, DeltaFile.DecodeFloat(Chars(raw, 3).ToList(), 0));
                Assert.True(Float21.FromASCII(ascii) == fromBytes);
                Assert.Equal(ascii, fromBytes.ToString(Float21DataType.ASCIICharacter));
                Assert.Equal((double)expected, Convert.ToDouble((object)fromBytes));
            }

            // A five-character hex string is rejected with FormatException.
            Assert.Throws<FormatException>(() => Float21.FromHex("12345"));
            Assert.Equal(new[] { 1.5f, -2.25f }, ProfileValueEncoding.DecodeValues(ProfileValueEncoding.EncodeValues(new[] { 1.5f, -2.25f })));
        }

        [Theory]
        [InlineData("15m", TimeInterval.FIFTEEN_MIN, "15m")]
        [InlineData("01h", TimeInterval.ONE_HOUR, "01h")]
        [InlineData("24:00:00", TimeInterval.TWENTYFOUR_HOUR, "24h")]
        [InlineData("01:30:00", null, null)]
        [InlineData("01:00", TimeInterval.ONE_MIN, "01m")]
        [InlineData("500ms", TimeInterval.FIVE_HUNDRED_MS, "500ms")]
        [InlineData("30", TimeInterval.THIRTY_SEC, "30s")]
        [InlineData("0", TimeInterval.OFF, "00")]
        [InlineData("7m", null, null)]
        [InlineData("", null, null)]
        public void Time_interval_reads_each_wire_form(string text, TimeInterval? expected, string written)
        {
            // The field starts at TEN_SEC, so a failed parse shows as an unchanged value. Written
            // forms are normalized: 24:00:00 writes 24h and 30 writes 30s.
            var field = new FieldTimeInterval(TimeInterval.TEN_SEC);
            Assert.Equal(expected != null, field.Parse(text));
            Assert.Equal(expected ?? TimeInterval.TEN_SEC, field.Value);
            if (written != null)
                Assert.Equal(written, field.ToString());
        }

        [Fact]
        public void Every_time_interval_has_a_length_in_rising_order()
        {
            // The range from zero to one day yields the enum's members in declaration order, and
            // that order is also sorted by length.
            var all = TimeIntervalClass.GetIntervalRange(TimeSpan.Zero, TimeSpan.FromDays(1)).ToArray();
            Assert.Equal(Enum.GetValues(typeof(TimeInterval)).Cast<TimeInterval>(), all);
            Assert.Equal(all.OrderBy(t => t.ToTimeSpan()).ToArray(), all);
        }

        [Fact]
        public void Header_position_converts_under_a_decimal_comma_culture()
        {
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // de-DE uses a decimal comma, so parsing that relied on the current culture would
                // misread 5131.5.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                var header = new Valmebex.Logger.DeltaSeries.Commands.DataBlockHeader();
                Assert.True(header.Parse("!A1,130626,10:00:00,15m,0,0,,5131.5,N,12307.5,W,2"));
                // Positions are degrees then minutes: 51 + 31.5 / 60 = 51.525, and 123 + 7.5 / 60
                // = 123.125, made negative for W.
                Assert.Equal(51.525f, header.Lat, 3);
                Assert.Equal(-123.125f, header.Lon, 3);
            }
            finally
            {
                // Restored in finally so the culture does not leak into other tests on this
                // thread.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
