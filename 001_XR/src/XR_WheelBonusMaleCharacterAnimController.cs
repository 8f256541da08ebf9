/*
 * Drives track 0 of a Spine SkeletonGraphic. Idle loops between two idle animations chosen at
 * random. Intro, spell and win play once and then return to a random idle, while nothing follows
 * the outro. At most one completion handler is kept, and it is unhooked before the track is
 * replaced or cleared.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace XR
{
    public class XR_WheelBonusMaleCharacterAnimController : MonoBehaviour
    {
        [SerializeField] private SkeletonGraphic skeletonGraphic;

        [SerializeField] private AnimationReferenceAsset idle1;
        [SerializeField] private AnimationReferenceAsset idle2;
        [SerializeField] private AnimationReferenceAsset intro2;
        [SerializeField] private AnimationReferenceAsset outro;
        [SerializeField] private AnimationReferenceAsset spell;
        [SerializeField] private AnimationReferenceAsset win;

        [SerializeField] private int randomThreshold = 50;

        private TrackEntry currentTrackEntry;
        private AnimationState.TrackEntryDelegate currentCompleteDelegate;

        private void Start()
        {
            PlayIdle();
        }

        private void PlayRandomIdle()
        {
            // Random.Range(int, int) excludes its maximum, so it returns 1 to 99. With a threshold
            // of 50, the values 1 to 49 pick idle2 and 50 to 99 pick idle1.
            var rand = UnityEngine.Random.Range(1, 100) < randomThreshold ? idle2 : idle1;
            // A looping entry fires Complete at the end of each loop. The handler then starts a
            // new entry, so the idle choice is made again every cycle.
            SetSpineAnimation(rand, true, PlayRandomIdle);
        }

        public void PlayIdle()
        {
            PlayRandomIdle();
        }

        public void PlayIntroAnim()
        {
            SetSpineAnimation(intro2, false, PlayRandomIdle);
        }

        public void PlaySpellAnim()
        {
            SetSpineAnimation(spell, false, PlayRandomIdle);
        }

        public void PlayWinAnim()
        {
            SetSpineAnimation(win, false, PlayRandomIdle);
        }

        public void PlayOutroAnim()
        {
            SetSpineAnimation(outro, false, null);
        }

        public void Reset()
        {
            // Unhooking first stops a pending handler from restarting idle after the track is
            // cleared.
            if (currentTrackEntry != null && currentCompleteDelegate != null)
            {
                currentTrackEntry.Complete -= currentCompleteDelegate;
                currentCompleteDelegate = null;
            }

            currentTrackEntry = null;
            skeletonGraphic.AnimationState.ClearTrack(0);
        }
        
        private void SetSpineAnimation(AnimationReferenceAsset animRef, bool loop, System.Action onComplete)
        {
            // If either reference is missing, the track and the stored handler are left unchanged.
            if (skeletonGraphic == null || animRef == null) return;

            // Removes the old handler so the entry being replaced cannot run its callback later.
            if (currentTrackEntry != null && currentCompleteDelegate != null)
            {
                currentTrackEntry.Complete -= currentCompleteDelegate;
                currentCompleteDelegate = null;
            }

            currentTrackEntry = skeletonGraphic.AnimationState.SetAnimation(trackIndex: 0, (Spine.Animation)animRef, loop);

            if (onComplete != null)
            {
                currentCompleteDelegate = entry =>
                {
                    // Reads the field when the handler runs; it still holds this handler then,
                    // because every replacement unhooks the previous one first.
                    entry.Complete -= currentCompleteDelegate;
                    onComplete?.Invoke();
                };
                currentTrackEntry.Complete += currentCompleteDelegate;
            }
        }
    }
}
