/*
 * Sets up the process-wide Serilog logger and hands out per-class ILog wrappers that write through
 * it. The logger writes to a size-rolled UTF-8 file and can also feed one extra sink. startLogging
 * must run first: it builds the timestamped file name, opens the shared level switch fully and
 * assigns Serilog.Log.Logger. setMinimumLevel later moves that same switch at runtime without
 * rebuilding the logger, and stopLogging flushes and closes it.
 */
using System;
using System.IO;
using System.Text;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace com.telbeno.common.log
{
    public class LoggerFactory
    {
        /// <summary>
        /// Set by configureLogFilename. It holds the directory and full path of the file the
        /// current logger writes to.
        /// </summary>
        public static string logDirectory;
        public static string currentLogFileName;
        
        /// <summary>
        /// One switch is shared by every logger built here. The file sink's own Verbose floor lets
        /// this switch alone decide what gets written.
        /// </summary>
        private static readonly LoggingLevelSwitch levelSwitch = new LoggingLevelSwitch(LogEventLevel.Information);

        public static void startLogging(string logDirectory, string name, ILogEventSink extra = null)
        {
            configureLogFilename(logDirectory, name);
            
            // Starts fully open, so every event is logged until setMinimumLevel narrows it.
            levelSwitch.MinimumLevel = LogEventLevel.Verbose;


            // The template reads ClassName and CurrentState, which SerilogLogger pushes into the
            // log context. Enrich.FromLogContext is what makes them appear in the output. Files
            // roll at about 1 MB, and up to 100 of them are kept.
            var logger = new LoggerConfiguration()
                         .Enrich.FromLogContext()
                         .MinimumLevel.ControlledBy(levelSwitch)
                         .WriteTo.File(currentLogFileName,
                                       LogEventLevel.Verbose,
                                       "{Timestamp:HH:mm:ss\\.fff} {Level:u5} [ {ClassName} | {CurrentState} ] {Message:lj}{NewLine}{Exception}",
                                       shared:true,
                                       encoding: Encoding.UTF8,
                                       buffered: false,
                                       fileSizeLimitBytes:1000000,
                                       rollOnFileSizeLimit:true,
                                       retainedFileCountLimit:100
                                       );
            // The extra sink is added to the same configuration before CreateLogger, so it sees
            // the same events under the same level switch.
            if (extra != null)
            {
                logger.WriteTo.Sink(extra);
            }

            Serilog.Log.Logger = logger.CreateLogger();
        }

        public static void configureLogFilename(string newLogDirectory, string deviceId)
        {
            DirectoryInfo di = new DirectoryInfo(newLogDirectory);
            if (!di.Exists)
            {
                di.Create();
            }

            // Brackets and dots are used instead of colons, so the stamp is valid inside a file
            // name on Windows.
            var td = DateTime.Now.ToString("[yyyy-MM-dd]-[HH.mm.ss]");

            // Joined with '/' rather than Path.Combine. The result has the shape
            // directory/deviceId-[date]-[time].log.
            currentLogFileName = newLogDirectory + "/" + deviceId +"-"+td  + ".log";
            logDirectory = newLogDirectory;
        }

        public static void stopLogging()
        {
            Serilog.Log.CloseAndFlush();
            GC.Collect();
        }

        public static void setMinimumLevel(string name)
        {
            // Any name not listed leaves the level unchanged. Null or empty selects Debug, not the
            // Information level the switch was created with.
            switch (name)
            {
                case "verbose":
                    levelSwitch.MinimumLevel = LogEventLevel.Verbose;
                    break;
                case null:
                case "":
                case "debug":
                    levelSwitch.MinimumLevel = LogEventLevel.Debug;
                    break;
                case "information":
                    levelSwitch.MinimumLevel = LogEventLevel.Information;
                    break;
                case "warning":
                    levelSwitch.MinimumLevel = LogEventLevel.Warning;
                    break;
                case "error":
                    levelSwitch.MinimumLevel = LogEventLevel.Error;
                    break;
                case "fatal":
                    levelSwitch.MinimumLevel = LogEventLevel.Fatal;
                    break;
            }
        }

        /// <summary>
        /// Each call returns a new wrapper that holds only the padded class name. It reads
        /// Serilog.Log.Logger at every log call, so wrappers created before startLogging still
        /// write to the logger assigned later.
        /// </summary>
        public static ILog getLogger(Type clazz)
        {
            SerilogLogger logger = new SerilogLogger();
            logger.configure(clazz);
            return logger;
        }
    }
}
