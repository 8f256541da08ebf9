/*
 * Adapts ILog to the global Serilog logger. Each event is tagged with a fixed-width class name and
 * a shared state label, which fill the two columns of the file template set up in LoggerFactory.
 */
using System;
using com.telbeno.common.utils;
using Serilog;
using Serilog.Context;
using Serilog.Events;

namespace com.telbeno.common.log
{
    public class SerilogLogger : com.telbeno.common.log.ILog
    {
        /// <summary>
        /// Static, so setting currentState through any instance changes the label on lines from
        /// every logger. Sixteen spaces keep the column aligned before any state is set.
        /// </summary>
        private static string _internaCurrentState = "                ";

        public string className;

        public SerilogLogger()
        {
        }

        public void configure(Type clazz)
        {
            // Uses the same width of 16 as currentState, so both template columns keep a fixed
            // size.
            className = StringUtil.padStringToSize(16, clazz.Name);
        }

        public void debug(string log, params object[] args)
        {
            // Both properties are pushed only for this call and popped in reverse order by the
            // using blocks. They therefore don't carry over to later events on the same thread.
            using (LogContext.PushProperty("ClassName", className))
            using (LogContext.PushProperty("CurrentState", _internaCurrentState))
                Serilog.Log.Logger.Debug(log, args);
        }

        public void error(string log, params object[] args)
        {
            using (LogContext.PushProperty("ClassName", className))
            using (LogContext.PushProperty("CurrentState", _internaCurrentState))
                Serilog.Log.Logger.Error(log, args);
        }

        public void fatal(string log, params object[] args)
        {
            using (LogContext.PushProperty("ClassName", className))
            using (LogContext.PushProperty("CurrentState", _internaCurrentState))
                Serilog.Log.Logger.Fatal(log, args);
        }

        public void info(string log, params object[] args)
        {
            using (LogContext.PushProperty("ClassName", className))
            using (LogContext.PushProperty("CurrentState", _internaCurrentState))
                Serilog.Log.Logger.Information(log, args);
        }

        public void warn(string log, params object[] args)
        {
            using (LogContext.PushProperty("ClassName", className))
            using (LogContext.PushProperty("CurrentState", _internaCurrentState))
                Serilog.Log.Logger.Warning(log, args);
        }

        public string currentState
        {
            get => _internaCurrentState;
            // Stores the padded form, so the getter can return something different from what was
            // assigned.
            set => _internaCurrentState = StringUtil.padStringToSize(16, value);
        }
    }
}
