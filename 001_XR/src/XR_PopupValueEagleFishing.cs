/*
 * Empty subclass; all popup value behaviour comes from XRPopupValueBase.
 */
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace XR {
	public class XR_PopupValueEagleFishing : XRPopupValueBase {
		
	}
}
