/*
 * Reads a control output data file and turns its lines into ControlOutputEvent entries. After the
 * base FileRead parse succeeds, ParseData takes the date and index from the file path, then adds
 * each line's time of day to that date. If the path does not match, parsing stops early and Data
 * keeps its earlier value. SiteName should be set before parsing, since each event copies it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    public class ControlOutputDataFile : FileRead
    {
        /// <summary>
        /// Data from pump events
        /// </summary>
        public IEnumerable<ControlOutputEvent> Data { get; set; }
        /// <summary>
        /// Name of the site the events belong to
        /// </summary>
        public string SiteName { get; set; }
        public int Index { get; set; }

        Regex m_DataRegex = null;
        Regex m_FilePathRegex = null;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="filePath"></param>
        public ControlOutputDataFile(string filePath) : base(filePath)
        {
            // Matches "hh:mm:ss," followed by a one- or two-character description; the match is
            // not anchored, so it can sit anywhere in a line.
            m_DataRegex = new Regex(@"(?<timestamp>\d\d:\d\d:\d\d),(?<description>\w\w?)", RegexOptions.IgnoreCase);
            // Expects a path ending in a digit folder, four-digit year folder, two-digit month
            // folder, then a file named as one index digit, a hyphen, two-digit day and two more
            // digits, which are ignored.
            m_FilePathRegex = new Regex(@"\\\d\\(?<year>\d{4})\\(?<month>\d{2})\\(?<index>\d)-(?<day>\d{2})\d{2}.txt", RegexOptions.IgnoreCase);
        }

        protected override bool HasChanged()
        {
            bool bHasChanged = false;
            return base.HasChanged() | bHasChanged;
        }

        protected override bool OnParse(string strCommand, out CommandFormatErrorReport error)
        {
            if (base.OnParse(strCommand, out error))
            {
                ParseData();
                return true;
            }
            return false;
        }

        bool ParseFilePath(out DateTime timestamp)
        {
            timestamp = DateTime.Now;
            Match match = m_FilePathRegex.Match(FilePath.Value);
            int index = 0;
            // Index is set before the date is checked, so a path with an impossible date still
            // updates it.
            if (Int32.TryParse(match.Groups["index"].Value, out index))
                Index = index;
            // TryParseExact rejects impossible dates such as month 13, which makes ParseData
            // produce no events.
            return match.Success &&
                   DateTime.TryParseExact($"{match.Groups["year"]}{match.Groups["month"].Value}{match.Groups["day"].Value}",
                                          "yyyyMMdd",
                                          CultureInfo.InvariantCulture,
                                          DateTimeStyles.None,
                                          out timestamp);
        }

        public void ParseData()
        {
            List<ControlOutputEvent> datalist = new List<ControlOutputEvent>();
            DateTime timestampDate = DateTime.Now;
            if (!ParseFilePath(out timestampDate))
                return;

            foreach (string line in Lines)
            {
                Match m = m_DataRegex.Match(line);
                if (m.Success)
                {
                    TimeSpan time = new TimeSpan();
                    // Lines whose time fails to parse are skipped.
                    if (!TimeSpan.TryParse(m.Groups["timestamp"].Value, out time))
                    {
                        continue;
                    }
                    var newData = new ControlOutputEvent();
                    newData.Sitename = SiteName;
                    newData.Timestamp = timestampDate.Add(time);
                    newData.Description = m.Groups["description"].Value;
                    datalist.Add(newData);
                }
            }

            // Replaces Data even when empty, which happens if no line matched.
            Data = datalist;
        }
    }
}
