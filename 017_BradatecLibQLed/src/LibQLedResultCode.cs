/*
 * Names the native library's result codes: zero is success and each error is a negative number
 * from -1 to -8.
 */
namespace Bradatec.LibQLed
{
    public enum LibQLedResultCode
    {
        Q_SUCCESS = 0,
        QLED_ERROR_NO_DEVICE = -1,
        QLED_ERROR_DEV_ACCESS = -2,
        QLED_ERROR_TIMEOUT = -3,
        QLED_ERROR_INTERRUPT = -4,
        QLED_ERROR_NOMODULE = -5,
        QLED_ERROR_DEV_BUSY = -6,
        QLED_ERROR_BADPARAM = -7,
        QLED_ERROR_UNAVAILABLE = -8,
    }

}
