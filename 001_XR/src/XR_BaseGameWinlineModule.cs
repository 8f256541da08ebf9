/*
 * Binds the shared winline module to this game's slot and symbol types without adding behaviour.
 */
using UnityEngine;
using _Core._Scripts.Utility;
using UnityEngine.UI;
using DG.Tweening;


namespace XR
{
	public class XR_BaseGameWinlineModule : XRWinlineModuleBase<XR_GridSlotBase, XR_GridSlotSymbol>
    {
        
    }
}
