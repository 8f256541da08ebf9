/*
 * Tracks the progress of a log upload. Anyone can read it, but the internal setters let only code
 * in the same assembly update it.
 */
using DBXSync;

namespace com.telbeno.cabinet.log
{
    public class UploadLogProgress
    {
        public enum UploadLogPhase
        {
            STARTING, GENERATING_WINDOWS_EVENT_LOGS, COMPRESSING_FILES, UPLOADING, FINISHED
        }

        public UploadLogPhase phase;
        public string ProgressMessage { get; internal set; }
        
        public string Error { get; internal set; }
        
        /// <summary>
        /// Starts as a (0, 0) report, so ProgressReport is not null before any transfer has
        /// reported.
        /// </summary>
        TransferProgressReport _progressReport = new TransferProgressReport(0, 0);
        public TransferProgressReport ProgressReport
        {
            get
            {
                return _progressReport;
            }
            internal set
            {
                _progressReport = value;
            }
        }
        
        public bool Finished { get; internal set; }

        /// <summary>
        /// Changes only the message and the error text; phase and Finished keep their current
        /// values.
        /// </summary>
        public void setupError(string errorMessage)
        {
            ProgressMessage = "Error";
            Error = errorMessage;
        }
    }
}
