/*
 * Static string and ASCII byte helpers: fixed-width padding, stripping to letters and digits,
 * cleaning NUL-padded native text, and joining strings into arrays taken from ByteArrayPool that
 * travel as ByteArraySpan.
 */
using System.Text;
using System.Text.RegularExpressions;

namespace com.telbeno.common.utils
{
    using System.Linq;

    public class StringUtil
    {
        private static Regex simpleFormRgx = new Regex("[^a-zA-Z0-9]");
        private static Regex onlyAlpha = new Regex("[^a-zA-Z0-9]");

        /// <summary>
        /// Truncates, then pads with spaces to exactly w chars: w=5 turns "abcdefg" into "abcde"
        /// and "ab" into "ab   ".
        /// </summary>
        public static string padStringToSize(int w, string tmp)
        {
            if (tmp.Length > w)
            {
                tmp = tmp.Remove(w);
            }

            return tmp.PadRight(w);
        }

        /// <summary>
        /// Lowercases, then drops every char outside ASCII letters and digits: "Bill-Acceptor 2"
        /// becomes "billacceptor2".
        /// </summary>
        public static string toSimpleForm(string tmp)
        {
            tmp = tmp.ToLower();
            tmp = simpleFormRgx.Replace(tmp, "");
            return tmp;
        }

        public static string nativeStringCleanup(string data)
        {
            var result = "";

            if (data != null)
            {
                result = data.Replace("\0", string.Empty).Trim();
            }

            return result;
        }

        public static string nativeBytesToString(byte[] buffer, int offset, int maxLength)
        {
            int maxIndex = offset + maxLength;
            // Stops at the first zero byte; with no zero in range, all maxLength bytes decode.
            // Offset plus maxLength must lie within the buffer.
            for (int i = offset; i < maxIndex; ++i)
            {
                if ((buffer[i] == 0))
                {
                    return System.Text.Encoding.ASCII.GetString(buffer, offset, i - offset);
                }
            }

            return System.Text.Encoding.ASCII.GetString(buffer, offset, maxLength);
        }

        public static string onlyAlphanumeric(string? source, params char[] allowed)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // char.IsLetterOrDigit accepts Unicode letters too, unlike toSimpleForm; source must
            // not be null.
            foreach (var c in source.ToCharArray())
                if (char.IsLetterOrDigit(c) || (allowed != null && allowed.Contains(c)))
                    stringBuilder.Append(c);
            return stringBuilder.ToString();
        }

        public static unsafe ByteArraySpan stringPoolJoinAsciiGetBytes(string[] strings, char splitChar, int expectedSize)
        {
            byte[] byteArray = ByteArrayPool.getArray(expectedSize);
            int actualLength = 0;
            // Every string, the last one included, is followed by splitChar: ["ab", "c"] with ','
            // gives "ab,c," and actualLength 5. If the array is too small, GetBytes throws.
            foreach (var str in strings)
            {
                var strSize = Encoding.ASCII.GetBytes(str, 0, str.Length, byteArray, actualLength);
                actualLength += strSize;
                // Pinning gives a stable pointer for the single-char GetBytes overload.
                fixed (byte* fixedBytes = byteArray)
                {
                    actualLength += Encoding.ASCII.GetBytes(&splitChar, 1, fixedBytes + actualLength, byteArray.Length - actualLength);
                }
            }

            var resultData = new ByteArraySpan() { array = byteArray, actualLength = actualLength };
            return resultData;
        }

        public static ByteArraySpan asSingleAsciiByteArraySpan(string s)
        {
            int requestSize = s.Length * 4 + 1; // quick calculation to ensure we have enough space
            var bytes = ByteArrayPool.getArray(requestSize);
            // ASCII writes one byte per char, so actualLength equals s.Length; chars outside ASCII
            // become '?'.
            int actualLength = Encoding.ASCII.GetBytes(s, 0, s.Length, bytes, 0);
            var resultData = new ByteArraySpan() { array = bytes, actualLength = actualLength };
            return resultData;
        }
    }
}
