/*
 * Abstract popup type that adds nothing to XR_PopupBase.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using _Core._Scripts.Utility;

namespace XR
{
    public abstract class XRPopupValueBase : XR_PopupBase
    {
    }
}
