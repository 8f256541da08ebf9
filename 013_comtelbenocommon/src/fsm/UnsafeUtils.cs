using System;

namespace com.telbeno.common.fsm
{
    public static class UnsafeUtils
    {
        /// <summary>
        /// The number behind an enum value, so values can be compared with each other and with 0.
        /// </summary>
        public static long NumericType<T>(T enumValue) where T : struct, IConvertible
        {
            return Convert.ToInt64(enumValue);
        }
    }
}
