using System;
using System.IO;
using System.Threading;
using com.telbeno.common.log;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.log
{
    /// <summary>
    /// Sends the debug logs, zipped, through the Dropbox client. There is none here (DropboxSync
    /// talks to nothing), so the zip stays in the temporary folder and that is logged.
    /// </summary>
    public static class UploadLog
    {
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(UploadLog));

        /// <summary>
        /// Runs on its own thread; Cabinet.model.isSendingLogs is true until it ends.
        /// </summary>
        public static void uploadLogs()
        {
            Cabinet.model.isSendingLogs = true;
            new Thread(() =>
            {
                try
                {
                    upload(compress(LoggerFactory.logDirectory, "logs"));
                }
                catch (Exception e)
                {
                    logger.EXCEPTION(LogCategory.LOG, e, "LOGS UPLOAD FAILED");
                }
                finally
                {
                    Cabinet.model.isSendingLogs = false;
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The folder zipped into the temporary folder, named after the cabinet's serial number.
        /// </summary>
        public static string compress(string folder, string name)
        {
            string zip = Path.Combine(Path.GetTempPath(), name + "_" + Cabinet.model.serial_number.Value + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
            ZipUtils.compressDirectory(folder, zip);
            return zip;
        }

        public static void upload(string file)
        {
            logger.ERROR(LogCategory.LOG, "NO DROPBOX CLIENT, NOT SENT: ", file);
        }
    }
}
