/*
 * Drives the presentation layer of the slot game: it picks sounds, music, particles, cabinet
 * lights and camera shake in response to grid, winline, big-win and bonus events raised elsewhere.
 * Winline intro handlers choose one winline to voice: the highest prize, with ties going to the
 * lower symbol value. A pair of grid handlers share a counter: it is reset when a symbol reveal
 * starts and advanced as each column finishes revealing, and it selects rising coin sounds.
 * Expectation start and end handlers share the stored loop audio object, and map grid columns onto
 * the lightning animator array with an offset of two.
 */
using System;
using System.Linq;
using System.Collections;
using _Core._Scripts.Utility;
using JazzDev.Easing;
using UnityEngine;

namespace CT
{
    public class CT_GameLayout : GameLayout
    {
        [Header("General")]
        [SerializeField]
        private CT_PopScaleBehaviour winfieldPopAnimationBehaviour;
        [SerializeField]
        private CTWinlineController winlineController;
        [SerializeField]
        private CTWinlineControllerBase<CT_GridSlotBase,CT_GridSlotSymbol>[] winlineControllers;
        [SerializeField]
        private CameraShakeMatrixBehaviour cameraShake;
        [SerializeField]
        private ParticleSystem m_CoinShowerWinLine;
        
        [Header("Symbols SFX")]
        [SerializeField]
        private System.Collections.Generic.List<SymbolSFXDefinition> symbolsSfx;

        [SerializeField]
        private CustomAudioClip anticipationSfx;
        
        [Header("Expectation")]
        [SerializeField]
        private Animator[] expectationVfx;
        
        [Header("Anticipation")]
        [SerializeField]
        private ParticleSystem[] anticipationVfx;

        /// <summary>
        /// Stopped when expectation ends, alongside the loop sound.
        /// </summary>
        protected JazzDev.Pool.AudioPoolObject paulExpectationSfxTimeline;

        private CT_Grid baseGameGrid;

        private JazzDev.Pool.AudioPoolObject expectationLoopSFX;

        /// <summary>
        /// Resolved from the singleton on every access rather than cached.
        /// </summary>
        private CTGameController gameController => Singleton<AbstractGameController>.InstanceAs<CTGameController>();  
        
        public CustomAudioClip Soundtrack => this.soundtrack;
        /// <summary>
        /// Starts at 1 and is reset to 1 on each reveal start; feeds the coin sound number in
        /// DE_Grid_OnColumnRevealInEnded.
        /// </summary>
        private int revealedExtendedPlaysSymbols = 1;

        /// <summary>
        /// Hashed once per instance so the Animator.Play calls avoid string lookups.
        /// </summary>
        private readonly int EXPECTATION_INTRO_HASH = Animator.StringToHash("Lightning_Intro");
        private readonly int EXPECTATION_LOOP_HASH = Animator.StringToHash("Lightning_Loop");
        private readonly int EXPECTATION_OUTRO_HASH = Animator.StringToHash("Lightning_Outro");

        public override void PlayDefaultSoundtrack()
        {
            // Skips a missing clip.
            if (soundtrack != null)
            {
                // A track already playing is cross-faded over 0.5 seconds instead of being cut
                // off.
                if (Singleton<SoundManager>.Instance.TrackSource.isPlaying)
                {
                    Singleton<SoundManager>.Instance.PlayTrackCrossFaded(soundtrack, 0.5f);
                }
                else
                {
                    Singleton<SoundManager>.Instance.PlayTrack(soundtrack);
                }
            }
        }

        public void OnWinlinesIntroStartedEvent(
            AbstractWinlinesController<CTWinlineModuleBase<CT_GridSlotBase, CT_GridSlotSymbol>, CT_GridSlotBase,
                CT_WinlineControllerData> wlController)
        {
            // A bonus-triggering intro voices every winline; otherwise only one winline is voiced.
            if (!wlController.Data.bonusTriggering)
            {
                // Picks the highest prize and breaks ties by the lowest symbol enum value, e.g.
                // prizes 50 (symbol 3), 50 (symbol 1) and 20 give the symbol 1 line. An empty list
                // gives null and nothing plays.
                var winline = (wlController as CTWinlineController).Winlines.OrderByDescending(wl => wl.WinlineData.prize).ThenBy(wl => (int) wl.WinlineData.symbol).FirstOrDefault();

                if (winline != null)
                {
                    PlaySymbolWinSfx(winline);
                }
            }
            else
            {
                foreach (var winline in wlController.Winlines)
                {
                    PlaySymbolWinSfx(winline);
                }
            }
        }

