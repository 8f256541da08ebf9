/*
 * Slides win-meter transforms on and off screen along local X with DOTween, and writes formatted
 * jackpot amounts into text fields. Start calls Reset, which begins tweening the meters off
 * screen.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace XR
{
    public class XR_WheelBonusJackpotAnimController : MonoBehaviour
    {
        [SerializeField] private List<TextMeshPro> jackpotValueTexts;
        [SerializeField] private List<TweenerDataTypeTransform> m_WinMeters = new List<TweenerDataTypeTransform> ();
        [SerializeField] private float m_animSpeed;

        private void Start()
        {
            Reset();
        }

        public void ShowIntroAnim ()
        {
            // Only local X is tweened, toward each entry's stored X, over m_animSpeed seconds; Y
            // and Z are left as they are.
            m_WinMeters.ForEach (x => x.Obj.DOLocalMoveX (x.OnScreenPos.x, m_animSpeed));
        }

        public void ShowOutroAnim ()
        {
            m_WinMeters.ForEach (x => x.Obj.DOLocalMoveX (x.OffScreenPos.x, m_animSpeed));
        }

        /// <summary>
        /// Does the same as ShowOutroAnim: it tweens rather than snaps, so meters animate from
        /// their current position.
        /// </summary>
        public void Reset ()
        {
            m_WinMeters.ForEach (x => x.Obj.DOLocalMoveX (x.OffScreenPos.x, m_animSpeed));
        }
        
        public void SetJackpotValues(List<int> values)
        {
            // Texts and values are matched by index. Extra values are ignored, and a shorter
            // values list makes the List indexer throw.
            for (var i = 0; i < jackpotValueTexts.Count; i++)
            {
                jackpotValueTexts[i].text = PulltabsUtility.FormatCash(values[i]);
            }
        }
    }
}
