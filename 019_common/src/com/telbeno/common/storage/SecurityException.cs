/*
 * Storage exception carrying an optional corrupted path and lockup flag from its constructor;
 * screenMessage and type are assigned by callers afterwards.
 */
using System;

namespace com.telbeno.common.storage
{
    public class SecurityException : Exception
    {
        public bool lockup = false;
        public string corruptedPath = null;
        public string screenMessage;
        public SecurityExceptionType type;

        public SecurityException(string message, string corruptedPath = null, bool lockup = false) : base(message)
        {
            this.corruptedPath = corruptedPath;
            this.lockup = lockup;
        }
    }
}
