/*
 * Shows per-symbol prizes from the current paytable and refreshes them whenever the wager changes.
 * Start waits for the game-ready event before subscribing to wager changes. Each change looks up
 * the paytable element for every configured symbol. If none exists but the symbol is a bonus
 * symbol, the paytable's highest bonus prize is used instead. SymbolOutput then writes the
 * formatted value to each assigned text target and raises its two events.
 */
using System;
using UnityEngine;
using TMPro;
using com.telbeno.common.log;
using System.Collections.Generic;

namespace XR
{
    public class XR_EasyPayTableUI : MonoBehaviour
    {
        private static readonly ILog log = LoggerFactory.getLogger(typeof(XR_EasyPayTableUI));

        [Serializable]
        protected struct SymbolOutput
        {
            public SymbolType type;
            public UnityEngine.UI.Text outputText;
            public TMP_Text outputTMPro;
            public List<TMP_Text> outputAuxTMProList;
            public UnityEngine.Events.UnityEvent<string> OnTextValueChangeEvent;
            public UnityEngine.Events.UnityEvent<int> OnValueChangeEvent;
            public string format;
            public bool includeDecimals;

            /// <summary>
            /// Drops the first character of the formatted cash string. Note that includeDecimals is
            /// passed inverted as the second argument.
            /// </summary>
            public string FormatCash(int value) => PulltabsUtility.FormatCash(value, !includeDecimals).Remove(0,1); //Remove $ sign

            public void SetText(int prizeValue)
            {
                // format is a composite format string whose {0} receives the cash text. A null
                // format makes string.Format throw.
                string prizeValueAsString = string.Format(format, FormatCash(prizeValue));
                
                // Unity's bool conversion treats unassigned or destroyed text objects as false, so
                // any of these targets may be left empty.
                if(outputText)
                {
                    outputText.text = prizeValueAsString;
                }

                if (outputTMPro)
                {
                    outputTMPro.text = prizeValueAsString;
                }

                if(outputAuxTMProList != null)
                {
                    for (int i = 0; i < outputAuxTMProList.Count; i++)
                    {
                        outputAuxTMProList[i].text = prizeValueAsString;
                    }
                }

                // The int event receives the raw prize; the string event receives the text exactly
                // as shown.
                OnValueChangeEvent?.Invoke(prizeValue);
                OnTextValueChangeEvent?.Invoke(prizeValueAsString);
            }
        }

        [SerializeField]
        private SymbolOutput[] output;

        private static List<SymbolType> bonusSymbols;

        public static List<SymbolType> BonusSymbols
        {
            get
            {
                // The list is rebuilt when null or empty, because the getter hands out the shared
                // list itself and callers can modify it.
                if (bonusSymbols == null || bonusSymbols.Count <= 0)
                {
                    bonusSymbols = new List<SymbolType> { SymbolType.SYMBOL_10, SymbolType.SYMBOL_8, SymbolType.WILD, SymbolType.SCATTER, SymbolType.BONUS, SymbolType.BOMB };
                }
                return bonusSymbols;
            }
        }

        #region Unity Functions
        void Start()
        {
            Singleton<AbstractGameController>.Instance.OnGameReadyEvent += OnGameReadyEvent;
        }
        #endregion

        void OnGameReadyEvent()
        {
            Singleton<AbstractGameController>.Instance.OnWagerChangeEvent += OnWagerChange;
        }

        void OnDestroy()
        {
            // Only the wager handler is removed here, and only if a controller instance still
            // exists.
            Singleton<AbstractGameController>.IfInstanceNotNull((gameController) =>
            {
                gameController.OnWagerChangeEvent -= OnWagerChange;
            });
        }

        void OnWagerChange(int wager)
        {
            // A null paytable leaves every prize text unchanged.
            PaytableValues paytable = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable();
            if (paytable != null)
                UpdatePrizes(paytable);
        }

        void UpdatePrizes(PaytableValues paytable)
        {
            for (int i = 0; i < output.Length; i++)
            {
                //Find correct prize for a subset
                PaytableElement pte = paytable.GetPaytableElement(output[i].type, true, 3);
                // An entry whose symbol has no element and is not a bonus symbol keeps its
                // previous text.
                if (pte != null)
                {
                    output[i].SetText(pte.prize);
                }
                else if (IsBonusSymbol(output[i].type))
                {
                    //Find highest prize 
                    int value = paytable.GetHighestPrizeForBonus(output[i].type);

                    // A highest prize of zero is only logged; it is still written out.
                    if (value == 0)
                    {
                        log.PLAYER_DEBUG(LogCategory.Reels, $"Received prize {value} for {output[i].type}");
                    }

                    output[i].SetText(value);
                }
            }
        }

        public static bool IsBonusSymbol(SymbolType symbol)
        {
            return BonusSymbols.Contains(symbol);
        }
    }
}
