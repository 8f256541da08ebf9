using UnityEngine;
using _Core._Scripts.Utility;
using _ScriptsSharedByGames;
using _ScriptsSharedByGames.GameController;
using UnityEngine.UI;
using DG.Tweening;
using XR.Spine;


namespace XR
{
	/// <summary>
	/// Concrete base-game module type for the generic winline module.
	/// </summary>
	public class XR_BaseGameWinlineModule : XRWinlineModuleBase<XR_GridSlotBase, XR_GridSlotSymbol>
    {
        
    }
}
