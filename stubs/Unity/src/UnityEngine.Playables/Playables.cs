// Stands in for the Unity engine's timelines: a director plays its asset's length on the stand-in's clock and shows nothing.
using System;

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing,
    }

    public enum DirectorUpdateMode
    {
        GameTime,
        Manual,
    }

    public partial class PlayableAsset
    {
        /// <summary>
        /// Seconds; set by whoever makes the asset, as the engine reads it from the timeline.
        /// </summary>
        public virtual double duration { get; set; }
    }

    /// <summary>
    /// The time moves on with the stand-in's clock in every update mode (there is no graph to
    /// evaluate by hand). At the end a looping director starts over; any other stops and raises
    /// stopped, Hold keeping its time at the end.
    /// </summary>
    public partial class PlayableDirector
    {
        public event Action<PlayableDirector> stopped;

        public PlayState state { get; private set; }

        public double time { get; set; }

        public double duration => playableAsset?.duration ?? 0;

        public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.None;

        public DirectorUpdateMode timeUpdateMode { get; set; }

        public void Play()
        {
            state = PlayState.Playing;
            FrameHook.Add(Step);
        }

        public void Stop()
        {
            FrameHook.Remove(Step);
            time = 0;
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            stopped?.Invoke(this);
        }

        public void Evaluate()
        {
        }

        private void Step()
        {
            time += Time.deltaTime;
            if (time < duration) return;
            if (extrapolationMode == DirectorWrapMode.Loop)
            {
                time = duration > 0 ? time % duration : 0;
                return;
            }
            double end = extrapolationMode == DirectorWrapMode.Hold ? duration : 0;
            Stop();
            time = end;
        }
    }
}
