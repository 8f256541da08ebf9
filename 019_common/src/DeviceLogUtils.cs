/*
 * Writes debug text from serial devices to one log file per device type, with one background
 * thread per device. configureDeviceLog opens the file and registers a callback that queues each
 * message and signals an event. It then starts the consumer, which wakes on that signal or every
 * 500 ms, drains the queue and appends timestamped lines. StopAllDevicesLogging only clears each
 * running flag, and the consumer closes its own stream when it exits. StartAllDevicesLogging waits
 * for that exit before it opens a new file and a new thread.
 */
using com.telbeno.common.clock;
using com.telbeno.common.hal;
using com.telbeno.common.log;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine.Profiling;

public class DeviceLogUtils
{
    private class DeviceLog
    {
        public ConcurrentQueue<string> data = new ConcurrentQueue<string>();
        public AutoResetEvent waitLock = new AutoResetEvent(false);
        public volatile bool running = true;
        /// <summary>
        /// Clock time the current file was named from; the consumer compares each message's day
        /// against it to decide on rotation.
        /// </summary>
        public System.DateTime time;
        public StreamWriter stream;
        public Thread consumer;
        public IClock clock;
        public string type;
    }

    private static Dictionary<string, DeviceLog> deviceLogs = new Dictionary<string, DeviceLog>();

    public static StreamWriter createDeviceLogStream(string deviceType, System.DateTime time)
    {
        // A file name is the device type, a dash, the bracketed date and time pattern and ".log".
        // FileMode.CreateNew throws if that name already exists, for example when two streams for
        // one type are opened within the same second.
        string timeStamp = time.ToString("[yyyy-MM-dd]-[HH.mm.ss]");
        string fileName = deviceType + "-" + timeStamp + ".log";
        return new StreamWriter(new FileStream(Path.Combine(LoggerFactory.logDirectory, fileName), FileMode.CreateNew, FileAccess.Write, FileShare.Read));
    }

    public static void configureDeviceLog(string deviceType, HALSerialInterface debugDevice, IClock clock)
    {
        System.DateTime time = clock.getCurrentDatetime();
        DeviceLog deviceLog = new DeviceLog();
        StreamWriter stream = createDeviceLogStream(deviceType, time);
        deviceLog.time = time;
        deviceLog.stream = stream;
        deviceLog.type = deviceType;
        deviceLog.clock = clock;
        // Replaces any earlier entry for the same type. The callback looks the entry up again for
        // every message, so it follows the replacement.
        deviceLogs[deviceType] = deviceLog;

        debugDevice.setDebugStatusCallback((string text) =>
           {
               ConcurrentQueue<string> log = deviceLogs[deviceType].data;
               log.Enqueue(text);
               deviceLogs[deviceType].waitLock.Set();
           });

        StartDeviceLogging(deviceLog);
    }

    private static void StopDeviceLogging(DeviceLog deviceLog)
    {
        if (deviceLog == null)
        {
            return;
        }
        // Only clears the flag. The consumer may still wait up to 500 ms and then finish its drain
        // pass before it closes the stream.
        deviceLog.running = false;
    }

    public static void StopAllDevicesLogging()
    {
        if (deviceLogs == null) { return; }
        foreach (DeviceLog deviceLog in deviceLogs.Values)
        {
            StopDeviceLogging(deviceLog);
        }
    }

    private static void StartDeviceLogging(DeviceLog deviceLog)
    {
        System.DateTime time = default(System.DateTime);
        string deviceType = deviceLog.type;
        if (deviceLog.consumer != null && deviceLog.consumer.IsAlive)
        {
            // A live consumer whose flag is still set is already logging, so a second start does
            // nothing.
            if (deviceLog.running) { return; }
            // A stop is still draining; let it finish and close its stream first.
            deviceLog.consumer.Join();
        }
        // Past this point the thread is either null or has ended, because of the return or Join
        // above. A thread no longer Unstarted has closed its stream, so a fresh file is opened.
        // The queue object is kept, so messages that arrived while stopped go into the new file.
        if (deviceLog.consumer != null && (deviceLog.consumer.ThreadState & ThreadState.Unstarted) == 0)
        {
            // The previous consumer has finished and closed its stream, so open a new one.
            deviceLog.time = deviceLog.clock.getCurrentDatetime();
            deviceLog.stream = createDeviceLogStream(deviceType, deviceLog.time);
            deviceLog.running = true;
            deviceLog.consumer = null;
        }
        // The first start from configureDeviceLog arrives here with no thread and uses the stream
        // configure opened.
        if (deviceLog.consumer == null)
        {
            deviceLog.consumer = new Thread(() =>
           {
               CustomSampler Sample = CustomSampler.Create(deviceType + "Device Log");
               while (deviceLog.running)
               {
                   // Wakes on a message signal or after 500 ms, so a cleared flag is noticed
                   // within that time even when nothing is logged.
                   deviceLog.waitLock.WaitOne(500);
                   string message;
                   while (deviceLog.data.TryDequeue(out message))
                   {
                       try
                       {
                           time = deviceLog.clock.getCurrentDatetime();
                           // Only the day of the year is compared. When it differs, the file is
                           // closed and a new one is named from the current clock time.
                           if (deviceLog.time.DayOfYear != time.DayOfYear)
                           {
                               //Creates a new file when the day changes
                               deviceLog.stream.Close();
                               deviceLog.stream = createDeviceLogStream(deviceType, time);
                               deviceLog.time = time;
                           }
                           // The "S" time is the system wall clock; the "H" time is the injected
                           // clock read just above.
                           deviceLog.stream.WriteLine("S " + System.DateTime.Now.ToString("HH:mm:ss.fff") + "| H " + time.ToString("HH:mm:ss.fff") + " | " + message);
                           // Flushing after every line keeps the file current for readers, which
                           // FileShare.Read allows while it is open.
                           deviceLog.stream.Flush();

                       }
                       catch (System.Exception e)
                       {
                           deviceLog.stream.Close();
                       }
                   }
               }
               // Reached once running is false; the consumer thread, not the stopper, closes the
               // file.
               deviceLog.stream.Close();
               Profiler.EndThreadProfiling();
           });
        }
        // A background thread does not keep the process alive at exit.
        deviceLog.consumer.IsBackground = true;
        deviceLog.consumer.Start();
    }

    public static void StartAllDevicesLogging()
    {
        if (deviceLogs == null) { return; }
        foreach (DeviceLog deviceLog in deviceLogs.Values)
        {
            StartDeviceLogging(deviceLog);
        }
    }
}
