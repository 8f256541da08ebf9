// Stands in for the Spine runtime's engine components: skeletons that draw nothing and move their animation state on each frame of the stand-in's clock.
using System.Collections;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public AnimationState state;
        public Skeleton skeleton;

        public AnimationState AnimationState => state;

        public Skeleton Skeleton => skeleton;

        /// <summary>
        /// Makes the skeleton and its animation state; with overwrite, anew even when there are.
        /// </summary>
        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite) return;
            skeleton = new Skeleton(new SkeletonData());
            state = new AnimationState(skeleton.Data);
        }

        public void ClearState()
        {
            state?.ClearTracks();
        }

        protected virtual void Awake()
        {
            Initialize(false);
        }

        protected virtual void Update()
        {
            state?.Update(Time.deltaTime);
        }
    }

    public partial class SkeletonGraphic
    {
        private AnimationState state;
        private Skeleton skeleton;

        /// <summary>The animation state, made on first use (as a component woken before this one may ask).</summary>
        public AnimationState AnimationState
        {
            get
            {
                Initialize(false);
                return state;
            }
        }

        public Skeleton Skeleton => skeleton;

        public void Initialize(bool overwrite)
        {
            if (state != null && !overwrite) return;
            skeleton = new Skeleton(new SkeletonData());
            state = new AnimationState(skeleton.Data);
        }

        protected virtual void Awake()
        {
            Initialize(false);
        }

        protected virtual void Update()
        {
            state?.Update(Time.deltaTime);
        }
    }

    /// <summary>
    /// Names an animation of a skeleton (animationName; left empty, the asset's own name).
    /// </summary>
    public class AnimationReferenceAsset : ScriptableObject
    {
        [SerializeField] protected string animationName;
        private Animation animation;

        public Animation Animation => animation ?? (animation = new Animation(string.IsNullOrEmpty(animationName) ? name : animationName, 0f));

        public static implicit operator Animation(AnimationReferenceAsset asset) => asset.Animation;
    }

    public class SpineAnimation : PropertyAttribute
    {
    }

    /// <summary>
    /// Yielded in a coroutine, holds it until the entry raises Complete (or End, when asked); a
    /// null entry holds nothing.
    /// </summary>
    public class WaitForSpineAnimationComplete : IEnumerator
    {
        private bool wasFired;

        public WaitForSpineAnimationComplete(TrackEntry trackEntry, bool includeEndEvent = false)
        {
            // An entry that has already completed (the stand-in's animations take no time) waits no more.
            if (trackEntry == null || trackEntry.completed)
            {
                wasFired = true;
                return;
            }
            trackEntry.Complete += _ => wasFired = true;
            if (includeEndEvent)
                trackEntry.End += _ => wasFired = true;
        }

        public object Current => null;

        public bool MoveNext() => !wasFired;

        public void Reset()
        {
        }
    }
}
