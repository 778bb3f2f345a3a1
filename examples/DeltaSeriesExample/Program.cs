/*
 * Runs a console demonstration of the delta logger library in three steps: it prints one
 * DateAndTime command in normal and query form, reads the first argument as a logger reply, and,
 * when a second argument is given, lists the data and event blocks of that delta file. The reply
 * goes to the Error command first and to a DateAndTime parser only when Error does not recognise
 * it. Any parse that ends without a ValidCommandReport prints that report's category and text
 * instead of the values.
 */
using System;
using System.IO;
using System.Linq;
using Valmebex.Commands;
using Valmebex.Logger.DeltaSeries;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Commands;

namespace DeltaSeriesExample
{
    /// <summary>
    /// DeltaSeriesExample.exe REPLY [DELTAFILE]: prints a date-and-time command, the fields of a
    /// logger reply (or the logger's error text), and the blocks of a delta data file.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Without a reply argument the usage goes to standard error and the exit code is 2;
            // every other run ends with 0.
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: DeltaSeriesExample.exe REPLY [DELTAFILE]   e.g. \"dDT=130626,10:15:00\"");
                return 2;
            }

            // 1. A command built from typed fields.
            DateAndTime setClock = new DateAndTime();
            setClock.LoggerDate.Value = new DateTime(2026, 6, 13);
            setClock.LoggerTime.Value = new DateTime(2026, 6, 13, 10, 15, 0);
            Console.WriteLine("Command: " + setClock.ToString(CommandFormat.Normal));
            Console.WriteLine("Query:   " + setClock.ToString(CommandFormat.Query));

            // 2. The reply: an error from the logger, or the logger's date and time.
            Error error = new Error(DeltaCommand.DEFAULT_SEND_PREFIX, DeltaCommand.DEFAULT_RECEIVE_PREFIX);
            DateAndTime reply = new DateAndTime();
            CommandFormatErrorReport report;
            // A reply accepted here is never parsed as DateAndTime, even when Error.Parse then
            // fails.
            if (error.VerifyResponse(args[0]))
            {
                if (error.Parse(args[0], out report) && report is ValidCommandReport)
                {
                    // The report is built from the clock command's prefix and normal text together
                    // with the parsed Error.
                    LoggerErrorReport loggerError = new LoggerErrorReport(setClock.CommandPrefix, setClock.ToString(CommandFormat.Normal), error);
                    Console.WriteLine(loggerError.ErrorCategory + ": " + loggerError.ReportText);
                }
                else
                {
                    Console.WriteLine(report.ErrorCategory + ": " + report.ReportText);
                }
            }
            else if (reply.Parse(args[0], out report) && report is ValidCommandReport)
            {
                Console.WriteLine("Logger clock: {0:yyyy-MM-dd} {1:HH:mm:ss} ({2})", reply.LoggerDate.Value, reply.LoggerTime.Value, reply.Day);
            }
            else
            {
                Console.WriteLine(report.ErrorCategory + ": " + report.ReportText);
            }

            // 3. A delta data file.
            if (args.Length > 1)
            {
                // The file's bytes go in as a list, with the file length from FileInfo passed
                // separately as an int.
                DeltaFile file = new DeltaFile(System.IO.File.ReadAllBytes(args[1]).ToList(), (int)new FileInfo(args[1]).Length);
                foreach (DeltaDataBlock block in file.DataBlocks)
                {
                    // Values use the invariant culture, so the decimal separator does not follow
                    // the system locale; the interval prints as a TimeSpan.
                    Console.WriteLine("Data block {0}: start {1:yyyy-MM-dd HH:mm:ss}, every {2}, values {3}",
                        block.Channel, block.StartTime, block.Header.Interval.ToTimeSpan(),
                        string.Join(" ", block.Values.Select(v => v.ToString(System.Globalization.CultureInfo.InvariantCulture))));
                }
                foreach (DeltaEventBlock block in file.EventBlocks)
                {
                    Console.WriteLine("Event block {0}: {1:yyyy-MM-dd}, stamps {2}", block.Channel, block.StartTime,
                        string.Join(" ", block.EventStamps.Select(s => s.Time + "/" + s.EventState)));
                }
            }
            return 0;
        }
    }
}
