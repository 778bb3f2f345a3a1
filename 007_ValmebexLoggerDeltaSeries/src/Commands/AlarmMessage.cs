/*
 * Parses an alarm report by trying three alternative field layouts in a fixed order and keeping
 * the first one whose Parse succeeds. Every candidate is built from the same command text with the
 * "#" and "d" prefixes, so one incoming line can match any of them. AlarmDateTime and AlarmString
 * then read fields from whichever layout was kept. Before any successful parse, those properties
 * fall back to DateTime.Now and an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class AlarmMessage : DeltaCommand
    {
        /// <summary>
        /// Candidate layouts tried in list order, so when more than one could accept a line, the
        /// earlier one wins.
        /// </summary>
        private List<DeltaCommand> m_alarmMessages;
        /// <summary>
        /// Null until a parse succeeds; a later failed parse does not reset it, so it keeps the
        /// last layout that matched.
        /// </summary>
        private DeltaCommand m_currentMessage;

        public AlarmMessage(string alarmClear) : base(alarmClear, "#", "d")
        {
            m_alarmMessages = new List<DeltaCommand>();
            m_alarmMessages.Add(new AlarmMessageNew(alarmClear));
            m_alarmMessages.Add(new AlarmMessageOld(alarmClear));
            m_alarmMessages.Add(new AlarmMessageOther(alarmClear));

            m_currentMessage = null;
        }

        public DateTime AlarmDateTime
        {
            get
            {
                if (m_currentMessage != null)
                {
                    // Fields 0 and 1 are the date and time fields in all three layouts, so this
                    // cast holds whichever one matched.
                    DateTime date = (DateTime)m_currentMessage.Fields[0].Value;
                    DateTime time = (DateTime)m_currentMessage.Fields[1].Value;

                    // Takes year, month and day from the date field and hour, minute and second
                    // from the time field, dropping any milliseconds.
                    return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, time.Second);
                }
                else
                    return DateTime.Now;
            }
        }

        public string AlarmString
        {
            get
            {
                if (m_currentMessage != null)
                {
                    StringBuilder alarmString = new StringBuilder(CommandPrefix + " ");
                    int lastFieldIndex = m_currentMessage.Fields.Count;
                    // Skips the date and time fields and stops before the last field; each middle
                    // field gets ", " even when its value is null. With the four-field layout,
                    // only field 2 is appended here, followed by field 3.
                    for (int i = 2; i < lastFieldIndex - 1; i++)
                    {
                        if (m_currentMessage.Fields[i].Value != null)
                            alarmString.Append(m_currentMessage.Fields[i].Value.ToString());
                        alarmString.Append(", ");
                    }
                    // Appends the field object itself rather than its Value, so the text comes
                    // from the field's own ToString.
                    alarmString.Append(m_currentMessage.Fields[lastFieldIndex - 1]);
                    // Removes every "$0" sequence from the finished text.
                    return alarmString.ToString().Replace("$0", string.Empty);
                }
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each candidate's error report is replaced when none match; a thrown exception from any
        /// candidate becomes an InvalidFormatErrorReport instead.
        /// </summary>
        protected override bool OnParse(string strCommand, out Valmebex.Logger.DeltaSeries.Commands.CommandFormatErrorReport error)
        {
            try
            {
                foreach (DeltaCommand command in m_alarmMessages)
                    if (command.Parse(strCommand, out error))
                    {
                        m_currentMessage = command;
                        return true;
                    }

                error = new InvalidParameterErrorReport(strCommand, this, -1);
                return false;
            }
            catch
            {
                error = new InvalidFormatErrorReport(strCommand, this);
                return false;
            }
        }
    }

    /// <summary>
    /// Layout with date, time, four strings, one float and a trailing string: eight fields.
    /// </summary>
    public class AlarmMessageNew : DeltaCommand
    {
        public AlarmMessageNew(string alarmClear)
            : base(alarmClear, "#", "d")
        {
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldString());
        }
    }

    /// <summary>
    /// Like the new layout but with a second float, giving nine fields, or ten when the command
    /// text is "ALMCLR".
    /// </summary>
    public class AlarmMessageOld : DeltaCommand
    {
        public AlarmMessageOld(string alarmClear)
            : base(alarmClear, "#", "d")
        {
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
            Fields.Add(new FieldFloat());
            Fields.Add(new FieldFloat());
            // string.Equals is ordinal and case-sensitive, so only the exact upper-case text adds
            // the third float.
            if (alarmClear.Equals("ALMCLR"))
                Fields.Add(new FieldFloat());
            Fields.Add(new FieldString());
        }
    }

    /// <summary>
    /// Shortest layout: date, time and two strings only.
    /// </summary>
    public class AlarmMessageOther : DeltaCommand
    {
        public AlarmMessageOther(string alarmClear)
            : base(alarmClear, "#", "d")
        {
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.Date));
            Fields.Add(new FieldDateTime(FieldDateTime.DisplayType.LongTime));
            Fields.Add(new FieldString());
            Fields.Add(new FieldString());
        }
    }
}
