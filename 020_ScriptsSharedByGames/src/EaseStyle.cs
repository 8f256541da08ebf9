/// <summary>
/// The easing curves, each mapping 0..1 onto 0..1. Several spellings name one curve.
/// </summary>
public enum EaseStyle
{
    Linear,
    QuadIn,
    QuadOut,
    QuadInOut,
    CubicIn,
    CubicOut,
    CubicInOut,
    QuintIn,
    QuintOut,
    QuintInOut,
    SineIn,
    SineOut,
    SineInOut,
    ExpoIn,
    ExpoOut,
    ExpoInOut,
    CircleIn,
    CircleOut,
    CircleInOut,

    EaseQuadIn = QuadIn,
    EaseQuadOut = QuadOut,
    QuadEaseInOut = QuadInOut,
    CubicEaseInOut = CubicInOut,
    QuintEaseOut = QuintOut,
    CircleEaseInOut = CircleInOut,
}