        public void PlaySymbolWinSfx(CTWinlineModuleBase<CT_GridSlotBase, CT_GridSlotSymbol> winline)
        {
            // Uses the first definition matching the winline's symbol; with no match, nothing
            // plays.
            var sfx = symbolsSfx.FirstOrDefault(sfxDefinition => sfxDefinition.type == winline.WinlineData.symbol); 
            sfx?.symbolSFX.Play();
        }

        public void SetWinOutput(int winValue)
        {
            // Popped before the base call so the animation starts as the new value is written.
            winfieldPopAnimationBehaviour?.Pop(this);

            base.SetWinOutput(winValue);
            
            Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_bns_collector_win_update");
            Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_bns_collector_collecting_values_reveled_land");
            Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_bns_collector_win_field_land");
        }

        protected override void GameController_OnGameReadyEvent()
        {
            base.GameController_OnGameReadyEvent();
            Singleton<SoundManager>.Instance.PlayTimeline("BG_DE_forest_loop", EAudioType.TIMELINE);
        }
        
        protected override void OnBonusStart(int bonusIndex)
        {
            if (bonusIndex != 0)
            {
                Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_bell_bns");
            }
        }
        
        protected override IEnumerator WinAmountRollup_Routine(LayoutRollupData rollupData)
        {
            // Delay start of rollup 
            yield return WaitForSecondsCustom.Get(popDuration, true, false);
            yield return base.WinAmountRollup_Routine(rollupData);
        }

        protected override void SetWinOutputText(string text)
        {
            base.SetWinOutputText(text);
            
            // The coin shower runs only for a non-empty text that is not the zero amount "R$
            // 0,00".
            if (text != string.Empty && text != "R$ 0,00")
            {
                m_CoinShowerWinLine?.Play();
            }
        }

        private void BaseGameGrid_OnRevealSymbolsInStartedEvent()
        {
            revealedExtendedPlaysSymbols = 1;
        }

        /// <summary>
        /// The result starts at NONE; PICK_PLUS or BABE overwrite it when met, and any first symbol
        /// whose enum value is below the current result replaces it, so a later lower-valued symbol
        /// can displace either of them. Returns false when the result stays NONE, as with an empty
        /// list.
        /// </summary>
        private bool GetHigherWinlineSymbol(System.Collections.Generic.List<CTWinlineModuleBase<CT_GridSlotBase,CT_GridSlotSymbol>> winlines, out SymbolType targetSymbol)
        {
            SymbolType result = SymbolType.NONE;
            SymbolType currentSymbol = SymbolType.PICK;
            for (int i = 0; i < winlines.Count; i++)
            {
                if (GetFirstSymbol(out currentSymbol, winlines[i].WinlineSlots))
                {
                    if (currentSymbol == SymbolType.PICK_PLUS)
                    {
                        result = SymbolType.PICK_PLUS;
                    }

                    if (currentSymbol == SymbolType.BABE)
                    {
                        result = SymbolType.BABE;
                    }

                    if (currentSymbol < result)
                    {
                        result = currentSymbol;
                    } 
                }
            }

            targetSymbol = result;
            return result != SymbolType.NONE;
        }

        /// <summary>
        /// Skips ANY slots and returns the first concrete symbol. When every slot is ANY, or the
        /// list is empty, it returns false and leaves the symbol at PICK.
        /// </summary>
        internal static bool GetFirstSymbol(out SymbolType symbol, System.Collections.Generic.List<CT_GridSlotBase> winlineSlots)
        {
            symbol = SymbolType.PICK;
            for (int i = 0; i < winlineSlots.Count; i++)
            {
                if (winlineSlots[i].Symbol != SymbolType.ANY)
                {
                    symbol = winlineSlots[i].Symbol;
                    return true; // Interrupts the loop once one is found
                }
            }
            return false;
        }
        
