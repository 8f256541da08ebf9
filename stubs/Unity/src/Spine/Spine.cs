// Stands in for the Spine runtime: animations have a length and no pose; the animation state runs its tracks on the stand-in's clock and raises their events.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; }

        /// <summary>
        /// Seconds; the stand-in has no skeleton files, so an animation made from a name alone lasts 0.
        /// </summary>
        public float Duration { get; }
    }

    public class SkeletonData
    {
        internal readonly List<Animation> animations = new List<Animation>();

        /// <summary>
        /// The animation of that name the data holds; null when it holds none.
        /// </summary>
        public Animation FindAnimation(string animationName)
        {
            return animations.Find(a => a.Name == animationName);
        }
    }

    public class Skeleton
    {
        public Skeleton(SkeletonData data)
        {
            Data = data;
        }

        public SkeletonData Data { get; }

        public void SetBonesToSetupPose()
        {
        }
    }

    public class TrackEntry
    {
        internal float delay;
        internal float nextComplete;
        internal bool completed;
        internal TrackEntry next;
        internal bool loop;
        internal float trackTime;

        public Animation Animation { get; internal set; }

        public event AnimationState.TrackEntryDelegate End, Complete;

        internal void OnEnd() => End?.Invoke(this);

        internal void OnComplete() => Complete?.Invoke(this);
    }

    /// <summary>
    /// One current entry per track, with the entries queued after it. Update moves the tracks on:
    /// an entry completes when it has played its animation's length (a looping one each time
    /// round, at least once a frame when the length is 0), and a queued entry follows when its delay has passed.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        private static readonly Animation EmptyAnimation = new Animation("<empty>", 0f);
        private readonly List<TrackEntry> tracks = new List<TrackEntry>();
        private readonly SkeletonData data;

        public AnimationState(SkeletonData data)
        {
            this.data = data;
        }

        private Animation Find(string animationName)
        {
            return data?.FindAnimation(animationName) ?? new Animation(animationName, 0f);
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            var entry = new TrackEntry { Animation = animation, loop = loop, nextComplete = animation.Duration };
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues the animation after the track's last entry; a delay of 0 or less counts from that
        /// entry's end. On an empty track it plays at once.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Find(animationName), loop, delay);
        }

        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
                return SetAnimation(trackIndex, animation, loop);
            while (last.next != null)
                last = last.next;
            var entry = new TrackEntry { Animation = animation, loop = loop, nextComplete = animation.Duration };
            entry.delay = delay <= 0f ? System.Math.Max(0f, last.Animation.Duration + delay) : delay;
            last.next = entry;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            return SetAnimation(trackIndex, EmptyAnimation, false);
        }

        /// <summary>
        /// Queues an empty animation after the track's last entry.
        /// </summary>
        public TrackEntry AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
        {
            return AddAnimation(trackIndex, EmptyAnimation, false, delay);
        }

        public void SetEmptyAnimations(float mixDuration)
        {
            for (int i = 0; i < tracks.Count; i++)
                if (tracks[i] != null)
                    SetEmptyAnimation(i, mixDuration);
        }

        public void ClearTrack(int trackIndex)
        {
            SetCurrent(trackIndex, null);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < tracks.Count; i++)
                ClearTrack(i);
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (tracks.Count <= trackIndex)
                tracks.Add(null);
            TrackEntry old = tracks[trackIndex];
            tracks[trackIndex] = entry;
            old?.OnEnd();
        }

        public void Update(float delta)
        {
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                entry.trackTime += delta;
                if (entry.loop && entry.Animation.Duration <= 0f)
                    entry.OnComplete();
                else
                {
                    while (!entry.completed && entry.trackTime >= entry.nextComplete)
                    {
                        entry.completed = !entry.loop;
                        entry.nextComplete += entry.Animation.Duration;
                        entry.OnComplete();
                    }
                }
                if (tracks[i] == entry && entry.next != null && entry.trackTime >= entry.next.delay)
                {
                    TrackEntry next = entry.next;
                    entry.next = null;
                    SetCurrent(i, next);
                }
            }
        }
    }
}
