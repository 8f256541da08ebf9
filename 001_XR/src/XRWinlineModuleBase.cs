/*
 * Draws and animates one winning line on the grid. Build matches the line pattern's coordinates to
 * grid slots and copies their symbol positions into the LineRenderer. It also attaches frames to
 * the winning slots and sets the prize text. The intro, loop and end coroutines then focus the
 * slots, show their frames, start the symbol animations and the PlayableDirector, and wait until
 * no slot is triggering and the director has stopped playing. Frame visibility is tracked in a
 * static set that every module of the same generic type shares, and only InternalKill clears it.
 */
using com.telbeno.common.log;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using static PaytableValues.Logic;
using _Core._Scripts.Utility;

namespace XR
{
	[RequireComponent(typeof(UnityEngine.Playables.PlayableDirector),typeof(LineRenderer))]
	public abstract class XRWinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL> : AbstractWinlineModule<XRWinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL>,GRIDSLOT, XR_WinlineControllerData>
	where GRIDSLOT : XR_GridSlotBase
	where GRIDSLOTSYMBOL : XR_GridSlotSymbolBase
	{
		[field: SerializeField]
		public List<XR_FrameGridSlotBehaviour> slotFrames { get; private set; } = new List<XR_FrameGridSlotBehaviour>();
		/// <summary>
		/// Holds the coroutine while at least one winning slot reports isTriggering. The list is
		/// read on every check, so it follows whatever Build last set.
		/// </summary>
		protected WaitWhile waitSymbolsTriggering;
		private UnityEngine.Playables.PlayableDirector pDirector;
		private LineRenderer lineRender;
		protected override void Awake()
		{
			base.Awake();
			waitSymbolsTriggering = new WaitWhile(() => {
				for (int i = 0; i < winlineSlots.Count; i++)
				{
					if (winlineSlots[i].isTriggering)
						return true;
				}
				return false;
			});
			prizeText.gameObject.SetActive(false);
			pDirector = GetComponent<UnityEngine.Playables.PlayableDirector>();
			// In Manual mode the director's time does not advance on its own each frame. Hold
			// keeps the last evaluated frame once the timeline end is reached.
			pDirector.timeUpdateMode = UnityEngine.Playables.DirectorUpdateMode.Manual;
			pDirector.extrapolationMode = UnityEngine.Playables.DirectorWrapMode.Hold;
			lineRender = GetComponent<LineRenderer>();
			lineRender.useWorldSpace = true;
			WaitWhilePlaying = new WaitWhile(PlayingCheck);
		}
		[SerializeField]
		protected TMP_Text prizeText;
		protected WaitWhile WaitWhilePlaying;
		protected virtual bool PlayingCheck()
		{
			return pDirector.state == UnityEngine.Playables.PlayState.Playing;
		}
		protected const string defaultLayer = "Default";


		[SerializeField]
		protected float introAnimationEndDelay = 0.5f;
		[SerializeField]
		protected float loopAnimationEndDelay = 0.5f;
		public override void Build(List<GRIDSLOT> allSlots, WinlineData winlineData, Action onBeforeBuild = null, XR_WinlineControllerData data = default)
		{
			base.Build(allSlots, winlineData, onBeforeBuild, data);
			prizeText.text = PulltabsUtility.FormatCash(winlineData.prize, false);
			if (slotsWithVisibleFrames == null)
				slotsWithVisibleFrames = new HashSet<GRIDSLOT>();
			for (int i = 0; i < slotFrames.Count; i++)
				slotFrames[i].SetVisible(false);

			for (int i = 0; i < winlineSlots.Count; i++)
			{
				// Frames are matched to winning slots by index, so slotFrames needs at least as
				// many entries as winlineSlots.
				if (!slotFrames[i].gameObject.activeSelf)
					slotFrames[i].gameObject.SetActive(true);

				// Set up the slot
				( slotFrames[i] as XR_FrameGridSlotBehaviour).Setup(winlineSlots[i]);
			}

			// Scatter wins draw no line. The director is reset to its start, and the method
			// returns before lineSlots is rebuilt.
			if (winlineData.IsScatter)
			{
				StopAnimation();
				return;
			}

			lineSlots.Clear();

			if (winlineData.line < data.lineMatchPattern.Count)
			{
				LineMatchPattern lmp = data.lineMatchPattern[winlineData.line];

				// Loop through lmp and identify all the slots with the corresponding coords and add them to the list
				for (int i = 0; i < lmp.coordsList.Count; i++)
				{
					Vector2Int coords = lmp.coordsList[i];
					// This is a linear search: the first slot whose coordinates equal the pattern
					// entry is taken. A coordinate with no matching slot adds nothing, and the
					// count check below catches that.
					for (int k = 0; k < allSlots.Count; k++)
					{
						GRIDSLOT slot = allSlots[k];
						if (slot.GetCoords() == coords)
						{
							lineSlots.Add(slot);
							break;
						}
					}
				}

				for (int i = 0; i < winlineSlots.Count; i++)
				{
					// Clear any animations that are left hanging from before
					winlineSlots[i].ResetAnimation();
				}


				// theoretically, lineSlots is the same count as lmp.coordslist.count
				if (lineSlots.Count != lmp.coordsList.Count)
				{
					logger.PLAYER_ERROR(GameLogCategory.Reels, "No Winline Match Pattern found for line:", winlineData.line);
					return;
				}

				// Draw the line using the pattern
				// Line starts past the last slot's position, the rest follow from there, finishing with an extra point past the first one 
				// +2 to ensure a smooth line ending will be made
				int positionCount = lineSlots.Count + 2;
				lineRender.positionCount = positionCount;
				// lineEndCapOffset defaults to 5 units along x. The first point therefore sits
				// past the last pattern slot in +x, and the final point sits past the first
				// pattern slot in −x.
				lineRender.SetPosition(0, lineSlots[lineSlots.Count - 1].SlotSymbol.position + lineEndCapOffset);
				lineRender.SetPosition(positionCount - 1, lineSlots[0].SlotSymbol.position - lineEndCapOffset);

				// i stays fixed at the last index while k counts up, so point k+1 gets slot i−k.
				// With pattern slots A, B, C, the five points are C+offset, C, B, A, A−offset.
				for (int i = lineSlots.Count - 1, k = 0; k <= i; k++)
				{
					GRIDSLOT lineslot = lineSlots[i - k];
					lineRender.SetPosition(k + 1, lineslot.SlotSymbol.position);
				}
			}
			else
			{
				logger.ERROR(LogCategory.Game, "Winline Line index is out of range");
			}
		}


		protected override IEnumerator InternalIntroAnimation()
		{
			AbstractGameController.GetFloatSetting("Grid", "FrameTriggerInterval", 0);

			for (int i = 0; i < winlineSlots.Count; i++)
			{
				winlineSlots[i].SetFocused(true);
				winlineSlots[i].OffsetSortingOrder(2);
				winlineSlots[i].SetLayer(defaultLayer);
			}

			if (!winlineData.IsScatter)
				PlayAnimation();

			for (int i = 0; i < winlineSlots.Count; i++)
			{
				if (i < slotFrames.Count)
				{
					GRIDSLOT slot = winlineSlots[i];

					// A slot already in the shared set keeps its frame as it is. A slot that
					// belongs to several winning lines has its frame turned on only by the first
					// intro to reach it.
					if (!slotsWithVisibleFrames.Contains(slot))
					{
						if (!slotFrames[i].gameObject.activeSelf)
							slotFrames[i].gameObject.SetActive(true);

						slotFrames[i].SetVisible(true);
						slotsWithVisibleFrames.Add(slot);
					}
				}

				if (!winlineSlots[i].isTriggering)
					winlineSlots[i].TriggerAnimation();
			}

			// Symbol animations are awaited first, then the director. Only after both does the
			// sorting offset drop back to 0.
			yield return waitSymbolsTriggering;

			yield return WaitWhilePlaying;

			for (int i = 0; i < winlineSlots.Count; i++)
				winlineSlots[i].OffsetSortingOrder(0);

			yield return WaitForSecondsCustom.Get(introAnimationEndDelay);
		}

		protected override IEnumerator InternalLoopAnimation()
		{
			for (int i = 0; i < winlineSlots.Count; i++)
			{
				slotFrames[i].gameObject.SetActive(true);
				slotFrames[i].SetVisible(true);
				winlineSlots[i].SetFocused(true, true);
				winlineSlots[i].OffsetSortingOrder(2);
				winlineSlots[i].SetLayer(defaultLayer);
			}

			if (!winlineData.IsScatter)
				PlayAnimation();

			for (int i = 0; i < winlineSlots.Count; i++)
				WinlineSlots[i].TriggerAnimation();


			prizeText.gameObject.SetActive(true);

			Singleton<AbstractGameController>.InstanceAs<XRGameController>().lineInfo.ShowSingleLineText(winlineData.line + 1, winlineData.prize);

			yield return waitSymbolsTriggering;

			// The prize text is visible only while symbols trigger. The line info text is cleared
			// after the director stops.
			prizeText.gameObject.SetActive(false);

			yield return WaitWhilePlaying;
			Singleton<AbstractGameController>.InstanceAs<XRGameController>().lineInfo.ClearLineText();


			for (int i = 0; i < winlineSlots.Count; i++)
			{
				winlineSlots[i].ResetSortingOrder();
			}

			yield return WaitForSecondsCustom.Get(loopAnimationEndDelay);
		}


		protected override IEnumerator InternalEndAnimation()
		{
			for (int i = 0; i < winlineSlots.Count; i++)
			{
				winlineSlots[i].ResetAnimation();
				winlineSlots[i].OffsetSortingOrder(0);

				// Frames are hidden here, but their slots stay in slotsWithVisibleFrames. A later
				// intro will not show those frames again until InternalKill clears the set.
				if (slotFrames[i].gameObject.activeSelf)
					slotFrames[i].SetVisible(false);
			}

			prizeText.gameObject.SetActive(false);

			yield break;
		}

		protected override void InternalKill()
		{
			for (int i = 0; i < winlineSlots.Count; i++)
			{
				winlineSlots[i].ResetAnimation();
				winlineSlots[i].OffsetSortingOrder(0);


				if (slotFrames[i].gameObject.activeSelf)
					slotFrames[i].SetVisible(false);
			}

			// Clearing the static set here also affects every other module of this generic type.
			slotsWithVisibleFrames.Clear();

			prizeText.gameObject.SetActive(false);
			StopAnimation();
		}

		protected List<GRIDSLOT> lineSlots = new List<GRIDSLOT>(5);
		protected static readonly ILog logger = LoggerFactory.getLogger(typeof(XRWinlineModuleBase<GRIDSLOT, GRIDSLOTSYMBOL>));
		[SerializeField]
		private Vector3 lineEndCapOffset = new Vector3(5, 0, 0);

		/// <summary>
		/// Because the class is generic, this static set exists once per GRIDSLOT/GRIDSLOTSYMBOL
		/// pair and is shared by all instances of that pair.
		/// </summary>
		private static HashSet<GRIDSLOT> slotsWithVisibleFrames =  new HashSet<GRIDSLOT>();

		public virtual void PlayAnimation()
		{
			// Resetting first makes every call play from time 0 at normal speed.
			StopAnimation();
			pDirector.Play();
			pDirector.SetSpeed(1f);
		}

		public virtual void StopAnimation()
		{
			// Evaluate applies the time-0 frame to the bound objects before Stop, so they are left
			// in their start pose.
			pDirector.time = 0;
			pDirector.Evaluate();
			pDirector.Stop();
		}
	}
}
