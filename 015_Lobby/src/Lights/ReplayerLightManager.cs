// Stand-in for the Replayer board's light manager (no device library for that board here).
/// <summary>
/// Here it sends no lights data.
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
