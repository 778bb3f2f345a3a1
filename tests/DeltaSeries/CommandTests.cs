/*
 * Tests the command classes that build text for a logger and parse its replies. A command holds
 * typed fields that keep an accepted value and a current value. AcceptChanges and RejectChanges
 * move between the two, and the CommandFormat passed to ToString chooses what is written: every
 * field, only changed fields, or the bare query prefix. Replies are checked by prefix and split
 * back into the same fields, and a logger error or a prefix mismatch becomes a report with a
 * category and a text. Fields also round-trip through XML and through their own text form.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using Valmebex.Commands;
using Valmebex.Commands.Fields;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Commands;
using Valmebex.Phocus.PhocusCore.Fields;
using Xunit;

namespace MicroPhocus.Tests.DeltaSeries
{
    public class CommandTests
    {
        [Fact]
        public void Command_text_follows_the_format_and_change_tracking()
        {
            var cmd = new DateAndTime();
            cmd.LoggerDate.Value = new DateTime(2026, 6, 13);
            cmd.LoggerTime.Value = new DateTime(2026, 6, 13, 10, 15, 0);
            // AcceptChanges makes the current values the baseline, so HasChanges stays false until
            // a field is set again.
            cmd.AcceptChanges();
            Assert.False(cmd.HasChanges);

            cmd.LoggerTime.Value = new DateTime(2026, 6, 13, 11, 0, 0);
            Assert.True(cmd.HasChanges);
            // The date is written as day, month and two-digit year. ChangesOnly leaves the
            // unchanged date empty but keeps the comma, so the time stays in the second position.
            // Query writes the prefix alone.
            Assert.Equal("#DT=130626,11:00:00", cmd.ToString(CommandFormat.Normal));
            Assert.Equal("#DT=,11:00:00", cmd.ToString(CommandFormat.ChangesOnly));
            Assert.Equal("#DT", cmd.ToString(CommandFormat.Query));

            // RejectChanges restores the accepted 10:15, and ForceAll then writes it together with
            // the date.
            cmd.RejectChanges();
            Assert.False(cmd.HasChanges);
            Assert.Equal("#DT=130626,10:15:00", cmd.ToString(CommandFormat.ForceAll));
        }

        [Fact]
        public void Log_properties_each_write_their_own_field()
        {
            var log = new Log("X", "#", "d");
            // Each property must land in its own position, and the times are written as hours and
            // minutes only.
            log.LoggingStartDate = new DateTime(2026, 1, 2);
            log.LoggingStartTime = new DateTime(1, 1, 1, 3, 4, 0);
            log.LoggingEndData = new DateTime(2026, 5, 6);
            log.LoggingEndTime = new DateTime(1, 1, 1, 7, 8, 0);
            log.MinBytesBeforePurge = 900;

            Assert.Equal("#LOG=020126,03:04,060526,07:08,900", log.ToString(CommandFormat.ForceAll));
        }

        [Fact]
        public void Reply_is_parsed_into_fields_and_a_wrong_prefix_is_reported()
        {
            var cmd = new DateAndTime();
            // Commands start with # and replies start with d. VerifyPrefix is given the text
            // without that leading d.
            Assert.True(cmd.VerifyResponse("dDT=130626,10:15:00"));
            Assert.True(cmd.VerifyPrefix("DT=130626"));
            Assert.True(cmd.Parse("dDT=130626,10:15:00"));
            Assert.Equal(new DateTime(2026, 6, 13), cmd.LoggerDate.Value);
            // The reply carries no weekday, so Day is worked out from the parsed date.
            Assert.Equal(DayOfWeek.Saturday, cmd.Day);

            CommandFormatErrorReport error;
            // The out overload reports why parsing failed: XX in place of DT gives a
            // WrongPrefixErrorReport.
            Assert.False(cmd.Parse("dXX=1", out error));
            Assert.IsType<WrongPrefixErrorReport>(error);
            Assert.Equal("Wrong prefix", error.ErrorCategory);
            Assert.Contains("did not match", error.ReportText);
        }

        [Fact]
        public void Logger_error_reply_becomes_a_report_with_its_text()
        {
            var error = new Error("#", "d");
            // A reply holding only a number leaves ErrorPrefix empty, and 255 maps to
            // ERR_INTERNAL.
            Assert.True(error.Parse("dERROR=255"));
            Assert.Equal(ErrorCode.ERR_INTERNAL, error.ErrorType.Value);
            Assert.Equal("", error.ErrorPrefix.Value);

            // This reply has three parts: the number, the prefix of the failing command and a
            // third value that the report shows as CN.
            Assert.True(error.Parse("dERROR=3,DT,5"));
            var report = new LoggerErrorReport("DT", "#DT=1", error);
            Assert.Equal("Error from logger", report.ErrorCategory);
            // The report text joins the number, the code's name, the prefix, the CN value and the
            // command text in brackets.
            Assert.Equal("Error number 3 (INVALID_VALUE) was returned from logger while communicating with prefix DT (CN: 5) (#DT=1).", report.ReportText);
        }

        [Fact]
        public void Command_round_trips_through_xml()
        {
            var source = new DateAndTime();
            source.LoggerDate.Value = new DateTime(2026, 6, 13);
            var text = new StringWriter();
            // The XML declaration is left out, so the text holds only the serialized element.
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
                source.SerializeToXml("DT", writer);

            var copy = new DateAndTime();
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
                Assert.True(copy.DeserializeFromXml(reader));
            Assert.Equal(new DateTime(2026, 6, 13), copy.LoggerDate.Value);
        }

        [Fact]
        public void Typed_field_events_carry_the_new_value_and_can_veto()
        {
            var field = new FieldInt32(1);
            int seen = 0;
            // The ValueChanging handler refuses values of 10 or more, so 50 is dropped and Value
            // stays 5.
            field.ValueChanged += (s, e) => seen = e.NewValue;
            field.ValueChanging += (s, e) => e.AllowChange = e.NewValue < 10;

            field.Value = 5;
            Assert.Equal(5, seen);
            field.Value = 50;
            Assert.Equal(5, field.Value);
        }

        [Fact]
        public void Typed_field_keeps_the_original_value_it_is_given()
        {
            var field = new Valmebex.Logger.DeltaSeries.Fields.FieldEventTypeEnum();
            field.Value = DalleRex.CommonData.EventDataBlockTypes.Pump;
            // Setting OriginalValue directly leaves Value unchanged.
            field.OriginalValue = DalleRex.CommonData.EventDataBlockTypes.Overflow;
            Assert.Equal(DalleRex.CommonData.EventDataBlockTypes.Overflow, field.OriginalValue);
            Assert.Equal(DalleRex.CommonData.EventDataBlockTypes.Pump, field.Value);
        }

        [Fact]
        public void Flags_reply_longer_than_the_field_is_refused()
        {
            var field = new FieldMultiFlag(2);
            // A field of two flags accepts a two-character reply and refuses a three-character
            // one.
            Assert.True(field.Parse("10"));
            Assert.False(field.Parse("101"));
        }

        [Fact]
        public void Channel_index_round_trips_through_its_text()
        {
            // D selects the digital type and a the sub-channel, and ToString gives back the same
            // text.
            var index = ChannelIndex.FromString("D1a");
            Assert.Equal(ChannelType.Digital, index.ChannelType);
            Assert.Equal(SubChannel.A, index.SubChannel);
            Assert.Equal("D1a", index.ToString());
        }

        [Fact]
        public void Logger_information_reply_fills_its_fields()
        {
            var info = new LoggerInformation();
            // Only some positions are asserted. WiringOptions is compared with a cast of the
            // character W, so the enum's values are character codes.
            Assert.True(info.Parse("dLI=XiLog+ 2,20.5,1,1.2,0.9,1.1,123456,2,P4,8,512K,0,W,N,3"));
            Assert.Equal("XiLog+ 2", info.LoggerType.Value);
            Assert.Equal("123456", info.SerialNumber.Value);
            Assert.Equal(2, info.AnalogueChannels.Channels.Count);
            Assert.True(info.CanCompressMessages);
            Assert.Equal((WiringOptions)'W', info.WiringOptions.Value);
            Assert.Equal(3, info.ControlOutputCount.Value);
        }

        [Fact]
        public void Immediate_values_reply_is_sorted_into_channels()
        {
            var imv = new ImmediateValues("#", "d");
            // Empty slots between commas are skipped, which leaves one digital value and two
            // analogue values at channel indexes 1 and 7.
            Assert.True(imv.Parse("dIMV=12.5,3,,,,,,,1.25,5,,,,,,,,,,,2.5,4,3.6,,20"));
            var digital = Assert.Single(imv.DigitalValues);
            Assert.Equal(12.5f, digital.Value);
            Assert.False(digital.HasSubChannel);
            Assert.Equal(new[] { 1, 7 }, imv.AnalogueValues.Select(a => a.ChannelIndex));
            Assert.Equal(2.5f, imv.AnalogueValues[1].Value);
            Assert.Equal(3.6f, imv.LoggerBatteryVolts.Value);
            Assert.Equal(20f, imv.SignalStrength.Value);
        }

        [Fact]
        public void Logger_types_load_without_an_entry_assembly()
        {
            // AllTypes must be filled even though the test runner provides no entry assembly.
            Assert.NotEmpty(LoggerType.AllTypes);
        }

        [Fact]
        public void Field_text_with_an_ampersand_round_trips_through_xml()
        {
            // XmlSerializer must escape the ampersand and the angle brackets and restore them when
            // reading.
            var serializer = new System.Xml.Serialization.XmlSerializer(typeof(FieldString));
            var text = new StringWriter();
            serializer.Serialize(text, new FieldString("Pumps & <valves>"));

            var copy = (FieldString)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal("Pumps & <valves>", copy.Value);
        }

        [Fact]
        public void String_with_a_dollar_before_an_escape_character_reads_back_unchanged()
        {
            var source = new FieldString("Cost $>5 $0");
            var copy = new FieldString();
            // The text has $ directly before > and before 0, and writing it out then parsing it
            // must not treat those pairs as escapes.
            Assert.True(copy.Parse(source.ToString()));
            Assert.Equal("Cost $>5 $0", copy.Value);
        }

        [Fact]
        public void Fixed_width_alarm_reply_keeps_its_deadband()
        {
            var fixedWidth = new AlarmFunction(ChannelIndex.FromString("A1"));
            fixedWidth.ProfileAlarmFlag.Value = ProfileFlagType.FixedWidth;
            fixedWidth.DeadbandValue = 5;

            var alarm = new AlarmFunction(ChannelIndex.FromString("A1"));
            alarm.ProfileAlarmFlag.Value = ProfileFlagType.Static;
            alarm.DeadbandValue = 7;

            // Parsing a fixed-width reply into an alarm set up as static must switch the profile
            // type and take the deadband of 5; the width then reads as 0.
            Assert.True(alarm.Parse(fixedWidth.ToString(CommandFormat.ForceAll)));
            Assert.Equal(ProfileFlagType.FixedWidth, alarm.ProfileAlarmFlag.Value);
            Assert.Equal(5f, alarm.Deadband.Value);
            Assert.Equal(0f, alarm.ProfileAlarmWidth.Value);
        }

        [Fact]
        public void Cyclic_schedule_is_recognised_when_read_back()
        {
            var log = new LoggingControl("#", "d");
            // Reading this start and end pair back must mark the schedule as cyclic.
            Assert.True(log.Parse("dLOG=010126,00:00,311299,23:59,1048576"));
            Assert.True(log.CyclicLogging);
        }

        [Fact]
        public void Field_set_through_the_indexer_keeps_its_position()
        {
            var cmd = new DateAndTime();
            // The new field object is put in place through the property and must keep the date
            // position, so the output order does not change.
            cmd.LoggerDate = new FieldDateTime(FieldDateTime.DisplayType.Date);
            cmd.LoggerDate.Value = new DateTime(2026, 6, 13);
            cmd.LoggerTime.Value = new DateTime(2026, 6, 13, 10, 15, 0);
            Assert.Equal("#DT=130626,10:15:00", cmd.ToString(CommandFormat.ForceAll));
        }
    }
}
