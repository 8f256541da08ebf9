/*
 * Creates a separate HydraLogger for each requested type, and stores the directory and current
 * file paths that HydraLogger writes on configure and rotation.
 */
namespace com.telbeno.common.log {
    using System;

    public class LoggerFactory {

        public static string logDirectory;

        public static string currentLogFileName;

        public static string currentPlayerLogFilename;

        public static ILog getLogger(Type clazzType) {
            ILog log = new HydraLogger();
            log.initialize(clazzType);
            return log;
        }

        public static void stopLogging() {
        }
    }
}
