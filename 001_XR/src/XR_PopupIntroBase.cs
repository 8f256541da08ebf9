/*
 * Plays a timed popup for one of three bonus kinds. It shows the canvas group, runs that kind's
 * intro, loop and outro Spine animations with matching sounds, and then hides itself again. The
 * caller yields on PlayPopupAnim, which picks the animation names and clips through two switch
 * lookups. The looping sound is started through the sound manager and kept so it can be stopped
 * when the outro begins. XR_PopupIntroStandard is a concrete subclass that adds nothing, so the
 * behaviour can be attached as a component.
 */
using System.Collections;
using Spine.Unity;
using TMPro;
using UnityEngine;

namespace XR
{
    public abstract class XR_PopupIntroBase : MonoBehaviour
    {
        [Header("Animation")]
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private SkeletonGraphic popupSpineAnim;
        [SpineAnimation] [SerializeField] private string br_Intro;
        [SpineAnimation] [SerializeField] private string br_Loop;
        [SpineAnimation] [SerializeField] private string br_Outro;
        [SpineAnimation] [SerializeField] private string rm_Intro;
        [SpineAnimation] [SerializeField] private string rm_Loop;
        [SpineAnimation] [SerializeField] private string rm_Outro;
        [SpineAnimation] [SerializeField] private string rb_Intro;
        [SpineAnimation] [SerializeField] private string rb_Loop;
        [SpineAnimation] [SerializeField] private string rb_Outro;
        
        private const float INTRO_WAIT_TIME = 0.667f; 
        

        [Header("SFX - BR")]
        [SerializeField] CustomAudioClip br_IntroSfx;
        [SerializeField] CustomAudioClip br_LoopSfx;
        [SerializeField] CustomAudioClip br_OutroSfx;

        [Header("SFX - RM")]
        [SerializeField] CustomAudioClip rm_IntroSfx;
        [SerializeField] CustomAudioClip rm_LoopSfx;
        [SerializeField] CustomAudioClip rm_OutroSfx;
        
        [Header("SFX - RB")]
        [SerializeField] CustomAudioClip rb_IntroSfx;
        [SerializeField] CustomAudioClip rb_LoopSfx;
        [SerializeField] CustomAudioClip rb_OutroSfx;
        
        private JazzDev.Pool.AudioPoolObject popupLoopAudioObj;

        private void Awake()
        {
            // Starts invisible, with no animation on any track, until PlayPopupAnim runs.
            _canvasGroup.alpha = 0f;
            popupSpineAnim.AnimationState.ClearTracks();
        }

        public IEnumerator PlayPopupAnim(BonusType bonusType)
        {
            // Enum values that match no case yield empty names and null clips.
            var (animINTRO, loopTag, outroTag) = AnimNameLoopParts(bonusType);
            var (introSfx, loopSfx, outroSfx) = SfxLoopParts(bonusType);

            _canvasGroup.alpha = 1f;

            // Intro
            popupSpineAnim.AnimationState.SetAnimation(0, animINTRO, false);
            PlayClipSafe(introSfx);
            // The intro and outro each get this same wait and the loop gets 2 seconds, so the
            // whole popup lasts about 3.33 seconds.
            yield return new WaitForSeconds(INTRO_WAIT_TIME);

            // Loop
            popupSpineAnim.AnimationState.SetAnimation(0, loopTag, true);
            // The pooled audio object is stored so that StopSource can end the loop when the outro
            // starts.
            popupLoopAudioObj = Singleton<SoundManager>.Instance.PlayTimeline(loopSfx,EAudioType.Unspecified);
            yield return new WaitForSeconds(2f);

            // Outro
            popupSpineAnim.AnimationState.SetAnimation(0, outroTag, false);
            Singleton<SoundManager>.Instance.StopSource(popupLoopAudioObj);
            PlayClipSafe(outroSfx);
            yield return new WaitForSeconds(INTRO_WAIT_TIME);

            // cleanup
            _canvasGroup.alpha = 0f;
            // Clears track 0 at once, with a zero mix duration, leaving the skeleton empty for the
            // next run.
            popupSpineAnim.AnimationState.SetEmptyAnimation(0, 0f);

            yield return null;
        }
        
        private (string intro, string loop, string outro) AnimNameLoopParts(BonusType bonusType)
        {
            return bonusType switch
            {
                BonusType.BR => (br_Intro, br_Loop, br_Outro),
                BonusType.RM => (rm_Intro, rm_Loop, rm_Outro),
                BonusType.RB => (rb_Intro, rb_Loop, rb_Outro),
                _ => (string.Empty, string.Empty, string.Empty)
            };
        }
        
        private (CustomAudioClip intro, CustomAudioClip loop, CustomAudioClip outro) SfxLoopParts(BonusType bonusType) 
        {
            return bonusType switch
            {
                BonusType.BR => (br_IntroSfx, br_LoopSfx, br_OutroSfx),
                BonusType.RM => (rm_IntroSfx, rm_LoopSfx, rm_OutroSfx),
                BonusType.RB => (rb_IntroSfx, rb_LoopSfx, rb_OutroSfx),
                _ => (null, null, null)
            };
        }
        
        private void PlayClipSafe(CustomAudioClip clip)
        {
            if (clip == null) return;
            // Any exception from Play is swallowed so that a sound failure cannot interrupt the
            // popup sequence. The loop clip does not go through this guard.
            try { clip.Play(); } catch {}
        }
        
        public enum BonusType
        {
            BR,
            RM,
            RB
        }
    }

    public class XR_PopupIntroStandard : XR_PopupIntroBase
    {
        
    }
}
