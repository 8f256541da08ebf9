// Stands in for the DBXSync Dropbox package: the progress of one transfer.
namespace DBXSync
{
    public class TransferProgressReport
    {
        public long bytesTransferred;
        public long totalBytes;

        public TransferProgressReport(long bytesTransferred, long totalBytes)
        {
            this.bytesTransferred = bytesTransferred;
            this.totalBytes = totalBytes;
        }
    }
}
