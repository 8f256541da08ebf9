/*
 * Draws and animates one winning line on the FG2 grid. Build matches the payline's coordinate
 * pattern to grid slots, sets up one frame per winning slot, and writes a LineRenderer path
 * through the matched symbols. The intro, loop, end and kill coroutines then drive slot focus,
 * sorting, frames, the prize label and a PlayableDirector timeline. Scatter wins skip both the
 * line and the timeline. The coroutines pause on two reusable WaitWhile objects built in Awake,
 * one for symbol animations and one for the timeline, so Awake must run before any animation
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Core._Scripts.Utility;
using com.telbeno.cabinet;
using com.telbeno.common.log;
using DG.Tweening;
using QuavoVia.Pool;
using PaytableValues.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace FG2 {
    [RequireComponent(typeof(PlayableDirector), typeof(LineRenderer))]
    public abstract class FG2WinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL>
        : AbstractWinlineModule<
            FG2WinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL>,
            GRIDSLOT,
            FG2_WinlineControllerData>
        where GRIDSLOT : FG2_GridSlotBase
        where GRIDSLOTSYMBOL : FG2_GridSlotSymbolBase {
        #region Serialized Fields

        /// <summary>
        /// Frames are matched to winning slots by index, so the list needs at least as many entries
        /// as winlineSlots. Build and the loop animation both index it directly with the slot
        /// index.
        /// </summary>
        [field: SerializeField]
        public List<FG2_FrameGridSlotBehaviour> slotFrames { get; private set; } =
            new List<FG2_FrameGridSlotBehaviour>();

        /// <summary>
        /// Yields while any winning slot still reports isTriggering. It is built in Awake because
        /// its check reads this instance's winlineSlots.
        /// </summary>
        protected WaitWhile waitSymbolsTriggering;

        [SerializeField]
        protected float introAnimationEndDelay = 0.5f;

        [SerializeField]
        protected float loopAnimationEndDelay = 0.5f;

        [SerializeField]
        protected TMP_Text prizeText;

        /// <summary>
        /// Pushes the two extra end-cap points past the outer symbols. It is added at one end of
        /// the line and subtracted at the other.
        /// </summary>
        [SerializeField]
        private Vector3 lineEndCapOffset = new Vector3(5, 0, 0);

        #endregion

        #region Properties & Fields

        /// <summary>
        /// Grid slots along the payline, in pattern order, refilled on every non-scatter Build. The
        /// initial capacity of 5 is only a size hint.
        /// </summary>
        protected List<GRIDSLOT> lineSlots = new List<GRIDSLOT>(5);
        protected WaitWhile WaitWhilePlaying;
        protected const string defaultLayer = "Default";

        private PlayableDirector pDirector;
        private LineRenderer lineRender;

        protected static readonly ILog logger = LoggerFactory.getLogger(typeof(FG2WinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL>));

        private readonly WinlineData[] currentLineData;

        #endregion

        #region MonoBehaviour Methods

        protected override void Awake() {
            base.Awake();

            waitSymbolsTriggering = new WaitWhile(() => {
                for (int i = 0; i < winlineSlots.Count; i++) {
                    if (winlineSlots[i].isTriggering) {
                        return true;
                    }
                }

                return false;
            });

            prizeText.gameObject.SetActive(false);
            pDirector = GetComponent<PlayableDirector>();
            // Unscaled time keeps the timeline running at normal speed whatever Time.timeScale is.
            // Hold leaves the last frame applied when the end is reached instead of snapping back.
            pDirector.timeUpdateMode = DirectorUpdateMode.UnscaledGameTime;
            pDirector.extrapolationMode = DirectorWrapMode.Hold;

            lineRender = GetComponent<LineRenderer>();
            // Symbol positions are written below as world coordinates, so the renderer must not
            // treat them as local to this object.
            lineRender.useWorldSpace = true;

            WaitWhilePlaying = new WaitWhile(PlayingCheck);
        }

        #endregion

        /// <summary>
        /// With Hold extrapolation the director can still report Playing after its last frame, so
        /// the time comparison is what ends WaitWhilePlaying.
        /// </summary>
        protected virtual bool PlayingCheck() {
            return pDirector.state == PlayState.Playing && pDirector.time < pDirector.duration;
        }

        public override void Build(List<GRIDSLOT> allSlots, WinlineData winlineData, Action onBeforeBuild = null, FG2_WinlineControllerData data = default) {
            base.Build(allSlots, winlineData, onBeforeBuild, data);
            prizeText.text = PulltabsUtility.FormatCash(winlineData.prize);

            // All frames are hidden first and then set up only for this win's slots, so frames
            // left over from a longer previous win stay inactive.
            for (int i = 0; i < slotFrames.Count; i++) {
                slotFrames[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < winlineSlots.Count; i++) {
                // Index i is shared between frame and slot, so there must be no fewer frames than
                // winlineSlots.
                slotFrames[i].Setup(winlineSlots[i]);
            }

            // Scatter wins have no payline. The timeline is rewound and stopped, and lineSlots and
            // the LineRenderer are left as they were.
            if (winlineData.IsScatter) {
                StopAnimation();
                return;
            }

            lineSlots.Clear();

            // winlineData.line selects a pattern by its position in lineMatchPattern. An index at
            // or past the count is only logged and nothing is drawn.
            if (winlineData.line < data.lineMatchPattern.Count) {
                LineMatchPattern pattern = data.lineMatchPattern[winlineData.line];

                for (int x = 0; x < pattern.coordsList.Count; x++) {
                    Vector2Int coords = pattern.coordsList[x];

                    // Linear search per coordinate: the first slot with equal coords is taken,
                    // reset and added to the path.
                    for (int i = 0; i < allSlots.Count; i++) {
                        GRIDSLOT slot = allSlots[i];

                        if (slot.GetCoords() == coords) {
                            slot.ResetAnimation();
                            lineSlots.Add(slot);
                            break;
                        }
                    }
                }

                // Any unmatched coordinate stops drawing, leaving the LineRenderer with its
                // previous point count and positions.
                if (lineSlots.Count != pattern.coordsList.Count) {
                    logger.PLAYER_ERROR(GameLogCategory.CABINET, "No Winline Match Pattern found for line:", winlineData.line);
                    return;
                }

                // Example with five slots: positionCount is 7. Point 0 is the last slot plus the
                // offset, points 1 to 5 are slots 4 down to 0, and point 6 is slot 0 minus the
                // offset. The line therefore runs from the end of the pattern back to its start,
                // with a cap beyond each end.
                int toalLength = lineSlots.Count + 2; // Add two for the end caps

                lineRender.positionCount = toalLength;

                lineRender.SetPosition(0, lineSlots[lineSlots.Count - 1].SlotSymbol.position + lineEndCapOffset);
                lineRender.SetPosition(toalLength - 1, lineSlots[0].SlotSymbol.position - lineEndCapOffset);

                var slotCount = lineSlots.Count;

                // Reverse order keeps the inner points running in the same direction as the end
                // caps set above.
                for (var i = 0; i < slotCount; i++) {
                    var gridSlot = lineSlots[slotCount - 1 - i];

                    lineRender.SetPosition(i + 1, gridSlot.SlotSymbol.position);
                }
            }
            else {
                logger.ERROR(LogCategory.CONTROLLER, "Winline Line index is out of range");
            }
        }

        protected override IEnumerator InternalIntroAnimation() {
            for (int i = 0; i < winlineSlots.Count; i++) {
                winlineSlots[i].SetFocused(true);
                winlineSlots[i].OffsetSortingOrder(2);
                winlineSlots[i].SetLayer(defaultLayer);
            }

            // The timeline only plays for paylines; scatter wins animate through their symbols and
            // frames alone.
            if (!winlineData.IsScatter) {
                PlayAnimation();
            }

            for (int i = 0; i < slotFrames.Count; i++) {
                // Only frames left active after Build and Setup are shown and triggered. The bound
                // on i keeps frames beyond this win's slots out.
                if (slotFrames[i].gameObject.activeSelf && i < winlineSlots.Count) {
                    slotFrames[i].SetVisible(true);
                    WinlineSlots[i].TriggerAnimation();
                }
            }

            // Symbols are waited on before the timeline, so the intro lasts as long as the slower
            // of the two.
            yield return waitSymbolsTriggering;


            yield return WaitWhilePlaying;

            // The sorting offset returns to 0 once both have finished; the loop raises it again.
            for (int i = 0; i < winlineSlots.Count; i++) {
                winlineSlots[i].OffsetSortingOrder(0);
            }

            yield return WaitForSecondsCustom.Get(introAnimationEndDelay, true);
        }

        protected override IEnumerator InternalLoopAnimation() {
            for (int i = 0; i < winlineSlots.Count; i++) {
                // Unlike the intro, every frame for the win is forced active here, so the loop
                // shows frames even if they were inactive.
                slotFrames[i].gameObject.SetActive(true);
                slotFrames[i].SetVisible(true);

                winlineSlots[i].SetFocused(true, true);
                winlineSlots[i].OffsetSortingOrder(2);
                winlineSlots[i].SetLayer(defaultLayer);
            }

            if (!winlineData.IsScatter) {
                PlayAnimation();
            }

            for (int i = 0; i < winlineSlots.Count; i++) {
                WinlineSlots[i].TriggerAnimation();
            }

            prizeText.gameObject.SetActive(true);
            Singleton<AbstractGameController>.InstanceAs<FG2GameController>().PrizeWinText.text = "Linha: " + (winlineData.line + 1) + " Ganhos: " + prizeText.text;

            yield return waitSymbolsTriggering;

            // The shared controller label and the local prize text are cleared as soon as the
            // symbols finish, before the timeline wait.
            Singleton<AbstractGameController>.InstanceAs<FG2GameController>().PrizeWinText.text = String.Empty;
            prizeText.gameObject.SetActive(false);

            yield return WaitWhilePlaying;

            for (int i = 0; i < winlineSlots.Count; i++) {
                winlineSlots[i].ResetSortingOrder();
            }

            yield return WaitForSecondsCustom.Get(loopAnimationEndDelay, true);
        }

        /// <summary>
        /// Every step runs in the first MoveNext. Frames are hidden only if active, and the
        /// timeline and LineRenderer are left as they are.
        /// </summary>
        protected override IEnumerator InternalEndAnimation() {
            for (int i = 0; i < winlineSlots.Count; i++) {
                winlineSlots[i].ResetAnimation();
                winlineSlots[i].OffsetSortingOrder(0);

                if (slotFrames[i].gameObject.activeSelf) {
                    slotFrames[i].SetVisible(false);
                }
            }

            prizeText.gameObject.SetActive(false);

            yield break;
        }

        /// <summary>
        /// Does the same clean-up as InternalEndAnimation, but synchronously, and also rewinds and
        /// stops the timeline.
        /// </summary>
        protected override void InternalKill() {
            for (int i = 0; i < winlineSlots.Count; i++) {
                winlineSlots[i].ResetAnimation();
                winlineSlots[i].OffsetSortingOrder(0);

                if (slotFrames[i].gameObject.activeSelf) {
                    slotFrames[i].SetVisible(false);
                }
            }

            prizeText.gameObject.SetActive(false);

            StopAnimation();
        }

        #region _____PUBLIC METHODS____

        public virtual void PlayAnimation() {
            // Stopping first makes every play restart from time 0, even if a previous run was
            // mid-way or holding its last frame.
            StopAnimation();

            pDirector.Play();
            pDirector.SetSpeed(1);
        }

        public virtual void StopAnimation() {
            // Evaluating at time 0 applies the timeline's first frame to its bound objects before
            // Stop. They are left in the start pose rather than where playback ended.
            pDirector.time = 0;
            pDirector.Evaluate();
            pDirector.Stop();
        }

        #endregion
    }
}
