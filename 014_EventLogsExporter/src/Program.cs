/*
 * Exports the Application, System, Security and TelbeNo event logs with their messages to .evtx
 * files, keeping only events from the last 14 days; each log is exported on its own, so a failure
 * prints a line and the rest still run.
 */
using System;
using System.IO;
using System.Diagnostics.Eventing.Reader;

namespace EventLogsExporter
{
    class Program
    {
        static void Main(string[] args)
        {
            string directory = "C:\\tmp\\eventlogs";
            // The first argument, if given, replaces the default target directory.
            if (args.Length >= 1)
            {
                directory = args[0];
            }

            Directory.CreateDirectory(directory);

            // Need extra permissions for this:
            exportLog(directory, "Application");
            exportLog(directory, "System");
            exportLog(directory, "Security");

            // Telbeno log
            exportLog(directory, "TelbeNo");
        }

        private static void exportLog(string targetDirectory, string name)
        {
            try
            {
                string path = targetDirectory + "\\eventlog_" + name.ToLower() + ".evtx";
                // 14 days is 1,209,600,000 ms, which still fits in an int.
                int maximumAgeMilliseconds = 14 * 24 * 60 * 60 * 1000;
                // Delete existing log file, otherwise export fails
                File.Delete(path);
                EventLogSession s = new EventLogSession();
                // The query is XML, so the less-than sign must be escaped as &lt;.
                s.ExportLogAndMessages(name, PathType.LogName, "<QueryList><Query Id=\"0\" Path=\"" + name + "\">" + String.Format("<Select Path=\"{0}\">*[System[TimeCreated[timediff(@SystemTime) &lt;= {1}]]]</Select>", name, maximumAgeMilliseconds) + "</Query></QueryList>", path);
            }
            catch (Exception)
            {
                // Any exception ends up here, such as missing permissions or a log that does not
                // exist.
                Console.WriteLine("Failed to write events: " + name);
            }
        }
    }
}
