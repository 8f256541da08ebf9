/*
 * Records a checksum mismatch: the expected checksum and the checksum found for the file, stamped
 * with local time when built.
 */
using System;

namespace com.telbeno.cabinet.log
{
    public class InvalidChecksumError
    {
        public int id;
        public string expectedChecksum;
        public string fileChecksum;
        public DateTime timestamp;

        public InvalidChecksumError()
        {
        }

        /// <summary>
        /// This constructor leaves id at 0.
        /// </summary>
        public InvalidChecksumError(string expectedChecksum, string fileChecksum)
        {
            this.expectedChecksum = expectedChecksum;
            this.fileChecksum = fileChecksum;
            this.timestamp = DateTime.Now;
        }
    }
}
