/*
 * Exports logger epochs as CSV with optional columns. For each chosen logger and each calendar day
 * in the StartDate–EndDate range, CreateFormatTable picks the epoch with the lowest lcf and, among
 * those, the lowest cnv. It adds the logger's address and that day's first comment and stores one
 * ExportFormat row per pick, sorted by serial and then by time. CreateHeader and CreateBody then
 * write a title line and data rows whose columns follow the four checkbox flags. Only
 * CreateBinaryCSV sets the range, so calling CreateCSV directly filters with default DateTime
 * values at both ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using Valmebex.MicroPhocus.Application.ViewModels;
using System.Linq;

namespace Valmebex.MicroPhocus.Application
{
    using Logger = Valmebex.MicroPhocus.MicroPhocusDatabase.Logger;

    public class CSVExport
    {
        /// <summary>
        /// These are the Logger entities to export. Their order does not matter, because
        /// CreateFormatTable sorts its output by serial.
        /// </summary>
        private List<Logger> SiteToExport;
        /// <summary>
        /// Rebuilt from the database on each CreateCSV call and read by CreateBody.
        /// </summary>
        private List<ExportFormat> ExportFormatTable;
        /// <summary>
        /// Inclusive bounds on an epoch's start_date_time; they keep their default value until
        /// CreateBinaryCSV assigns them.
        /// </summary>
        private DateTime StartDate;
        private DateTime EndDate;

        // new CSV export booleans
        private bool serialChecked;
        private bool gpsChecked;
        private bool addressChecked;
        private bool noteChecked;


        /// <summary>
        /// Loads each view model's logger by its Serial key and keeps the flags that choose the
        /// optional serial, GPS, address and comment columns.
        /// </summary>
        public CSVExport(List<LoggerViewModel> Loggers, bool SerialChecked, bool GPSChecked, bool AddressChecked, bool NoteChecked)
        {
            SiteToExport = new List<Logger>();
            // The context is disposed after the loop; the loaded Logger entities stay in the list
            // for later use.
            using (var entities = DbAdapter.GetNewAdapter())
            {
                foreach (LoggerViewModel lv in Loggers)
                {
                    SiteToExport.Add(entities.Loggers.Find(lv.Serial));
                }
            }
            serialChecked = SerialChecked;
            gpsChecked = GPSChecked;
            addressChecked = AddressChecked;
            noteChecked = NoteChecked;
        }

        /// <summary>
        /// Takes the entities as given and leaves every column flag false, so the header and rows
        /// hold only date, LCF and CNV.
        /// </summary>
        public CSVExport(List<Logger> loggers)
        {
            SiteToExport = loggers;
        }

        /// <summary>
        /// Each call re-queries the database with the current StartDate and EndDate, so rows
        /// reflect the data at the moment of the call.
        /// </summary>
        public string CreateCSV()
        {
            CreateFormatTable();

            StringBuilder sbCSVFile = new StringBuilder();
            CreateHeader(sbCSVFile);
            CreateBody(sbCSVFile);

            return sbCSVFile.ToString();
        }

        /// <summary>
        /// Sets the date range, then builds the text. GetBytes on UnicodeEncoding yields
        /// little-endian UTF-16 without a byte order mark.
        /// </summary>
        public byte[] CreateBinaryCSV(DateTime start, DateTime end)
        {
            StartDate = start;
            EndDate = end;

            UnicodeEncoding encoding = new UnicodeEncoding();
            return encoding.GetBytes(CreateCSV());
        }

        /// <summary>
        /// Selection is per logger and per calendar day, not per epoch. For each epoch, the epochs
        /// of the same logger that start on the same date are compared, and one winner is kept.
        /// </summary>
        private void CreateFormatTable()
        {
            ExportFormatTable = new List<ExportFormat>();
            List<Epoch> filtered = new List<Epoch>();

            // With no loggers the database is not opened and the table stays empty, so the CSV
            // holds only its title line.
            if (SiteToExport.Count() > 0)
            {
                using (var entities = DbAdapter.GetNewAdapter())
                {
                    foreach (var logger in SiteToExport)
                    {
                        // ToList runs the query once per logger, with both range ends inclusive;
                        // the per-day grouping below works on this in-memory list.
                        var foundEpochs = entities.Epoches.Where(e => e.start_date_time >= StartDate && e.start_date_time <= EndDate && e.logger_serial == logger.serial).ToList();
                        foreach (var ep in foundEpochs)
                        {
                            // Example: a day with epochs (lcf 3, cnv 5), (lcf 2, cnv 9) and (lcf
                            // 2, cnv 4) has minimum lcf 2, and among those minimum cnv 4, so the
                            // third epoch wins. If several epochs tie on both values,
                            // FirstOrDefault keeps the first in query order.
                            var foundInDay = foundEpochs.Where(e => e.start_date_time.Date == ep.start_date_time.Date).ToList();
                            var minLCF = foundInDay.Min(e => e.lcf);
                            List<Epoch> foundWithMinLCF = foundInDay.Where(e => (e.lcf == minLCF)).ToList();
                            var minCNV = foundWithMinLCF.Min(e => e.cnv);
                            var foundWithMinCNV = foundWithMinLCF.Where(e => (e.cnv == minCNV)).FirstOrDefault();
                            // Every epoch of a day yields the same winner object from the same
                            // list, so this check keeps one row per logger and day. A day with
                            // three epochs is picked three times but added once.
                            if (!filtered.Contains(foundWithMinCNV))
                            {
                                filtered.Add(foundWithMinCNV);
                            }
                        }
                    }
                }
            }

            // Rows are grouped by logger serial and, within one logger, run in start-time order.
            filtered = filtered.OrderBy(e => e.logger_serial).ThenBy(e => e.start_date_time).ToList();

            foreach (Epoch e in filtered)
            {
                ExportFormat ef = new ExportFormat();
                // Each row opens its own context and reloads the logger by the epoch's serial; the
                // address and comments are read from that reloaded entity.
                using (var entities = DbAdapter.GetNewAdapter())
                {
                    var l = entities.Loggers.Find(e.logger_serial);
                    // A missing address becomes an empty string, so the address column is written
                    // as an empty quoted field.
                    if (l.address != null)
                    {
                        ef.Address = l.address;
                    }
                    else
                    {
                        ef.Address = "";
                    }

                    // The serial is written as uppercase hexadecimal, e.g. 255 becomes "FF".
                    ef.Serial = e.logger_serial.ToString("X");
                    // Any exception from these casts writes both coordinates as 0.
                    try
                    {
                        ef.Lat = (float)e.latitude;
                        ef.Lon = (float)e.longitude;
                    }
                    catch
                    {
                        ef.Lat = 0;
                        ef.Lon = 0;
                    }
                    // TimeStamp is assigned before the casts. If either cast throws, the catch
                    // resets the timestamp to the current time and both counts to 0.
                    try
                    {
                        ef.TimeStamp = e.start_date_time;
                        ef.LCF = (int)e.lcf;
                        ef.CNV = (int)e.cnv;
                    }
                    catch
                    {
                        ef.TimeStamp = (DateTime.Now);
                        ef.LCF = 0;
                        ef.CNV = 0;
                    }
                    // First throws when the logger has no comment on the epoch's date, and the
                    // catch turns that into an empty note. When there are several comments that
                    // day, the first in collection order is used.
                    try
                    {
                        ef.Note = l.Comments.Where(n => n.logger_serial == e.logger_serial && (n.timestamp.Date == e.start_date_time.Date)).First().comment_text;
                    }
                    catch
                    {
                        ef.Note = "";
                    }
                }
                // The row is added after its context closes; ExportFormat holds only plain values.
                ExportFormatTable.Add(ef);
            }
        }

        /// <summary>
        /// Within each branch of the note flag, the eight conditions cover every combination of the
        /// serial, GPS and address flags and exclude one another, so exactly one title line is
        /// written. Columns keep the order serial, latitude, longitude, date, LCF, CNV, address,
        /// comments, and unchecked ones are left out.
        /// </summary>
        private void CreateHeader(StringBuilder csvFile)
        {
            if (noteChecked == false)
            {
                if (serialChecked && gpsChecked && addressChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress
                    });
                }

                if (serialChecked && gpsChecked && addressChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV
                });
                }

                if (serialChecked && addressChecked && gpsChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress
                });
                }

                if (gpsChecked && addressChecked && serialChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress
                });
                }

                if (serialChecked && !gpsChecked && !addressChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV
                });
                }

                if (serialChecked == false && addressChecked && !gpsChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress
                });
                }

                if (gpsChecked && !addressChecked && serialChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV
                });
                }

                if (!gpsChecked && !addressChecked && !serialChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV
                });
                }
            }
            else
            {
                // Same eight layouts as above, each with a comments column appended last.
                if (serialChecked && gpsChecked && addressChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress,
                    Properties.Resources.sComments
                    });
                }

                if (serialChecked && gpsChecked && addressChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sComments
                });
                }

                if (serialChecked && addressChecked && gpsChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress,
                    Properties.Resources.sComments
                });
                }

                if (gpsChecked && addressChecked && serialChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress,
                    Properties.Resources.sComments
                });
                }

                if (serialChecked && !gpsChecked && !addressChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sComments
                });
                }

                if (serialChecked == false && addressChecked && !gpsChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sAddress,
                    Properties.Resources.sComments
                });
                }

                if (gpsChecked && !addressChecked && serialChecked == false)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sLatitude,
                    Properties.Resources.sLongitude,
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sComments
                });
                }

                if (!gpsChecked && !addressChecked && !serialChecked)
                {
                    AppendDataLine(csvFile, new[] {
                    Properties.Resources.sDate,
                    Properties.Resources.sLCF,
                    Properties.Resources.sCNV,
                    Properties.Resources.sComments
                });
                }
            }


        }

        /// <summary>
        /// Row layouts mirror CreateHeader branch for branch. A column added or moved in one must
        /// change in the other, or values shift under the wrong titles.
        /// </summary>
        private void CreateBody(StringBuilder csvFile)
        {
            foreach (ExportFormat ef in ExportFormatTable)
            {
                // Only the date part is written, in the current culture's short date format, so
                // one logger's rows are told apart by this column.
                string timestamp = ef.TimeStamp.ToShortDateString();
                if (noteChecked == false)
                {
                    // When serial is checked it is the first field and is written bare, since
                    // hexadecimal digits contain no comma.
                    if (serialChecked && gpsChecked && addressChecked)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address
                });
                    }

                    if (serialChecked && gpsChecked && addressChecked == false)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString()
                });
                    }

                    if (serialChecked && addressChecked && gpsChecked == false)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address
                });
                    }

                    if (gpsChecked && addressChecked && serialChecked == false)
                    {
                        // Latitude leads this layout, so it is the first field that AppendDataLine
                        // may need to quote.
                        AppendDataLine(csvFile, new[] {
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address
                });
                    }

                    if (serialChecked && !gpsChecked && !addressChecked)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString()
                });
                    }

                    if (serialChecked == false && addressChecked && !gpsChecked)
                    {
                        AppendDataLine(csvFile, new[] {
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address
                });
                    }

                    if (gpsChecked && !addressChecked && serialChecked == false)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString()
                });
                    }

                    if (!gpsChecked && !addressChecked && !serialChecked)
                    {
                        // With no optional columns, the date leads the line unquoted.
                        AppendDataLine(csvFile, new[] {
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString()
                });
                    }
                }
                else
                {
                    // The note is always the last field; an empty note still yields an empty
                    // quoted field.
                    if (serialChecked && gpsChecked && addressChecked)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address,
                    ef.Note
                });
                    }

                    if (serialChecked && gpsChecked && addressChecked == false)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Note
                });
                    }

                    if (serialChecked && addressChecked && gpsChecked == false)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address,
                    ef.Note
                });
                    }

                    if (gpsChecked && addressChecked && serialChecked == false)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address,
                    ef.Note
                });
                    }

                    if (serialChecked && !gpsChecked && !addressChecked)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Serial.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Note
                });
                    }

                    if (serialChecked == false && addressChecked && !gpsChecked)
                    {
                        AppendDataLine(csvFile, new[] {
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Address,
                    ef.Note
                });
                    }

                    if (gpsChecked && !addressChecked && serialChecked == false)
                    {
                        AppendDataLine(csvFile, new[] {
                    ef.Lat.ToString(),
                    ef.Lon.ToString(),
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Note
                });
                    }

                    if (!gpsChecked && !addressChecked && !serialChecked)
                    {
                        AppendDataLine(csvFile, new[] {
                    timestamp,
                    ef.LCF.ToString(),
                    ef.CNV.ToString(),
                    ef.Note
                });
                    }
                }
            }
        }

        /// <summary>
        /// Null or empty input becomes "", and a double quote inside the text becomes a single
        /// quote, e.g. say "hi" is written as "say 'hi'".
        /// </summary>
        private string AppendQuotes(string sNotFormated)
        {
            if (string.IsNullOrEmpty(sNotFormated))
            {
                sNotFormated = string.Empty;
            }
            string sQuotationMarks = sNotFormated.Replace("\"", "'");

            return string.Format("\"{0}\"", sQuotationMarks);
        }

        /// <summary>
        /// The first field is written bare unless it holds a comma (a latitude under a culture with a
        /// comma decimal separator), then it is quoted; every later field is quoted, and any later
        /// field equal to "-1" is skipped entirely, which shifts the columns after it.
        /// </summary>
        private void AppendDataLine(StringBuilder csvBuilder, params string[] args)
        {
            // A null or empty field list writes nothing, not even a line break.
            if (args != null && args.Length > 0)
            {
                csvBuilder.Append(args[0].Contains(",") ? AppendQuotes(args[0]) : args[0]);
                for (int i = 1; i < args.Length; ++i)
                {
                    if (args[i] != "-1")
                    {
                        csvBuilder.AppendFormat(",{0}", AppendQuotes(args[i]));
                    }
                }
                csvBuilder.AppendLine();
            }
        }
    }

    /// <summary>
    /// One output row, holding values already converted for printing, such as the hex serial text
    /// and an address or note with null replaced by an empty string.
    /// </summary>
    public class ExportFormat
    {
        /// <summary>
        /// Holds the full start time, but CreateBody prints only its date.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        public string Serial { get; set; }
        /// <summary>
        /// Coordinates are stored as float, which keeps only about seven significant digits of the
        /// source value.
        /// </summary>
        public float Lat { get; set; }
        public float Lon { get; set; }
        public int LCF { get; set; }
        public int CNV { get; set; }
        public string Address { get; set; }
        public string Note { get; set; }
    }
}
