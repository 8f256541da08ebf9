/*
 * Exception carrying an optional corrupted path and a lockup flag. HAL.loadHalFromJSON rethrows it
 * instead of recording the device as failed.
 */
using System;

namespace com.telbeno.common.storage
{
    public class SecurityException : Exception
    {
        public bool lockup;
        public string corruptedPath;

        public SecurityException(string message, string corruptedPath=null, bool lockup=false) : base(message)
        {
            this.corruptedPath = corruptedPath;
            this.lockup = lockup;
        }
    }
}
