/*
 * Declares a popup type that adds nothing to what it inherits from ZRPopupValueBase.
 */
using DG.Tweening;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZREndPopupEagleFishing : ZRPopupValueBase
    {
    }
}
