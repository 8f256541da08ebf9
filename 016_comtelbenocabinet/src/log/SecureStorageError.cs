/*
 * Value-type record of a secure storage error: description text and local creation time, with id
 * set to 0 by the constructor.
 */
using System;

namespace com.telbeno.cabinet.log
{
    public struct SecureStorageError
    {
        public int id;
        public string description;
        public DateTime timestamp;

        public SecureStorageError(string description)
        {
            this.description = description;
            this.timestamp = DateTime.Now;
            this.id = 0;
        }
    }
}
