namespace com.telbeno.common.log {
    using System;

    /// <summary>
    /// A logger for code that keeps none of its own: Log.Logger.EXCEPTION(category, e, ...).
    /// </summary>
    public static class Log {

        public static class Logger {

            private static readonly ILog logger = LoggerFactory.getLogger(typeof(Log));

            public static void EXCEPTION(Enum category, Exception e, params object[] data) {
                logger.EXCEPTION(category, e, data);
            }
        }
    }
}
