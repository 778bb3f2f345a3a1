/*
 * Turns a list of deployment records into CSV text. The constructor orders the records by
 * timestamp and keeps the earliest and latest times. CreateCSV writes a summary line, a
 * column-title line and one row per record, and CreateBinaryCSV returns that same text encoded as
 * UTF-16 bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Valmebex.MicroPhocus.MicroPhocusDatabase;
using System.Linq;

namespace Valmebex.MicroPhocus.Application
{
    public class DeploymentReportCSV
    {
        public List<DeploymentRecord> Deployments;
        private DateTime StartDate;
        private DateTime EndDate;

        public DeploymentReportCSV(List<DeploymentRecord> deployRecords)
        {
            Deployments = deployRecords;
            // With no records, both ends of the range are the current time, so the summary line
            // still shows a date and a zero-width time span.
            if (deployRecords.Count() != 0)
            {
                StartDate = deployRecords.Min(l => l.timestamp);
                EndDate = deployRecords.Max(l => l.timestamp);
                // OrderBy builds a new list, so the caller's list keeps its own order while rows
                // come out oldest first.
                Deployments = deployRecords.OrderBy(l => l.timestamp).ToList();
            }
            else
            {
                StartDate = EndDate = DateTime.Now;
            }
        }

        public string CreateCSV()
        {
            StringBuilder sbCSVFile = new StringBuilder();
            CreateHeader(sbCSVFile);
            CreateBody(sbCSVFile);

            return sbCSVFile.ToString();
        }

        public byte[] CreateBinaryCSV()
        {
            UnicodeEncoding encoding = new UnicodeEncoding();
            return encoding.GetBytes(CreateCSV());
        }

        private void CreateHeader(StringBuilder csvFile)
        {
            // Summary line: logger count, the date of the earliest record, and the
            // earliest-to-latest time of day. Only the count label is unquoted, because
            // AppendDataLine quotes every field after the first.
            AppendDataLine(csvFile, new[] {
                Properties.Resources.sNumberOfLoggers+ ": "+Deployments.Count().ToString(),
                StartDate.ToShortDateString(),
                StartDate.ToLongTimeString()+" - "+EndDate.ToLongTimeString()
            });
            AppendDataLine(csvFile, new[] {
                    Properties.Resources.sSerial,
                    Properties.Resources.sTimeLabel,
                    Properties.Resources.sGPS,
                    Properties.Resources.sMapsBattery,
                    Properties.Resources.sTemperature
                });
        }

        private void CreateBody(StringBuilder csvFile)
        {
            foreach (DeploymentRecord dr in Deployments)
            {
                // Rows carry only the time of day; the date appears once, in the summary line.
                string timestamp = dr.timestamp.ToLongTimeString();
                string gps = dr.latitude.ToString() + '/' + dr.longitude.ToString();

                AppendDataLine(csvFile, new[] {
                    dr.Logger1.SerialTitle,
                    timestamp,
                    gps,
                    dr.battery_remain.ToString()+"%",
                    dr.temperature.ToString()+"C"
                });
            }
        }

        /// <summary>
        /// Null becomes an empty quoted field, and embedded double quotes become single quotes
        /// instead of being doubled, e.g. ab"c is written as "ab'c".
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
        /// The first field is written bare and all later fields are quoted; a later field exactly
        /// equal to "-1" is dropped, which shifts the columns after it.
        /// </summary>
        private void AppendDataLine(StringBuilder csvBuilder, params string[] args)
        {
            if (args != null && args.Length > 0)
            {
                csvBuilder.Append(args[0].ToString());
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
}
