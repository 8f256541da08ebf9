/*
 * Collects log entries from any thread into a fixed ring of 1000 reusable LogData slots, and one
 * background thread writes them out as pipe-separated text lines. Producers fill the slot at
 * poolIndex under the pool lock and signal the flusher. The flusher reads the slot at flushIndex,
 * writes it to the main or player file and then advances under the same lock. configure must run
 * first; before that every log call is silently dropped. Files are reopened under new names when
 * the calendar day changes, and Dispose stops the loop, which then closes both streams.
 */
namespace com.telbeno.common.log {
    using System;
    using System.IO;
    using System.Text;
    using System.Threading;

    public class HydraLogger : ILog {
        /// <summary>
        /// Each type label is five bytes long because the flusher writes exactly five bytes of it.
        /// </summary>
        public static readonly byte[] INFOR_TYPE = System.Text.Encoding.ASCII.GetBytes("INFO ");
        public static readonly byte[] WARNI_TYPE = System.Text.Encoding.ASCII.GetBytes("WARN ");
        public static readonly byte[] ERROR_TYPE = System.Text.Encoding.ASCII.GetBytes("ERROR");
        public static readonly byte[] DEBUG_TYPE = System.Text.Encoding.ASCII.GetBytes("DEBUG");
        public static readonly byte[] EXCEP_TYPE = System.Text.Encoding.ASCII.GetBytes("EXCEP");

        private static readonly byte[] CRLF = new byte[] { 0x0D, 0x0A };
        private static readonly byte[] SEPARATOR = new byte[] { 0x7C };
        private static readonly byte[] PAREN_LEFT = new byte[] { 0x28 };
        private static readonly byte[] PAREN_RIGHT = new byte[] { 0x29 };


        /// <summary>
        /// Ring size; at most one fewer entry than this can be queued, since tryToSendToFlusher
        /// refuses once inQueue reaches 999.
        /// </summary>
        private static readonly int MAX_LOGS_BEFORE_BLOCKING = 1000;

        /// <summary>
        /// Width of the classname, state and category columns; shorter text is padded with spaces
        /// and longer text is cut.
        /// </summary>
        private static int COLUMN_SIZE = 17;
        /// <summary>
        /// Shared by all loggers, and queued entries keep a reference to these arrays, not a copy,
        /// so setting a state changes what entries still waiting in the ring will print.
        /// </summary>
        private static byte[] innerCurrentState = new byte[COLUMN_SIZE];
        private static byte[] innerPlayerCurrentState = new byte[COLUMN_SIZE];

        private byte[] classname = new byte[COLUMN_SIZE];

        private static bool running = true;

        private static AutoResetEvent addSignal = new AutoResetEvent(false);

        /// <summary>
        /// poolIndex is the next slot to fill, flushIndex the next to write, and inQueue the count
        /// between them; equal indexes mean the ring is empty.
        /// </summary>
        private static LogData[] logDataCircularPool = new LogData[MAX_LOGS_BEFORE_BLOCKING];
        private static int poolIndex = 0;
        private static int flushIndex = 0;
        private static int inQueue = 0;

        public static Action<byte[], byte[], byte[], Enum, Exception, bool, object[]> editorPlayerLogCallback;
        private static bool isConfigured = false;
        private static string basename;
        private static FileStream stream;
        private static FileStream playerLogStream;
        private static Thread flusher;

        private static DateTime today;

        public class LogExceptionData {
            public string exceptionName;
            public string message;
            public string stackTrace;
        }

        public class LogData {
            
            public byte[] type;
            public byte[] classname;
            public Enum category;
            public LogExceptionData e;
            public object[] data;
            public bool isPlayerLog;
            public byte[] currentState;

            /// <summary>
            /// The exception is reduced to its type name, message and stack trace while still on
            /// the caller's thread. When e is null, the e field is left as clear last set it.
            /// </summary>
            public void fill(byte[] currentState, byte[] type, byte[] classname, Enum category, Exception e, bool isPlayerLog, object[] data) {
                this.currentState = currentState;
                this.type = type;
                this.classname = classname;
                this.category = category;
                if (e != null) {
                    this.e = new LogExceptionData() {
                        exceptionName = e.GetType().Name,
                        message = e.Message,
                        stackTrace = e.StackTrace
                    };    
                }                
                this.isPlayerLog = isPlayerLog;
                this.data = data;
            }