        private void WlC_OnWinlinesIntroStartedEvent(
            AbstractWinlinesController<CTWinlineModuleBase<CT_GridSlotBase, CT_GridSlotSymbol>, CT_GridSlotBase,
                CT_WinlineControllerData> winlineController)
        {
            if (!winlineController.Data.bonusTriggering)
            {
                var winline = (winlineController as CTWinlineController).Winlines.OrderByDescending(wl => wl.WinlineData.prize).ThenBy(wl => (int) wl.WinlineData.symbol).FirstOrDefault();

                if (winline != null)
                {
                    // Walks the same top-ranked winline as OnWinlinesIntroStartedEvent but voices
                    // the first non-ANY slot symbol rather than the winline's own symbol; if every
                    // slot is ANY, the lookup uses ANY.
                    if (winline.WinlineSlots != null && winline.WinlineSlots.Count > 0)
                    {
                        SymbolType winlineSymbol = SymbolType.ANY;
                        for (int j = 0; j < winline.WinlineSlots.Count; j++)
                        {
                            if (winline.WinlineSlots[j].Symbol != SymbolType.ANY)
                            {
                                winlineSymbol = winline.WinlineSlots[j].Symbol;
                                break;
                            }
                        }

                        var sfx = symbolsSfx.FirstOrDefault(sfxDefinition => sfxDefinition.type == winlineSymbol);
                        sfx?.symbolSFX.Play();
                    }
                }

                // After the symbol sound, lights return to the bonus idle or base idle sequence
                // depending on whether a bonus is running.
                if (gameController.InBonus)
                {
                    cabinetLightController.PlaySequence("BaseGame_Winline", "Lumberjack_Idle", 2f);
                }
                else
                {
                    cabinetLightController.PlaySequence("BaseGame_Winline", "BaseGame_Idle", 2f);
                }
            }
            else
            {
                cabinetLightController?.Play("BaseGame_BonusMatch");
                Singleton<AbstractGameController>.Instance.TakeGameRecall("Feature Trigger", 0.5f);
            }

            // Only the first scatter winline is considered: the loop breaks on it whatever its
            // symbol, and only BABE or PICK_PLUS produce a sound.
            for (int i = 0; i < winlineController.Winlines.Count; i++)
            {
                WinlineData wlData = winlineController.Winlines[i].WinlineData;

                if (wlData.IsScatter) 
                {
                    if (wlData.symbol == SymbolType.BABE)
                    {
                        Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_extended_play_symbol");
                        break;
                    }

                    if (wlData.symbol == SymbolType.PICK_PLUS)
                    {
                        Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_symbol_bunyans_babes");
                        break;
                    }
                    break;
                }
            }
        }

        private void BaseGameGrid_OnRevealSymbolsInEndedEvent()
        {
            Singleton<AbstractGameController>.Instance.TakeGameRecall("Reveal Ended", 0f);
        }

        /// <summary>
        /// Winlines paused for the big win resume here, and the soundtrack is restarted in case it
        /// was replaced during the big win.
        /// </summary>
        private void BigWinUI_OnBigWinEnd()
        {
            winlineController?.ResumeWinlines(false);
            PlayDefaultSoundtrack();
        }

        private void BigWinUI_OnBigWinStart()
        {
            winlineController?.PauseWinlines(false);
        }

        private void BaseGameGrid_OnAnticipationStartEvent(float duration)
        {
            // The shake timing uses the configured grid setting, not the duration argument.
            float animTime = AbstractGameController.GetFloatSetting("Grid", "AnticipationDuration");

            if (cameraShake != null)
            {
                // Delayed to 1.1 times the anticipation time, e.g. a setting of 2 seconds shakes
                // at 2.2 seconds.
                InvokeAlternatives.Invoke(this, (animTime * 1.1f),
                    () =>
                    {
                        cameraShake.Shake(1.3f, 0.8f);
                    }
                );
            }

            Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_anticipation_character_animation_covering_grid");
            Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_anticipation");

            for (int i = 0; i < anticipationVfx.Length; i++)
            {
                anticipationVfx[i].Play();
            }
        }

