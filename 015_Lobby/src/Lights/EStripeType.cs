/// <summary>
/// The bezel's light stripes.
/// </summary>
public enum EStripeType
{
    Top,
    Bottom,
    Left,
    Right,
    Belly
}
