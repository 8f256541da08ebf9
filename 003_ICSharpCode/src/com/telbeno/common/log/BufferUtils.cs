/*
 * Writes numbers, floats, doubles, dates and times as ASCII digits straight into a caller's byte
 * array, without building strings first. Every writer takes a start index and returns the index
 * just past its last byte, so calls chain by passing each result into the next call. The integer
 * overloads all widen to the long or ulong version, and negatives write a '-' and then the
 * magnitude. Fixed-width fields are made by calling fillZeros before numberToBuffer with the same
 * value. The caller must supply a buffer large enough; no length checks are made.
 */
namespace com.telbeno.common.log
{
    using System;

    public class BufferUtils
    {
        /// <summary>
        /// ASCII codes for '0', ':', '-', space, ',' and '"'; ZERO plus a digit value 0..9 gives
        /// that digit's character.
        /// </summary>
        public const byte ZERO = 0x30;
        public const byte COLON = 0x3a;
        public const byte DASH = 0x2d;
        public const byte SPACE = 0x20;
        public const byte COMMA = 0x2c;
        public const byte QUOTE = 0x22;

        public static int numberToBuffer(short value, byte[] buffer, int offset) { return numberToBuffer((long)value, buffer, offset); }
        public static int numberToBuffer(ushort value, byte[] buffer, int offset) { return numberToBuffer((ulong)value, buffer, offset); }
        public static int numberToBuffer(int value, byte[] buffer, int offset) { return numberToBuffer((long)value, buffer, offset); }
        public static int numberToBuffer(uint value, byte[] buffer, int offset) { return numberToBuffer((ulong)value, buffer, offset); }

        public static int numberToBuffer(long value, byte[] buffer, int offset)
        {
            // A negative value gets a leading '-' and is then written as its magnitude through the
            // unsigned overload, so offset must move past the dash first.
            if (value < 0)
            {
                value = -value;
                buffer[offset] = DASH;
                offset++;
            }
            return numberToBuffer((ulong)value, buffer, offset);
        }

        public static int numberToBuffer(ulong value, byte[] buffer, int offset)
        {
            int index = offset;
            // Zero needs its own case because the digit loop below would write nothing for it.
            if (value == 0)
            {
                buffer[index++] = ZERO;
                return index;
            }
            // Digits come out least significant first, e.g. 123 writes '3','2','1'; the reverse
            // below then turns that into "123" and offset+3 is returned.
            while (value != 0)
            {
                ulong remainder = value % 10;
                buffer[index++] = (byte)(ZERO + remainder);
                value /= 10;
            }
            reverse(buffer, offset, index - 1);
            return index;
        }

        /// <summary>
        /// Swaps bytes inward from both ends of the inclusive range [index, end] until they meet.
        /// </summary>
        private static void reverse(byte[] buffer, int index, int end)
        {
            while (end > index)
            {
                byte temp = buffer[end];
                buffer[end] = buffer[index];
                buffer[index] = temp;
                end--;
                index++;
            }
        }

        public static int floatToBuffer(float value, byte[] buffer, int decimals,  int index)
        {
            if (value < 0)
            {
                buffer[index] = DASH;
                index++;
                value = -value;
            }
            // Adds half of the last shown decimal place before truncating, so the output is
            // rounded: with 2 decimals 0.005 is added and 1.234 becomes 1.239, giving "1.23"
            // (within float precision).
            float temp = 0.5f;
            for (int i = 0; i < decimals; i++)
            {
                temp /= 10;
            }
            value += temp;
            index = numberToBuffer((int)value, buffer, index);
            buffer[index++] = (byte)'.';
            // Keeps only the fractional part, then scales it by 10^decimals so its integer part
            // holds the decimal digits to print.
            value -= (int)value;
            int factor = 1;
            for (int i = 0; i < decimals; i++)
            {
                factor *= 10;
            }
            value = factor * value;
            // Pads the fraction with leading zeros, e.g. 0.05 with 2 decimals scales to 5 and is
            // written "05". With 0 decimals a single digit still follows the point.
            index = fillZeros((int)value, buffer, index, decimals);
            index = numberToBuffer((int)value, buffer, index);
            return index;
        }

        public static int doubleToBuffer(double value, byte[] buffer, int decimals, int index)
        {
            if (value < 0)
            {
                buffer[index] = DASH;
                index++;
                value = -value;
            }
            double temp = 0.5;
            for (int i = 0; i < decimals; i++)
            {
                temp /= 10;
            }
            value += temp;
            index = numberToBuffer((long)value, buffer, index);
            buffer[index++] = (byte)'.';
            value -= (long)value;
            long factor = 1;
            for (int i = 0; i < decimals; i++)
            {
                factor *= 10;
            }
            value = factor * value;
            // Writes one '0' for each smaller power of ten the scaled fraction falls below: with 3
            // decimals and a value of 5, limits 100 and 10 both add a zero, giving "005".
            for (long limit = factor / 10; limit > 1 && (long)value < limit; limit /= 10)
            {
                buffer[index++] = ZERO;
            }
            index = numberToBuffer((long)value, buffer, index);
            return index;
        }

        /// <summary>
        /// Always writes from index 0 as "yyyy-MM-dd HH:mm:ss.fff" and returns its length.
        /// </summary>
        public static int datetimeToBuffer(DateTime time, byte[] buffer)
        {
            int offset = 0;
            offset = dateToBuffer(time, buffer, offset);
            buffer[offset++] = (byte)' ';
            offset = timeToBuffer(time, buffer, offset, true);
            return offset;
        }

        public static int dateToBuffer(DateTime time, byte[] buffer, int offset)
        {
            offset = fillZeros(time.Year, buffer, offset, 4);
            offset = numberToBuffer(time.Year, buffer, offset);
            buffer[offset++] = (byte)'-';
            offset = fillZeros(time.Month, buffer, offset, 2);
            offset = numberToBuffer(time.Month, buffer, offset);
            buffer[offset++] = (byte)'-';
            offset = fillZeros(time.Day, buffer, offset, 2);
            offset = numberToBuffer(time.Day, buffer, offset);
            return offset;
        }

        public static int timeToBuffer(DateTime time, byte[] buffer, int offset, bool millis)
        {
            offset = fillZeros(time.Hour, buffer, offset, 2);
            offset = numberToBuffer(time.Hour, buffer, offset);
            buffer[offset++] = (byte)':';
            offset = fillZeros(time.Minute, buffer, offset, 2);
            offset = numberToBuffer(time.Minute, buffer, offset);
            buffer[offset++] = (byte)':';
            offset = fillZeros(time.Second, buffer, offset, 2);
            offset = numberToBuffer(time.Second, buffer, offset);
            if (millis)
            {
                buffer[offset++] = (byte)'.';
                offset = fillZeros(time.Millisecond, buffer, offset, 3);
                offset = numberToBuffer(time.Millisecond, buffer, offset);
            }
            return offset;
        }

        /// <summary>
        /// Writes a '0' for each power of ten from 10 up to 10^(zeroCount-1) that value is below,
        /// so a following numberToBuffer fills exactly zeroCount digits when value is non-negative.
        /// Example: value 7, zeroCount 3 writes "00", then numberToBuffer writes "7".
        /// </summary>
        public static int fillZeros(int value, byte[] buffer, int offset, int zeroCount)
        {
            int comparator = 10;
            while (zeroCount - 1 > 0)
            {
                if (value < comparator)
                {
                    buffer[offset++] = (byte)'0';
                }
                zeroCount--;
                comparator *= 10;
            }
            return offset;
        }
    }
}
