/*
 * Defines the contract that each board-specific light driver implements: play, query and stop
 * named light settings by id, and advance animation from a shared per-frame tick. The
 * initialization and game-light hooks are optional overrides that do nothing by default, so a
 * driver overrides only what its board needs.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractLightController : MonoBehaviour
{
    public abstract void Play(string id, GoldfingerLightSettings lightSetting);
    public abstract bool IsPlaying(string id);
    public abstract void Stop(string id, float fadeOut = 0, bool callOnEnded = false);
    public abstract void StopAll();
    public abstract void ProcessFrameUpdate(float deltaTime);

    public virtual void Initialize()
    {
    }

    public virtual void InitializeSystemLights(int schema, Dictionary<string, GoldfingerLightSettings> lightsCollection)
    {
    }

    public virtual void InitializeGameLights(Dictionary<string, GoldfingerLightSettings> lightsCollection)
    {
    }

    public virtual void DestroyGameLights()
    {
    }

    #region LEGACY (Bradatec)

    [System.Obsolete("This is a legacy code supporting the Bradatec board.")]
    public virtual CabinetLightTimelineSetup GetSetup(string id)
    {
        return null;
    }

    [System.Obsolete("This is a legacy code supporting the Bradatec board.")]
    public virtual void StopAll(float fadeOut, bool includePausedTimelines = false, bool callOnEnded = false)
    {
    }

    #endregion
}
