using System;
using System.Text;

namespace Bradatec.LibQLed
{
    /// <summary>
    /// Conversions between the native library's C strings and version fields and .NET types.
    /// </summary>
    internal static class LibUtils
    {
        /// <summary>Text of a fixed-size C string buffer, up to its first NUL.</summary>
        public static string FromCString(byte[] buffer)
        {
            if (buffer == null)
                return string.Empty;
            int length = Array.IndexOf(buffer, (byte)0);
            return Encoding.ASCII.GetString(buffer, 0, length < 0 ? buffer.Length : length);
        }

        /// <summary>NUL-terminated ASCII bytes of s; null stays null (no device name given).</summary>
        public static byte[] ToCString(string s)
        {
            if (s == null)
                return null;
            byte[] bytes = new byte[s.Length + 1];
            Encoding.ASCII.GetBytes(s, 0, s.Length, bytes, 0);
            return bytes;
        }

        /// <summary>One byte per part, most significant first: 0x01020304 is 1.2.3.4.</summary>
        public static Version ToVersion(uint version)
        {
            return new Version((int)(version >> 24), (int)((version >> 16) & 0xff), (int)((version >> 8) & 0xff), (int)(version & 0xff));
        }

        /// <summary>16 bits per part, most significant first.</summary>
        public static Version ToVersion(ulong version)
        {
            return new Version((int)(version >> 48), (int)((version >> 32) & 0xffff), (int)((version >> 16) & 0xffff), (int)(version & 0xffff));
        }

        /// <summary>One byte per part in array order, e.g. { 1, 2 } is 1.2 and { 1, 2, 3, 4 } is 1.2.3.4.</summary>
        public static Version ToVersion(byte[] version)
        {
            switch (version.Length)
            {
                case 2: return new Version(version[0], version[1]);
                case 3: return new Version(version[0], version[1], version[2]);
                default: return new Version(version[0], version[1], version[2], version[3]);
            }
        }
    }
}
