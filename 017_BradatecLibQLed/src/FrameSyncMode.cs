/*
 * Declares three frame synchronization choices, numbered 0 to 2.
 */
namespace Bradatec.LibQLed
{
    public enum FrameSyncMode
    {
        RefreshRate = 0,
        VideoSync,
        Both
    }
}