            /// <summary>
            /// Drops references so a written slot does not keep the caller's data alive until it is
            /// reused; currentState and isPlayerLog are simply overwritten by the next fill.
            /// </summary>
            public void clear() {
                this.type = null;
                this.classname = null;
                this.category = null;
                this.e = null;
                this.data = null;
            }
        }

        public void initialize(Type clazzType) {
            HydraLogger.toFixedByteArray(classname, clazzType.Name, COLUMN_SIZE);
        }

        public static string currentState {
            set { HydraLogger.toFixedByteArray(innerCurrentState, value, COLUMN_SIZE); }
        }

        public static string playerCurrentState {
            set { HydraLogger.toFixedByteArray(innerPlayerCurrentState, value, COLUMN_SIZE); }
        }

        /// <summary>
        /// Non-ASCII characters become '?'. Example: "Foo" gives 'F','o','o' plus 14 spaces; a name
        /// longer than 17 is cut, and then the padding loop does not run.
        /// </summary>
        private static void toFixedByteArray(byte[] buffer, string name, int size) {
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(name);
            for (int i = 0; i < Math.Min(bytes.Length, size); i++)
                buffer[i] = bytes[i];
            for (int i = 0; i < COLUMN_SIZE - bytes.Length; i++)
                buffer[i+bytes.Length] = 0x20;
        }

        /// <summary>
        /// Order matters: slots must exist and the files must be open before the flusher starts,
        /// and isConfigured is set last so no entry is queued before that.
        /// </summary>
        public static void configure(string directory, string prefix) {
            Directory.CreateDirectory(directory);
            HydraLogger.basename = Path.Combine(directory, prefix);
            LoggerFactory.logDirectory = directory;
            for (int i = 0; i < MAX_LOGS_BEFORE_BLOCKING; i++) {
                logDataCircularPool[i] = new LogData();
            }
            createLogFile();

            HydraLogger.flusher = new Thread(HydraLogger.FlushLoop);
            // As a background thread it does not keep the process alive on exit.
            HydraLogger.flusher.IsBackground = true;
            HydraLogger.flusher.Start();
            HydraLogger.isConfigured = true;    
        }


        private static void createLogFile() {
            HydraLogger.today = DateTime.Now;
            // Both file names carry the open time, and FileMode.Create replaces any file of the
            // same name. FileShare.Read lets other readers open them while they are being written.
            string dayTime = HydraLogger.today.ToString("[yyyy-MM-dd]-[HH.mm.ss]");
            string fullLogsPath = HydraLogger.basename + "-" + dayTime + ".log";
            string playerLogsPath = HydraLogger.basename + "-PLAYER-" + dayTime + ".log";

            HydraLogger.stream = new FileStream(fullLogsPath , FileMode.Create, FileAccess.Write, FileShare.Read);
            HydraLogger.playerLogStream = new FileStream(playerLogsPath , FileMode.Create, FileAccess.Write, FileShare.Read);

            LoggerFactory.currentLogFileName = fullLogsPath;
            LoggerFactory.currentPlayerLogFilename = playerLogsPath;
        }

        /// <summary>
        /// Only peeks at the slot; the flusher advances flushIndex through gonext after the line is
        /// written, so the producer cannot reuse the slot while it is being read.
        /// </summary>
        private static bool tryToGetCurrentLogData(out LogData logdata) {
            lock (logDataCircularPool) {
                if (HydraLogger.flushIndex != HydraLogger.poolIndex) {
                    logdata = logDataCircularPool[flushIndex];
                    return true;
                } else {
                    logdata = null;
                    return false;
                }
            }
        }

