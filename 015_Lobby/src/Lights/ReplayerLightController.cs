// Stand-in for the Replayer board's light controller (no device library for that board here).
using System.Collections.Generic;

/// <summary>
/// Here it keeps which light settings would play on the board.
/// </summary>
public class ReplayerLightController : AbstractLightController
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
