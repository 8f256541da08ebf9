using System;
using System.Diagnostics;

namespace Pilot.Utilities
{
    public static class LogUtility
    {
        /// <summary>
        /// Writes the message to the trace listeners (the console when run with -debug) and to the
        /// event log under the given source. level is an EventLogEntryType name such as
        /// "Information" or "Error".
        /// </summary>
        public static void LogEntry(string source, string message, string level)
        {
            EventLogEntryType type;
            if (!Enum.TryParse(level, out type))
                type = EventLogEntryType.Information;
            Trace.WriteLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}: {3}", DateTime.Now, type, source, message));
            try
            {
                EventLog.WriteEntry(source, message, type);
            }
            catch (Exception)
            {
                // No event log, or no right to create the source: the trace line is kept.
            }
        }
    }
}
