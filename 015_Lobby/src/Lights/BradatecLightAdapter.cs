using System.Collections.Generic;

/// <summary>
/// The light controller of the legacy Bradatec board. Its light animations are the engine's
/// timelines, whose CabinetLightDataSenders give the colours to BradatecLightManager; here it
/// keeps which light settings are playing.
/// </summary>
public class BradatecLightAdapter : AbstractLightController
{
    private readonly Dictionary<string, GoldfingerLightSettings> playing = new Dictionary<string, GoldfingerLightSettings>();

    public override void Play(string id, GoldfingerLightSettings lightSetting)
    {
        playing[id] = lightSetting;
    }

    public override bool IsPlaying(string id)
    {
        return playing.ContainsKey(id);
    }

    public override void Stop(string id, float fadeOut = 0, bool callOnEnded = false)
    {
        playing.Remove(id);
    }

    public override void StopAll()
    {
        playing.Clear();
    }

    public override void ProcessFrameUpdate(float deltaTime)
    {
    }
}
