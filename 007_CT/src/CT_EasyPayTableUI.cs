/*
 * Keeps paytable prize texts per symbol in step with the wager. It subscribes to wager changes
 * only once the game reports ready, then on each change fetches the current paytable and writes
 * each output's prize. A symbol with its own paytable element uses that prize; a listed bonus
 * symbol without one uses the paytable's highest prize for that bonus instead.
 */
using System;
using System.Collections.Generic;
using com.telbeno.common.log;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CT
{
    public class CT_EasyPayTableUI : MonoBehaviour
    {
        /// <summary>
        /// One inspector entry binding a symbol type to the text fields and events that show its
        /// prize.
        /// </summary>
        [Serializable]
        protected struct SymbolOutput
        {
            public SymbolType       type;
            public Text             outputText;
            public TMP_Text         outputTMPro;
            public List<TMP_Text> outputAuxTMProList;
            public UnityEvent<string> OnTextValueChangeEvent;
            public UnityEvent<int>    OnValueChangeEvent;
            public string           format;
            public bool             includeDecimals;

            /// <summary>
            /// Formats with decimals only when includeDecimals is set, then removes the first
            /// character of the result.
            /// </summary>
            public string FormatCash(int value) => PulltabsUtility.FormatCash(value, !includeDecimals).Remove(0, 1);
            public void SetText(int prizeValue)
            {
                // format is a composite format string whose {0} receives the cash text.
                string text = string.Format(format, FormatCash(prizeValue));
                if (outputText) outputText.text = text;
                if (outputTMPro) outputTMPro.text = text;
                if (outputAuxTMProList != null)
                {
                    for (int i = 0; i < outputAuxTMProList.Count; i++)
                    {
                        outputAuxTMProList[i].text = text;
                    }
                }
                
                // Listeners get both the raw prize and the final text.
                OnValueChangeEvent?.Invoke(prizeValue);
                OnTextValueChangeEvent?.Invoke(text);
            }
        }

        [SerializeField] private SymbolOutput[] output;

        /// <summary>
        /// Built lazily and rebuilt if found null or empty.
        /// </summary>
        private static List<SymbolType> bonusSymbols;
        public static List<SymbolType> BonusSymbols
        {
            get
            {
                if(bonusSymbols == null || bonusSymbols.Count <= 0)
                {
                    var symbols = new List<SymbolType>();
                    symbols.Add(SymbolType.FreeSpinCharm);
                    symbols.Add(SymbolType.ChestBase);
                    symbols.Add(SymbolType.SAIcon2);
                    symbols.Add(SymbolType.SAIcon3);
                    symbols.Add(SymbolType.SAIcon4);
                    symbols.Add(SymbolType.SAIcon5);
                    bonusSymbols = symbols;
                }
                return bonusSymbols;
            }
        }

        private void Start()
        {
            // The wager handler is added only after the game is ready.
            Singleton<AbstractGameController>.Instance.OnGameReadyEvent += OnGameReadyEvent;
        }

        private void OnGameReadyEvent()
        {
            Singleton<AbstractGameController>.Instance.OnWagerChangeEvent += OnWagerChange;
        }

        private void OnDestroy()
        {
            // Unsubscribes only if the controller still exists.
            Singleton<AbstractGameController>.IfInstanceNotNull(gameController =>
            {
                gameController.OnWagerChangeEvent -= OnWagerChange;
            });
        }


        private void OnWagerChange(int wager)
        {
            var paytable = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable();
            // With no paytable the texts keep their previous values.
            if (paytable != null)
            {
                UpdatePrizes(paytable);
            }
        }

        private void UpdatePrizes(PaytableValues paytable)
        {
            for (int i = 0; i < output.Length; i++)
            {
                var element = paytable.GetPaytableElement(output[i].type);
                // A symbol's own paytable element takes priority over the bonus lookup.
                if (element != null)
                {
                    output[i].SetText(element.prize);
                }
                else if (IsBonusSymbol(output[i].type))
                {
                    var prize = paytable.GetHighestPrizeForBonus(output[i].type);
                    // A prize of 0 is still written to the texts, only logged.
                    if (prize == 0)
                    {
                        log.PLAYER_DEBUG(LogCategory.BASEGAME, $"Received prize 0 for {output[i].type}");
                    }

                    output[i].SetText(prize);
                }
            }
        }

        public static bool IsBonusSymbol(SymbolType symbol)
        {
            return BonusSymbols.Contains(symbol);
        }

        private static readonly ILog log = LoggerFactory.getLogger(typeof(CT_EasyPayTableUI));
    }
}
