using System.Collections;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// Timeline helpers: play a director after a delay and wait for its end, and set its playback
/// speed.
/// </summary>
public static class PlayableDirectorExtensions
{
    /// <summary>
    /// Waits delay seconds, plays the director from startTime and ends when the director stops.
    /// </summary>
    public static IEnumerator PlayDelayed(this PlayableDirector director, float delay = 0f, double startTime = 0)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        director.time = startTime;
        director.Play();
        while (director.state == PlayState.Playing)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Sets the speed of the director's root playable, once its graph is built.
    /// </summary>
    public static void SetSpeed(this PlayableDirector director, double speed)
    {
        if (director.playableGraph.IsValid())
        {
            director.playableGraph.GetRootPlayable(0).SetSpeed(speed);
        }
    }
}
