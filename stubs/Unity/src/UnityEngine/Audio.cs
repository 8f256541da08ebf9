// Stands in for the Unity engine: audio clips and sources. No sound is made; a source plays for its clip's length on the stand-in's clock.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>
        /// Seconds; set by whoever makes the clip, as the engine reads it from the asset.
        /// </summary>
        public float length { get; set; }

        public static AudioClip Create(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }
    }

    public partial class AudioSource : Behaviour
    {
        private float startedAt;
        private bool playing;

        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool isPlaying => playing && clip != null && (loop || Time.time < startedAt + clip.length);

        public void Play()
        {
            startedAt = Time.time;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}
