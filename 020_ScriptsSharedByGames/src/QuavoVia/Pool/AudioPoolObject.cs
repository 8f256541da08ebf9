/*
 * Wraps one AudioSource for reuse. Play marks the object spawned and starts a clip. FadeTo keeps
 * at most one volume fade running, held in the fade field. Stop cancels that fade before it stops
 * the source. Fade clears the field when it ends and, with stopAtEnd, calls Stop afterwards.
 */
using System.Collections;
using UnityEngine;

namespace QuavoVia.Pool
{
    /// <summary>
    /// A pooled audio source that SoundManager plays a clip through and takes back when it stops.
    /// </summary>
    public class AudioPoolObject : PoolObjectBehaviour
    {
        private Coroutine fade;

        public AudioSource Source { get; private set; }

        public EAudioType AudioType { get; private set; }

        public bool IsPlaying => Source != null && Source.isPlaying;

        protected virtual void Awake()
        {
            Source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
        }

        public void Play(AudioClip clip, float volume, bool loop, EAudioType audioType)
        {
            // OnSpawn clears isPooled, so SoundManager's Play does not pick this source again
            // until it is released.
            OnSpawn();
            AudioType = audioType;
            Source.clip = clip;
            Source.volume = volume;
            Source.loop = loop;
            Source.Play();
        }

        public void Stop()
        {
            if (fade != null)
                StopCoroutine(fade);
            fade = null;
            Source.Stop();
        }

        /// <summary>
        /// Moves the volume to target over duration seconds; stopAtEnd stops the source then.
        /// </summary>
        public Coroutine FadeTo(float targetVolume, float duration, bool stopAtEnd)
        {
            if (fade != null)
                StopCoroutine(fade);
            fade = StartCoroutine(Fade(targetVolume, duration, stopAtEnd));
            return fade;
        }

        private IEnumerator Fade(float targetVolume, float duration, bool stopAtEnd)
        {
            float from = Source.volume;
            yield return CoroutineUtility.FloatRoutine(_Core._Scripts.Utility.AnimRoutineConfigFloat.Get(from, targetVolume, duration), null, step => Source.volume = step.value);
            // The field is cleared before Stop is called, so Stop does not try to stop this same
            // coroutine, which is already finishing.
            fade = null;
            if (stopAtEnd)
                Stop();
        }
    }
}
