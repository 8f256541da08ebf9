/// <summary>
/// The light manager of one bezel board; issue 13 sends the lights data to the board.
/// </summary>
public class ReplayerLightManager : AbstractLightManager
{
    public override BezelLightsSettings Settings { get; protected set; } = new BezelLightsSettings();

    public override void Initialize()
    {
    }

    public override void ProcessLightsData()
    {
    }
}
