using com.telbeno.common.hal;

/// <summary>
/// The bezel's pattern lights. Declared outside any namespace, like IPortInput, so the lobby needs
/// no using directive for it. The values of LightPattern are ordered: the lobby picks patterns by
/// range.
/// </summary>
public interface IPatternLight : HALInterface
{
    /// <summary>
    /// Which light board drives the bezel.
    /// </summary>
    LightControllerType getLightController();

    public enum LightControllerType
    {
        Bradatec,
        Goldfinger,
        Replayer
    }

    public enum LightPattern
    {
        Power,
        Service,
        Tilt,
        Feature,
        WinMouth,
        FillTransition
    }

    public enum LightBrightness
    {
        High,
        Medium,
        Low,
        Off
    }

    public enum LightColor
    {
        Red,
        Orange,
        Yellow,
        Green,
        Cyan,
        Blue,
        Magenta
    }
}
