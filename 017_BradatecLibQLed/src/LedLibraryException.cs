/*
 * Wraps a native LED library result code in an exception that keeps it as ErrorCode and puts it in
 * a default message.
 */
using System;

namespace Bradatec.LibQLed
{
    public class LedLibraryException : ApplicationException
    {
        private const string DEFAULT_MESSAGE = @"LED library returned an error: {0}";

        public LibQLedResultCode ErrorCode { get; internal set; }

        /// <summary>
        /// The cast keeps codes that no enum member names, and the message then shows the bare
        /// number.
        /// </summary>
        public LedLibraryException(int code) : 
            this((LibQLedResultCode)code)
        {
        }

        public LedLibraryException(LibQLedResultCode code) :
            this(string.Format(DEFAULT_MESSAGE, code), code) 
        {}

        public LedLibraryException(string message, LibQLedResultCode code) : base(message)
        { 
            this.ErrorCode = code; 
        }
    }

}
