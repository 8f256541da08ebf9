/*
 * Forwards ExitAnimation calls to the eagle character behaviour assigned in the inspector; that
 * field must be set or the call throws.
 */
using UnityEngine;
using UnityEngine.Video;
using DG.Tweening;
using Spine.Unity;

namespace Games.ZR._Scripts
{
    public class CleanUpAnimation : MonoBehaviour
    {
        public ZRMainGameEagleCharacterBehaviour _DE_MainGameEagleCharacterBehaviour;

        public void ExitAnimation()
        {
            _DE_MainGameEagleCharacterBehaviour.ExitAnimation();
        }
    }
}
