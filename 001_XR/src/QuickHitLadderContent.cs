/*
 * Serializable group of prize text, highlight object and glow animator for one ladder row.
 */
using TMPro;
using UnityEngine;

namespace XR
{
    [System.Serializable]
    public class QuickHitLadderContent
    {
        public TextMeshPro PrizeText;
        public GameObject HighlightObject;
        public Animator LightGlowAnimator;


    }
}
