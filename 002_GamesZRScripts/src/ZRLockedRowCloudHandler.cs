/*
 * Represents one cloud in a locked-row bonus that carries either a cash value, a jackpot badge or
 * a multiplier. It can fly to a target and stay hidden until the bonus signals the end of its zap.
 * SetSymbol stores the type and amount and fills the matching display. DoMove remembers the
 * cloud's local position and subscribes to the bonus's OnZapEnded event. OnZapEnded then puts the
 * cloud back, shows it again and unsubscribes.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRLockedRowCloudHandler : MonoBehaviour
    {
        public SymbolType m_SymbolType { get; private set; }
        public int Amount { get; private set; }

        [SerializeField] private ZRLockedRowHnRBonus bonus;
        [SerializeField] private SpriteRenderer m_jackpotPrize;
        [SerializeField] private TextMeshPro valueText;
        [SerializeField] private TextMeshPro multiplierText;
        private Vector3 defaultPos;

        [Header("Audio")]
        [SerializeField] private CustomAudioClip m_CloudMoveSfx;

        /// <summary>
        /// Clears both texts and the jackpot sprite and zeroes Amount. The stored symbol type and
        /// the active state of each display object are left as they are.
        /// </summary>
        public void ResetCloudProperties()
        {
            valueText.text = string.Empty; ;
            multiplierText.text = string.Empty;
            m_jackpotPrize.sprite = null;
            Amount = 0;
        }

        /// <summary>
        /// Symbol types not listed leave the displays untouched and change only m_SymbolType.
        /// </summary>
        public void SetSymbol(SymbolType symbolType, int amount = 0)
        {
            m_SymbolType = symbolType;

            switch (m_SymbolType)
            {
                case SymbolType.MONEY_3X3:
                    valueText?.gameObject.SetActive(true);

                    Amount = amount;
                    valueText.text = PulltabsUtility.FormatCash(amount);
                    break;

                case SymbolType.JACKPOT_MINJB_6x3:

                    // The jackpot sprites come from the bonus; the three jackpot cases differ only
                    // in the type they request.
                    Sprite miniSprite = bonus?.GetJackpotSprite(SymbolType.JACKPOT_MINJB_6x3);

                    m_jackpotPrize?.gameObject.SetActive(true);

                    m_jackpotPrize.sprite = miniSprite;
                    break;

                case SymbolType.JACKPOT_MINJB_8x4:

                    Sprite minorSprite = bonus?.GetJackpotSprite(SymbolType.JACKPOT_MINJB_8x4);

                    m_jackpotPrize?.gameObject.SetActive(true);

                    m_jackpotPrize.sprite = minorSprite;
                    break;

                case SymbolType.JACKPOT_MINJB_10x5:

                    Sprite majorSprite = bonus?.GetJackpotSprite(SymbolType.JACKPOT_MINJB_10x5);

                    m_jackpotPrize?.gameObject.SetActive(true);

                    m_jackpotPrize.sprite = majorSprite;
                    break;

                case SymbolType.MULTIPLIER_2x_BEG_END:
                case SymbolType.MULTIPLIER_3x:
                case SymbolType.MULTIPLIER_5x:
                case SymbolType.MULTIPLIER_6x:
                    multiplierText?.gameObject.SetActive(true);

                    Amount = amount;
                    // An amount of 3 shows as "x3".
                    multiplierText.text = "x" + amount.ToString();
                    break;
            }
        }

        public IEnumerator DoMove(Vector3 targetPosition, float duration = 0.5f)
        {
            // Saved so OnZapEnded can restore the cloud after the tween has moved it.
            defaultPos = this.transform.localPosition;

            this.bonus.OnZapEnded += OnZapEnded;

            m_CloudMoveSfx?.Play();
            yield return transform.DOMove(targetPosition,duration).WaitForCompletion();

            // The cloud stays hidden until the bonus raises OnZapEnded.
            this.gameObject.SetActive(false);

            yield return new WaitForEndOfFrame();
        }

        private void OnZapEnded()
        {
            this.transform.localPosition = new Vector3(defaultPos.x, defaultPos.y, defaultPos.z);
            this.gameObject.SetActive(true);

            // Unsubscribing here means each DoMove call gets exactly one restore.
            this.bonus.OnZapEnded -= OnZapEnded;
        }
    }
}
