/*
 * Slides the jackpot win meters along their local X axis between their on-screen and off-screen
 * positions, and writes the jackpot amounts into the text fields.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace FG2
{
    public class FG2_WheelBonusJackpotAnimController : MonoBehaviour
    {
        [SerializeField] private List<TweenerDataTypeTransform> m_WinMeters = new List<TweenerDataTypeTransform>();
        [SerializeField] private float m_animSpeed;

        [SerializeField] private List<TextMeshPro> jackpotValueTexts;

        private void Start()
        {
            // Meters begin off screen, tweened there over m_animSpeed seconds rather than placed
            // at once.
            Reset();
        }

        public void ShowIntroAnim()
        {
            // Only X is tweened, so each meter keeps its current Y and Z; m_animSpeed is used as
            // the tween's duration.
            m_WinMeters.ForEach(x => x.Obj.DOLocalMoveX(x.OnScreenPos.x, m_animSpeed));
        }

        public void ShowOutroAnim()
        {
            m_WinMeters.ForEach(x => x.Obj.DOLocalMoveX(x.OffScreenPos.x, m_animSpeed));
        }

        public void Reset()
        {
            m_WinMeters.ForEach(x => x.Obj.DOLocalMoveX(x.OffScreenPos.x, m_animSpeed));
        }

        public void SetJackpotValues(List<int> values)
        {
            // The loop is bounded by the text count, so values must hold at least as many entries
            // as there are texts.
            for (int i = 0; i < jackpotValueTexts.Count; i++)
            {
                jackpotValueTexts[i].text = PulltabsUtility.FormatCash(values[i], false);
            }
        }
    }
}
