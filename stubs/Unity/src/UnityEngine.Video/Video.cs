// Stands in for the engine's video player: a clip plays for its length on the stand-in's clock; no picture is made.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        /// <summary>
        /// Seconds; set by whoever makes the clip, as the engine reads it from the asset.
        /// </summary>
        public double length { get; set; }
    }

    public partial class VideoPlayer : Behaviour
    {
        private float startedAt;
        private bool playing;

        public VideoClip clip { get; set; }

        public bool isLooping { get; set; }

        public float playbackSpeed { get; set; } = 1f;

        /// <summary>
        /// The frame shown, at 30 frames a second of the clip; -1 before it plays.
        /// </summary>
        public long frame => playing ? (long)((Time.time - startedAt) * playbackSpeed * 30f) : -1;

        public bool isPlaying => playing && clip != null && (isLooping || Time.time < startedAt + clip.length / playbackSpeed);

        public void Play()
        {
            startedAt = Time.time;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
