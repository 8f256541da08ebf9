/*
 * Base for one winline's visuals: a border frame per winning slot, a LineRenderer through the
 * line's slots, a prize label, a PlayableDirector timeline and its win sound. Build maps the line
 * index to grid slots through the controller data's lineMatchPattern and lays out the line points;
 * scatter wins get frames but no line. The intro and loop routines focus the slots, lift their
 * sorting order and trigger their symbol animations. They then wait on two cached WaitWhile
 * instructions, one for symbol triggering and one for the director, before restoring sorting
 * order. PlayAnimation and StopAnimation pair the director with a pooled audio source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.telbeno.common.log;
using com.telbeno.cabinet.integrations;
using QuavoVia.Pool;
using PaytableValues.Logic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using _Core._Scripts.Pooling;
using _Core._Scripts.Utility;

namespace Games.BF._Scripts
{
    [RequireComponent(typeof(PlayableDirector),typeof(LineRenderer))]
    public abstract class BFWinlineModuleBase<GRIDSLOT,GRIDSLOTSYMBOL> : AbstractWinlineModule<BFWinlineModuleBase<GRIDSLOT,GRIDSLOTSYMBOL>,GRIDSLOT,BFWinlineControllerData>
                                           where GRIDSLOT : BFGridSlotBase
                                           where GRIDSLOTSYMBOL : BFGridSlotSymbolBase
    {
        protected static readonly ILog logger = LoggerFactory.getLogger(typeof(BFWinlineModuleBase<GRIDSLOT,GRIDSLOTSYMBOL>));

        /// <summary>
        /// Keeps waiting while any winline slot still reports isTriggering; it is polled each frame
        /// by the coroutine that yields it.
        /// </summary>
        protected WaitWhile waitSymbolsTriggering;
        protected WaitWhile WaitWhilePlaying;

        [SerializeField]
        protected float introAnimationEndDelay = 0.5f;

        [SerializeField]
        protected float loopAnimationEndDelay = 0.5f;

        [field: SerializeField]
        public List<BFFrameGridSlotBehaviour> slotFrames { get; private set; } = new();

        [SerializeField]
        private Vector3 lineEndCapOffset = new(5, 0, 0);

        [SerializeField]
        protected TMP_Text prizeText;

        [SerializeField]
        protected CustomAudioClip m_NormalWinSfx;

        protected List<GRIDSLOT> lineSlots = new(5);

        protected const string defaultLayer = "Default";

        private PlayableDirector pDirector;
        private LineRenderer lineRender;
        private AudioPoolObject audioPool;
        protected override void Awake()
        {
            base.Awake();
            waitSymbolsTriggering = new WaitWhile(() =>
            {
                for (int i = 0; i < winlineSlots.Count; i++)
                {
                    if (winlineSlots[i].isTriggering) return true;
                }
                return false;
            });

            pDirector = GetComponent<PlayableDirector>();
            // The DSP clock runs the timeline on the audio clock; Hold keeps the last frame once
            // time reaches the end.
            pDirector.timeUpdateMode = DirectorUpdateMode.DSPClock;
            pDirector.extrapolationMode = DirectorWrapMode.Hold;
            lineRender = GetComponent<LineRenderer>();
            // Build writes SlotSymbol.position values, so the renderer reads them as world
            // coordinates.
            lineRender.useWorldSpace = true;
            WaitWhilePlaying = new WaitWhile(PlayingCheck);
        }

        protected virtual bool PlayingCheck()
        {
            // Under Hold the director can stay Playing at its end, so the time check also ends the
            // wait once time reaches the duration.
            return pDirector.state == PlayState.Playing && pDirector.time < pDirector.duration;
        }
        public override void Build(List<GRIDSLOT> allSlots, WinlineData winlineData, Action onBeforeBuild = null,
                                   BFWinlineControllerData data = default)
        {
            base.Build(allSlots, winlineData, onBeforeBuild, data);

            prizeText.text = PulltabsUtility.FormatCash(winlineData.prize);

            // Every frame is hidden first, then one frame is set up for each winline slot in
            // order; slotFrames must hold at least as many entries as winlineSlots.
            for (int i = 0; i < slotFrames.Count; i++)
            {
                slotFrames[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < winlineSlots.Count; i++)
            {
                slotFrames[i].Setup(winlineSlots[i]);
            }

            // Scatter wins stop the timeline and draw no line; their frames are already set up
            // above.
            if (winlineData.IsScatter)
            {
                StopAnimation();
                return;
            }

            lineSlots.Clear();
            // When the line index is out of range, only an error is logged and the renderer keeps
            // its previous points.
            if (winlineData.line < data.lineMatchPattern.Count)
            {
                LineMatchPattern linePattern = data.lineMatchPattern[winlineData.line];
                for (int i = 0; i < linePattern.coordsList.Count; i++)
                {
                    Vector2Int coords = linePattern.coordsList[i];
                    // A linear search by grid coordinates: the first slot whose coords match is
                    // reset and taken, so lineSlots follows pattern order.
                    for (int j = 0; j < allSlots.Count; j++)
                    {
                        GRIDSLOT slot = allSlots[j];
                        if (slot.GetCoords() == coords)
                        {
                            slot.ResetAnimation();
                            lineSlots.Add(slot);
                            break;
                        }
                    }
                }

                // If any coordinate had no matching slot, the line is not drawn and the renderer
                // keeps its previous positions.
                if (lineSlots.Count != linePattern.coordsList.Count)
                {
                    logger.PLAYER_ERROR(GameLogCategory.REELS_WINLINE_CONTROLLER_DEPRECATED, "No Winline Match Pattern found for line:",winlineData.line);
                    return;
                }


                // The two extra points are end caps. With 5 slots there are 7 points: point 0 is
                // the last slot plus lineEndCapOffset, points 1 to 5 are the slots from last to
                // first, and point 6 is the first slot minus the offset. The line therefore runs
                // in reverse pattern order, with its two ends shifted by the offset in opposite
                // directions.
                int count = lineSlots.Count + 2;
                lineRender.positionCount = count;
                lineRender.SetPosition(0, lineSlots[lineSlots.Count - 1].SlotSymbol.position + lineEndCapOffset);
                lineRender.SetPosition(count - 1, lineSlots[0].SlotSymbol.position - lineEndCapOffset);

                int targetCount = lineSlots.Count;
                for (int i = 0; i < targetCount; i++)
                {
                    GRIDSLOT slot = lineSlots[lineSlots.Count - 1 - i];
                    lineRender.SetPosition(i + 1, slot.SlotSymbol.position);
                }
            }
            else
            {
                logger.ERROR(LogCategory.PRESENTATION, "Winline Line index is out of range");
            }
        }

        protected override IEnumerator InternalIntroAnimation()
        {
            float overshootDuration = AbstractGameController.GetFloatSetting("Grid", "FrameTriggerInterval", 0);

            // The prize label stays hidden during the intro and is shown by InternalLoopAnimation.
            prizeText.gameObject.SetActive(false);

            for (int i = 0; i < winlineSlots.Count; i++)
            {
                // The sorting order is raised by 2 while the intro plays and returned to offset 0
                // once both waits end.
                winlineSlots[i].SetFocused(true, false);
                (winlineSlots[i] as BFGridSlotBase).OffsetSortingOrder(2);
            }

            PlayAnimation();
            for(int i = 0; i < slotFrames.Count; i++)
            {
                // Only frames that are still active are shown, and only their slots are triggered.
                // Frames deactivated after Build, such as duplicates hidden by the controller's
                // OnWinlinesBuilded, are skipped together with their slot's trigger.
                if(slotFrames[i].gameObject.activeSelf && i < winlineSlots.Count)
                {
                    slotFrames[i].SetVisible(true);
                    base.WinlineSlots[i].TriggerAnimation();
                }
            }
            // Symbol animations must finish first, then the timeline; only after both is sorting
            // order restored.
            yield return waitSymbolsTriggering;
            yield return WaitWhilePlaying;

            for(int i = 0; i < winlineSlots.Count; i++)
            {
                (winlineSlots[i] as BFGridSlotBase).OffsetSortingOrder(0);
            }

            yield return WaitForSecondsCustom.Get(introAnimationEndDelay);
        }

        protected override IEnumerator InternalLoopAnimation()
        {
            prizeText.gameObject.SetActive(true);

            for (int i = 0; i < winlineSlots.Count; i++)
            {
                // Unlike the intro, the loop reactivates every frame, duplicates included, and
                // triggers every slot.
                slotFrames[i].gameObject.SetActive(true);
                slotFrames[i].SetVisible(true);
                winlineSlots[i].SetFocused(true, true);
                (winlineSlots[i] as BFGridSlotBase).OffsetSortingOrder(2);
            }

            PlayAnimation();

            for (int i = 0; i < winlineSlots.Count; i++)
            {
                base.WinlineSlots[i].TriggerAnimation();
            }

            // The line info shows the slot count and the prize text only while symbols are
            // triggering, and is cleared before the wait on the timeline.
            Singleton<AbstractGameController>.InstanceAs<BFGameController>().lineInfo.ShowTotalWin(winlineSlots.Count,prizeText.text);
            yield return waitSymbolsTriggering;
            Singleton<AbstractGameController>.InstanceAs<BFGameController>().lineInfo.ClearLineText();
            yield return WaitWhilePlaying;

            // The loop ends with ResetSortingOrder rather than a zero offset.
            for (int i = 0; i < winlineSlots.Count; i++)
            {
                (winlineSlots[i] as BFGridSlotBase).ResetSortingOrder();
            }

            yield return WaitForSecondsCustom.Get(loopAnimationEndDelay);
        }

        protected override IEnumerator InternalEndAnimation()
        {
            // End and Kill both reset slot animations, clear the sorting offset and hide the
            // active frames; Kill also stops the timeline and its sound.
            for (int i = 0; i < winlineSlots.Count; i++)
            {
                winlineSlots[i].ResetAnimation();
                (winlineSlots[i] as BFGridSlotBase).OffsetSortingOrder(0);

                if (slotFrames[i].gameObject.activeSelf)
                {
                    slotFrames[i].SetVisible(false);
                }
            }
            yield break;
        }

        protected override void InternalKill()
        {
            for (int i = 0; i < winlineSlots.Count; i++)
            {
                winlineSlots[i].ResetAnimation();
                (winlineSlots[i] as BFGridSlotBase).OffsetSortingOrder(0);

                if (slotFrames[i].gameObject.activeSelf)
                {
                    slotFrames[i].SetVisible(false);
                }
            }

            StopAnimation();
        }
        public virtual void PlayAnimation()
        {
            // Stopping first rewinds the director to time 0 and ends any earlier sound, so a
            // replay starts from the beginning with a single audio source.
            StopAnimation();
            pDirector.Play();
            // The handle is kept so StopAnimation can stop this sound.
            audioPool = Singleton<SoundManager>.Instance.PlayTimeline(m_NormalWinSfx,EAudioType.SFX);
            pDirector.SetSpeed(1f);
        }

        public virtual void StopAnimation()
        {
            Singleton<SoundManager>.Instance.StopSource( audioPool);
            // Setting time to 0 and calling Evaluate applies the first frame before Stop, so the
            // line is left in its starting pose.
            pDirector.time = 0;
            pDirector.Evaluate();
            pDirector.Stop();
        }
    }
}