        private static void FlushLoop() {
            // A scratch buffer for the timestamp, also handed to LogUtils for formatting values.
            byte[] dateTimeBuffer = new byte[1024];
            while(HydraLogger.running) {
                // Wakes on a new entry or after 100 ms at most, so a change to running is noticed
                // even when nothing is logged.
                HydraLogger.addSignal.WaitOne(100);
                LogData logdata = null;
                try {
                    while (tryToGetCurrentLogData(out logdata)) {
                        FileStream stream = logdata.isPlayerLog ? playerLogStream : HydraLogger.stream;
                        DateTime now = DateTime.Now;
                        // Compares the date of the current files with now; on a new day both files
                        // are replaced and the stream is looked up again, because the old one was
                        // closed.
                        if (!(today.Day == now.Day &&
                              today.Month == now.Month &&
                              today.Year == now.Year)) {
                            HydraLogger.rotatelogfile();
                            stream = logdata.isPlayerLog ? playerLogStream : HydraLogger.stream;
                        }

                        // Line layout: timestamp|TYPE|classname|state|category|, then the
                        // exception as name(message)stack trace if there is one, then the data
                        // items, then CRLF.
                        int indexAfterDatetime = BufferUtils.datetimeToBuffer(now, dateTimeBuffer);
                        stream.Write(dateTimeBuffer, 0, indexAfterDatetime);                        
                        stream.Write(SEPARATOR, 0, 1);
                        stream.Write(logdata.type, 0, 5); // Fixed size 5.
                        stream.Write(SEPARATOR, 0, 1);
                        stream.Write(logdata.classname, 0, logdata.classname.Length);                        
                        stream.Write(SEPARATOR, 0, 1);
                        stream.Write(logdata.currentState, 0, innerCurrentState.Length);                        
                        stream.Write(SEPARATOR, 0, 1);
                        LogUtils.stringToStream(stream, Enum.GetName(logdata.category.GetType(), logdata.category), COLUMN_SIZE);
                        stream.Write(SEPARATOR, 0, 1);
                        if (logdata.e != null) {
                            LogUtils.stringToStream(stream, logdata.e.exceptionName, int.MaxValue);
                            stream.Write(PAREN_LEFT, 0, 1);
                            LogUtils.stringToStream(stream, logdata.e.message, int.MaxValue);
                            stream.Write(PAREN_RIGHT, 0, 1);
                            LogUtils.stringToStream(stream, logdata.e.stackTrace, int.MaxValue);
                        }
                        for (int i = 0; i < logdata.data.Length; i++) {
                            object obj = logdata.data[i];
                            // A null item prints as NULL; Type objects print their full name;
                            // objects and enums go through writeObjectToStream; every other type
                            // code goes through writePrimitiveToStream.
                            if (obj == null) {
                                LogUtils.stringToStream(stream, "NULL", int.MaxValue);
                            } else {
                                TypeCode code = LogUtils.getTypeCode(obj);
                                if (code == TypeCode.Object || obj.GetType().IsEnum) {
                                    if (obj is Type) {
                                        LogUtils.stringToStream(stream, ((Type)obj).FullName, int.MaxValue);
                                    } else {
                                        LogUtils.writeObjectToStream(dateTimeBuffer, stream, obj);
                                    }
                                } else {
                                    LogUtils.writePrimitiveToStream(code, dateTimeBuffer, stream, obj);
                                }
                            }
                        }
                        stream.Write(CRLF, 0, 2);
                        // Flushing after each line puts every entry on disk before the next one is
                        // handled.
                        stream.Flush();
                        HydraLogger.gonext(logdata);
                    }                    
                } catch (Exception e) {
                    // The failed entry is skipped, not retried, so one bad entry cannot stall the
                    // ring. The error text always goes to the main file, even for player entries.
                    HydraLogger.gonext(logdata);
                    HydraLogger.stream.Write(CRLF, 0, 2);
                    byte[] array = Encoding.UTF8.GetBytes("FAILED TO LOG " + e.Message + " " + e.StackTrace);
                    HydraLogger.stream.Write(array, 0, array.Length);
                    HydraLogger.stream.Write(CRLF, 0, 2);
                    HydraLogger.stream.Flush();
                }
            }
            // Reached only after Dispose sets running to false.
            closeStreams();
        }

        /// <summary>
        /// Clears and advances together under the pool lock so producers see the freed slot and the
        /// lower count at once.
        /// </summary>
        private static void gonext(LogData logdata) {
            lock (logDataCircularPool) {
                logdata?.clear();
                HydraLogger.incrementFlushIndex();    
            }
        }

        private static void rotatelogfile() {
            HydraLogger.closeStreams();
            createLogFile();
        }

        private static void closeStreams() {
            HydraLogger.stream.Flush();
            HydraLogger.stream.Close();
            HydraLogger.playerLogStream.Flush();
            HydraLogger.playerLogStream.Close();

        }

        /// <summary>
        /// Only signals the flusher; the streams are closed later, on the flusher thread, once its
        /// current wait and pass end.
        /// </summary>
        public static void Dispose() {
            HydraLogger.running = false;
        }