        private void BaseGameGrid_OnAnticipationEndEvent()
        {
            Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_anticipation_uncovering_grid");

            for (int i = 0; i < anticipationVfx.Length; i++)
            {
                // StopEmitting lets live particles finish instead of clearing them at once.
                anticipationVfx[i].Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }

        private void BaseGameGrid_OnExpectationStartEvent(System.Collections.Generic.List<int> expectColumns)
        {
            // Kept in a field so BaseGameGridOnOnExpectationEndEvent can stop the loop later.
            expectationLoopSFX = Singleton<SoundManager>.Instance.PlayTimeline(anticipationSfx);
            
            for (int i = 0; i < expectColumns.Count; i++)
            {
                // Grid column indices are shifted by two to index the animator array, so column 2
                // uses element 0 and column 4 uses element 2.
                expectationVfx[expectColumns[i]-2].Play(EXPECTATION_INTRO_HASH);
                // Each column plays the intro, then switches to the loop after a fixed delay.
                StartCoroutine(PlayLightningLoop(expectationVfx[expectColumns[i]-2]));
            }
        }

        IEnumerator PlayLightningLoop(Animator animator)
        {
            yield return new WaitForSeconds(0.633f);
            animator.Play(EXPECTATION_LOOP_HASH);
        }

        void BaseGameGridOnColumnExpectationEndEvent(int expectationColumnIndex)
        {
            // Uses the same minus-two column offset as the start handler to play the outro on that
            // column's animator.
            expectationVfx[expectationColumnIndex-2].Play(EXPECTATION_OUTRO_HASH);
        }

        void BaseGameGridOnOnExpectationEndEvent(bool isBonus)
        {
            // The loop stops after a short 0.1 second delay, while the second stored timeline
            // stops immediately.
            SoundManager.StopSourceDelayed(expectationLoopSFX, .1f);
            Singleton<SoundManager>.Instance.StopSource(paulExpectationSfxTimeline);

            if (isBonus)
            {
                Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_babe_animation_expectation");
            }
            // Success or failure is always voiced, after the extra bonus sound when one is due.
            Singleton<SoundManager>.Instance.PlaySingle(isBonus ? "SFX_DE_expectation_success" : "SFX_DE_expectation_fail");
        }
        
        /// <summary>
        /// Tweens a white color from alpha 0 to 1 with a QuadOut ease, 0.35 seconds by default, and
        /// passes each update to the caller's callback.
        /// </summary>
        private void FadeInSpriteRenderer(Action<UpdateResult<Color>> targetCallback, float duration = 0.35f)
        {
            StartCoroutine(CoroutineUtility.ColorRoutine(
                new Color(1, 1, 1, 0),
                new Color(1, 1, 1, 1),
                duration,
                EaseStyle.QuadOut,
                (updateResult) => { targetCallback(updateResult); }));
        }

        
        private void DE_Grid_OnColumnRevealInEnded(int columnIndex)
        {
            // Counts the PICK_PLUS symbols in the column that just finished revealing.
            var symbolsInColumn = baseGameGrid.GetColumnSlots<CT_GridSlotBase>(columnIndex).Where(slotSymbol => slotSymbol.Symbol == SymbolType.PICK_PLUS).Count();
            if (symbolsInColumn > 0)
            {
                // Adds one to the running counter when the column holds more than one such symbol.
                // From a counter of 1, a single symbol plays coin_1 and moves the counter to 2; a
                // following column with two plays coin_3 and moves it to 4.
                int j = revealedExtendedPlaysSymbols + (symbolsInColumn == 1 ? 0 : 1);
                Singleton<SoundManager>.Instance.PlaySingle("SFX_DE_expectation_coin_" + j.ToString());

                revealedExtendedPlaysSymbols += symbolsInColumn;
            }
        }
    }
}
