namespace com.telbeno.common.utils
{
    public static class ByteArrayPool
    {
        /// <summary>
        /// An array of at least size bytes for the caller to keep. Nothing hands arrays back, so
        /// each call makes a new one.
        /// </summary>
        public static byte[] getArray(int size)
        {
            return new byte[size];
        }
    }
}