        public void INFO(Enum category, params object[] data) {
            sendToFlusher(innerCurrentState, INFOR_TYPE, classname, category, null, false, data);
        }

        public void WARNING(Enum category, params object[] data) {
            sendToFlusher(innerCurrentState, WARNI_TYPE, classname, category, null, false, data);
        }

        public void ERROR(Enum category, params object[] data) {
            sendToFlusher(innerCurrentState, ERROR_TYPE, classname, category, null, false, data);
        }

        public void DEBUG(Enum category, params object[] data) {
            sendToFlusher(innerCurrentState, DEBUG_TYPE, classname, category, null, false, data);
        }

        public void EXCEPTION(Enum category, Exception e, params object[] data) {
            sendToFlusher(innerCurrentState, EXCEP_TYPE, classname, category, e, false, data);
        }

        public void PLAYER_INFO(Enum category, params object[] data) {
            sendToFlusher(innerPlayerCurrentState, INFOR_TYPE, classname, category, null, true, data);
        }

        public void PLAYER_WARNING(Enum category, params object[] data) {
            sendToFlusher(innerPlayerCurrentState, WARNI_TYPE, classname, category, null, true, data);
        }

        public void PLAYER_ERROR(Enum category, params object[] data) {
            sendToFlusher(innerPlayerCurrentState, ERROR_TYPE, classname, category, null, true, data);
        }

        public void PLAYER_DEBUG(Enum category, params object[] data) {
            sendToFlusher(innerPlayerCurrentState, DEBUG_TYPE, classname, category, null, true, data);
        }

        public void PLAYER_EXCEPTION(Enum category, Exception e, params object[] data) {
            sendToFlusher(innerPlayerCurrentState, EXCEP_TYPE, classname, category, e, true, data);
        }

        /// <summary>
        /// Queues the same entry twice, first to the player file and then to the main file.
        /// </summary>
        public void BOTH_DEBUG(Enum category, params object[] data) {
            PLAYER_DEBUG(category, data);
            DEBUG(category, data);
        }

        public void debug(string log, params object[] args) {
            DEBUG(LogCategory.RAW, withMessage(log, args));
        }

        public void info(string log, params object[] args) {
            INFO(LogCategory.RAW, withMessage(log, args));
        }

        public void error(string log, params object[] args) {
            ERROR(LogCategory.RAW, withMessage(log, args));
        }

        /// <summary>
        /// Puts the format string first and the arguments after it without formatting them;
        /// debug("x {0}", 5) queues ["x {0}", 5].
        /// </summary>
        private static object[] withMessage(string log, object[] args) {
            object[] data = new object[args.Length + 1];
            data[0] = log;
            args.CopyTo(data, 1);
            return data;
        }

        /// <summary>
        /// Blocks the calling thread, retrying every 100 ms while the ring is full; after Dispose
        /// the entry is dropped.
        /// </summary>
        private static void sendToFlusher(byte[] currentState, byte[] type, byte[] classname, Enum category, Exception e, bool isPlayerLog, object[] data) {
            if(!isConfigured) return;
            while (HydraLogger.running && !tryToSendToFlusher(currentState, type, classname, category, e, isPlayerLog, data)) {
                Thread.Sleep(100);
            }
        }

        private static bool tryToSendToFlusher(byte[] currentState, byte[] type, byte[] classname, Enum category, Exception e, bool isPlayerLog, object[] data) {
            lock (logDataCircularPool) {
                // Refusing at 999 leaves one slot always empty, so poolIndex can never wrap onto
                // flushIndex and look like an empty ring.
                if (inQueue < MAX_LOGS_BEFORE_BLOCKING - 1) {
                    LogData logdata = logDataCircularPool[poolIndex];
                    logdata.fill(currentState, type, classname, category, e, isPlayerLog, data);
                    incrementPoolIndex();
                    addSignal.Set();
                    return true;
                } else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Both increment methods must be called with the pool lock held, since inQueue is shared
        /// by producers and the flusher.
        /// </summary>
        private static void incrementPoolIndex() {
            poolIndex++;
            if (poolIndex == MAX_LOGS_BEFORE_BLOCKING)
                poolIndex = 0;
            inQueue++;
        }

        private static void incrementFlushIndex() {
            flushIndex++;
            if (flushIndex == MAX_LOGS_BEFORE_BLOCKING)
                flushIndex = 0;
            inQueue--;
        }
    }
}
