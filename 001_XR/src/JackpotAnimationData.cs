/*
 * Serializable set of Spine intro, loop and outro animation references for one jackpot display.
 */
using Spine.Unity;
using UnityEngine;

namespace XR
{
    [System.Serializable]
    public class JackpotAnimationData
    {
        public AnimationReferenceAsset introAnim;
        public AnimationReferenceAsset loopAnim;
        public AnimationReferenceAsset outroAnim;
    }
}
