using System;
using System.Runtime.InteropServices;

namespace DirectPCI
{
    /// <summary>Helper class meant to simplify C++/CLI code.</summary>
    internal class helper
    {
        /// <summary>Helper method.</summary>
        /// <param name="t">Pointer to a character string.</param>
        /// <returns>A string translation of the C++ char pointer.</returns>
        public static unsafe String toCLRString(sbyte* t)
        {
            // Marshal.PtrToStringAnsi copies the native text into a new managed string and yields
            // null for a null pointer, so a null native result reaches callers as a null string.
            return Marshal.PtrToStringAnsi((IntPtr)t);
        }
    }

    /// <summary>Custom attribute for documentation purposes.</summary>
    [AttributeUsage(AttributeTargets.All)]
    public class CommentAttribute : System.Attribute 
    {
        /// <summary>Comment to include with the attribute.</summary>
        private string comment;

        /// <summary>Constructor for a custom attribute.</summary>
        /// <param name="cmt">Comment to include.</param>
        public CommentAttribute(string cmt) 
        {
            this.comment = cmt;
        }

        /// <summary>Comment included with the attribute.</summary>
        public string Comment { get { return comment; } }
    }
}
