using com.telbeno.common.hal;

namespace com.telbeno.common.touchbar
{
    /// <summary>
    /// The touch bar below the screen. The cabinet drives it only when it is enabled.
    /// </summary>
    public interface ITouchBar : HALInterface
    {
        bool isEnabled();
    }
}
