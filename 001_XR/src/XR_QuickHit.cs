/*
 * Runs the QuickHit bonus: it reads the ticket's winning prize, builds a prize ladder from the
 * paytable's four bonus-symbol prizes, and generates fake reel plays that land exactly enough
 * sticky symbols to reach that prize's ladder row. Setup must run before MainRoutine, because it
 * fills the freeplay list, the final grid snapshot and the final sticky count that StartSpins,
 * Skip and UpdateLadderState read. StartSpins feeds each play to the grid, waits for the reveal,
 * sticks newly landed symbols and advances the ladder. It then shows the jackpot popup, and
 * EndRoutine plays the transition back to the base game. Skip jumps straight to the precomputed
 * final grid and ladder state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core._Scripts.Utility;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using DG.Tweening;
using Spine.Unity;
using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

namespace XR
{
	public class XR_QuickHit : XR_BonusBase
	{
		[Header("Configuration")]
		public ReelConfigData config;

		[Header("Runtime Settings")]
		[SerializeField] private float spinInterval;
		[SerializeField] private ReelData reelData;
		[SerializeField] private List<SpinType> sequence;
		[SerializeField] private XR_InfoPanel m_InfoPanel;
		[SerializeField] private XR_QuickHitHnRGrid m_Grid;
		[SerializeField] private List<GameObject> highlightedSpines;
		private XR_GridData m_GridData;
		private AbstractGridData m_LastFreeplaysData;

		private int totalWiningAmount;
		private int currentPlays;
		[SerializeField] private List<XR_GridSlot> stickyCoins;
		public List<XR_GridSlot> StickyCoins => stickyCoins;
		private bool isSpinFinished;

		[SerializeField] private SpinData currentSpin;
		private Coroutine spinCoroutine;

		/// <summary>
		/// Shown as the total play count; currentPlays goes back to 0 whenever a new sticky symbol
		/// lands.
		/// </summary>
		private int availablePlays = 3;
		public int totalBonusCount = 3;
		/// <summary>
		/// Sum of BonusIndices.Count - 1 over the bonus spins placed in the sequence; it is only
		/// logged by SkipReels.
		/// </summary>
		private int BonusPlaysUsed;
		private int CurrentBonusCount;

		/// <summary>
		/// Video frames after which the bonus grid is swapped in or out while the transition clip
		/// still covers the screen.
		/// </summary>
		private const int TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER = 46;
		private const int TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER = 66;
		private const int FRONT_LAYER_ORDER = 50;
		private const int DEFAULT_LAYER_ORDER = 10;


		[SerializeField] private List<QuickHitLadderContent> ladderContents;

		[SerializeField] private GameObject jackpotPoupParent;
		[SerializeField] private Spine.Unity.SkeletonGraphic jackpotPopup;
		[SerializeField] private List<JackpotAnimationData> jackpotAnimationData;
		public List<SymbolType> SymbolsToStick = new List<SymbolType>();

		private static readonly Color PRIZE_TEXT_ACTIVE_COLOR = Color.white;
		private static readonly Color SLOT_ACTIVE_COLOR = Color.white;
		// Darker greys
		private static readonly Color LADDER_MAJOR_DARKEST = new Color(0.2f, 0.2f, 0.2f, 0.6f);    // Near darkest grey
		private static readonly Color LADDER_JACKPOT_DARK = new Color(0.11f, 0.11f, 0.11f, 0.6f);   // Very dark grey

		// Lighter grey (0.31)
		private static readonly Color LADDER_NORMAL_INACTIVE = new Color(0.31f, 0.31f, 0.31f, 0.5f);  // Lightest grey
		[SerializeField] private CustomAudioClip QuickHitSymbolSfx;

		protected override void Start()
		{
			base.Start();
			jackpotPoupParent.SetActive(false);
			OnBonusTransitionInPointReachEvent += OnBonusTransitionInPointReach;
			OnBonusTransitionOutPointReachEvent += OnBonusTransitionOutPointReach;
		}

		protected override IEnumerator TransitionInRoutineInternal()
		{
			trainVisualController.FillChest();
			m_TransitionInSfx.Play();
			m_VideoPlayer.Play(m_TransitionInClip, false, 1f, null, null);
			// Base-game and bonus visuals are toggled only after this frame, so the swap happens
			// behind the video and not in view.
			while (m_VideoPlayer.VideoPlayer.frame <= TRANSITION_IN_FEATURE_SCREEN_FRAME_NUMBER)
				yield return null;
			SetBaseGameActiveState(false);
			for (int i = 0; i < m_Grid.slotsList.Count; i++)
			{
				var slot = m_Grid.slotsList[i] as XR_GridSlot;
				slot.Darken(true, false);
				// Each slot starts darkened with its preset starting symbol and a zero prize
				// before the bonus grid is shown.
				slot.SetSymbol(m_Grid.startingSymbols[i]);
				slot.ShowPrize(0);
			}
			SetBonusRendering(true);
			m_Grid.gameObject.SetActive(true);
			InvokeOnBonusTransitionInPointReach();
			yield return m_VideoPlayer.waitWhilePlaying;
			// Hardware input goes to the bonus context only after the whole clip has finished;
			// MainRoutine leaves that context again.
			GameTerminal.Instance.hardwareControl.contextEnter(ControlContext.Bonus, OnHardwareControlEvent);
		}

		protected override IEnumerator TransitionOutRoutineInternal()
		{
			m_VideoPlayer.Play(m_TransitionOutClip, false, 1f, null, null);
			m_TransitionOutSfx.Play();
			while (m_VideoPlayer.VideoPlayer.frame <= TRANSITION_OUT_FEATURE_SCREEN_FRAME_NUMBER)
				yield return null;
			SetBaseGameActiveState(true);
			SetBonusRendering(false);
			InvokeOnBonusTransitionOutPointReach();
			gameController.Layout.PlayDefaultSoundtrack();
			yield return m_VideoPlayer.waitWhilePlaying;
		}

		public override void Setup()
		{
			base.Setup();
			m_GridData = Singleton<AbstractGameController>.Instance.currentData as XR_GridData;
			jackpotPoupParent.SetActive(false);
			// Only the first freeplay's first prize and first symbol row are read; this prize
			// decides which ladder row the bonus must reach.
			int prize = m_GridData.currentTicket.play.freeplays[0].play.prizes[0].prize;
			string[] symbols = m_GridData.currentTicket.play.freeplays[0].play.symbols[0];

			Dictionary<string, int> prizeMapping = new Dictionary<string, int>();
			SymbolType[] symToCheck = new SymbolType[]
			{
				SymbolType.Bonus1, // mini 
				SymbolType.Bonus2, // Minor(
				SymbolType.Bonus3, // MAJOR
				SymbolType.Bonus4, //GRAND
			};
			string[] bonusWinKeywords = new string[] { "Mini", "Minor", "Major", "Grand" };
			PaytableValues paytableValues = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable();
			// Keywords are paired by index with the bonus symbols, so Bonus1 maps to "Mini" and
			// Bonus4 to "Grand". A symbol with no paytable entry is left out of the mapping.
			for (var i = 0; i < symToCheck.Length; i++)
			{
				var paytableElement = paytableValues.GetPaytableElement(symToCheck[i], true);
				if (paytableElement != null)
				{
					prizeMapping.Add(bonusWinKeywords[i], paytableElement.prize);
				}
			}


			var symbolsList = symbols.ToList();
			var prizeData = FakeReelDataGenerator.SortPrizeDataWithDictionary(symbolsList, prizeMapping);
			var ladderMatchIndex = FakeReelDataGenerator.GetWinValueIndex(prizeData, prize);
			SetInitialPrizeValues(prizeData);
			// Ladder row i is labelled i + 4 in SetInitialPrizeValues, so a match at index 2
			// requires 6 sticky symbols.
			totalBonusCount = ladderMatchIndex + 4;

			totalWiningAmount += prize;
			stickyCoins.Clear();
			m_InfoPanel.gameObject.SetActive(true);
			m_InfoPanel.SetTotalWin(0);
			m_InfoPanel.SetCash(0);
			m_InfoPanel.SetTotalPlays(availablePlays);
			currentPlays = 0;
			m_InfoPanel.SetPlay(currentPlays);

			ManipulateFreeplays();
			// ManipulateFreeplays has to run first, because it builds the m_LastFreeplaysData
			// snapshot counted here. Skip and the glow limit in UpdateLadderState use this count.
			bonusSymbolsCollectedFinal = m_LastFreeplaysData.symbols.Count(s => SymbolsToStick.Contains(s));
			ladderContents[0].LightGlowAnimator.gameObject.SetActive(true);
		}

		private void ManipulateFreeplays()
		{
			var paylines = config.paylines
				.Select(pl => pl.Select(v => new Position(v.x, v.y)).ToList())
				.ToList();

			// Get Minibonus value within config
			var currentStage = config.stageConfigs
				.FirstOrDefault(s => totalBonusCount >= s.minTotalBonus && totalBonusCount <= s.maxTotalBonus);

			if (currentStage == null)
			{
				Debug.LogWarning(" Total bonus count doesn't fit in any stage, using last stage.");
				currentStage = config.stageConfigs.Last();
			}

			// Get exact number of Minibonus spins within stage, fill others with regullar spin
			int minibonusSpins = Random.Range(currentStage.minSpinsWithBonus, currentStage.maxSpinsWithBonus + 1);

			reelData = FakeReelDataGenerator.GenerateReelData(
				config.totalSpins,
				config.rows,
				config.cols, config.symbols,
				paylines,
				minibonusSpins,
				totalBonusCount, config.bonusSymbol);

			if (reelData == null || reelData.Spins.Count == 0)
			{
				Debug.LogError(" Reel data generation failed!");
				return;
			}

			int bonusSpins = reelData.Spins.Count(s => s.SpinType == SpinType.Bonus);
			int normalSpins = reelData.Spins.Count(s => s.SpinType == SpinType.Normal);

			// console sequence (for Minibonus and random count normal spins) mix
			sequence = FakeReelDataGenerator.GenerateSpinSequence(bonusSpins, normalSpins, config.randomNormalCount);
			// Eğer sekanstaki tüm bonuspinler , mevcut symbollerin açmadıgı sekilde yerleştilmis ise
			// sekansta bonuspinin yerini normalspin ile değiştir
			sequence = FakeReelDataGenerator.AdjustSequenceBasedOnBonus(reelData, sequence);

			// create freeplaysData, iterate through sequence spins and create freeplays
			List<AbstractGridData> freeplaysList = new List<AbstractGridData>();
			int bonusSpinCount = 0;
			int normalSpinCount = 0;
			int currentBonusSpinUsage = 0;
			BonusPlaysUsed = 0;
			CurrentBonusCount = 0;
			// Bonusları ve normalleri ayır
			var bonusSpinList = reelData.Spins.Where(s => s.SpinType == SpinType.Bonus).ToList();
			var normalSpinList = reelData.Spins.Where(s => s.SpinType == SpinType.Normal).ToList();

			// Sıralı şekilde işle
			for (int i = 0; i < sequence.Count; i++)
			{
				currentSpin = null;
				var spinType = sequence[i];

				if (spinType == SpinType.Bonus && bonusSpinCount < bonusSpinList.Count)
				{
					currentSpin = bonusSpinList[bonusSpinCount++];
					// currentBonusSpinUsage counts normal spins since the last bonus spin, so a
					// bonus spin resets it.
					BonusPlaysUsed += (currentSpin.BonusIndices.Count - 1);
					currentBonusSpinUsage = 0;
				}
				else if (spinType == SpinType.Normal && normalSpinCount < normalSpinList.Count)
				{
					currentSpin = normalSpinList[normalSpinCount++];
					currentBonusSpinUsage++;
				}

				AbstractGridData freeplayPlay = new AbstractGridData
				{
					symbols = (SymbolType[])currentSpin.Symbols.Clone(),
					symbolValues = new int[currentSpin.Symbols.Length],
				};
				freeplaysList.Add(freeplayPlay);
				CurrentBonusCount += currentSpin.BonusIndices.Count;
			}

			m_GridData.freeplaysData.plays = freeplaysList.ToArray();
			// Fill hnrlist for skip button related operations
			m_LastFreeplaysData = new AbstractGridData();
			m_LastFreeplaysData.symbols = new SymbolType[15];
			m_LastFreeplaysData.symbolValues = new int[15];
			for (int playId = 0; playId < freeplaysList.Count; playId++)
			{
				//already stuck symbols are kept
				for (int n = 0; n < 15; n++)
				{
					if (!SymbolsToStick.Contains(m_LastFreeplaysData.symbols[n]))
					{
						m_LastFreeplaysData.symbols[n] = freeplaysList[playId].symbols[n];
						m_LastFreeplaysData.symbolValues[n] = freeplaysList[playId].symbolValues[n];
					}
				}
			}
		}

		[SerializeField] private float TriggerAnimationWait = 1f;

		protected override IEnumerator MainRoutine()
		{
			GameTerminal.Instance.hardwareControl.contextExit(ControlContext.Bonus);
			yield return YieldInstructionUtility.RequestWaitForSeconds(0.25f);
			m_SkipButton.Disabled = false;

			// Skip is enabled only while the plays run and is disabled again before the popup and
			// end sequence.
			yield return StartSpins();
			m_InfoPanel.SetTotalWin(m_GridData.totalPrize);
			m_SkipButton.Disabled = true;
			isSkipped = true;
			yield return ShowJackpotPopup();

			yield return new WaitForSeconds(0.25f);

			yield return EndRoutine();
			bonusMainCoroutine = null;
		}

		private int bonusSymbolsCollectedFinal;

		private IEnumerator StartSpins()
		{
			bool spinning = false;
			// The flag is cleared by the grid's reveal-finished event, which ends each WaitUntil
			// below.
			m_Grid.OnRevealFinishedEvent -= () => { spinning = false; };
			m_Grid.OnRevealFinishedEvent += () => { spinning = false; };
			spinning = true;

			int count = 0;
			int previousCount = 0;

			for (int i = 0; i < m_GridData.freeplaysData.PlaysCount; i++)
			{
				m_Grid.PlayWithData<AbstractGridData>(m_GridData.freeplaysData.plays[i]);
				spinning = true;
				currentPlays++;
				m_InfoPanel.SetPlay(currentPlays);
				yield return new WaitUntil(() => !spinning);
				Singleton<AbstractGameController>.Instance.TakeGameRecall($"Reveal Ended{currentPlays}", 0f);

				// count is the running total of stuck symbols, and previousCount is its value
				// before this play, so the ladder animates only the rows gained in this play.
				previousCount = count;
				bool hasBonus = false;
				for (int s = 0; s < m_Grid.slotsList.Count; s++)
				{
					var slot = m_Grid.slotsList[s] as XR_GridSlot;
					// The stickyCoins check ensures each slot is counted only once, even though a
					// stuck symbol stays visible in later plays.
					if (SymbolsToStick.Contains(slot.Symbol) && !stickyCoins.Contains(slot))
					{
						stickyCoins.Add(slot);

						slot.Trigger();
						Singleton<AbstractGameController>.Instance.TakeGameRecall($"Coin Collected {stickyCoins.Count}", 0f);
						slot.SetSortingOrder(FRONT_LAYER_ORDER);
						slot.SetSlotColor(SLOT_ACTIVE_COLOR);
						// A new sticky symbol resets the shown play counter to zero.
						currentPlays = 0;
						m_InfoPanel.SetPlay(currentPlays);
						hasBonus = true;
						count++;
					}
				}

				if (hasBonus)
				{
					QuickHitSymbolSfx.Play();
					yield return YieldInstructionUtility.RequestWaitForSeconds(TriggerAnimationWait);
				}

				yield return UpdateLadderState(count, previousCount);

				yield return new WaitForSeconds(spinInterval);
			}
		}


		private IEnumerator ShowJackpotPopup()
		{
			SymbolType[] symToCheck = new SymbolType[]
			{
				SymbolType.Bonus1, // mini 
				SymbolType.Bonus2, // Minor(
				SymbolType.Bonus3, // MAJOR
				SymbolType.Bonus4, //GRAND
			};

			PaytableValues paytableValues = Singleton<AbstractGameController>.Instance.ServerData.GetCurrentPaytable();
			int matchedIndex = -1;

			//last prize matching to collected symbol
			for (int i = 0; i < symToCheck.Length; i++)
			{
				var paytableElement = paytableValues.GetPaytableElement(symToCheck[i], true);
				if (paytableElement != null && paytableElement.prize == prize)
				{
					matchedIndex = i;
					break;
				}
			}

			if (matchedIndex < 0)
			{
				yield break;
			}

			if (jackpotPopup == null || jackpotAnimationData == null || matchedIndex >= jackpotAnimationData.Count)
			{
				yield break;
			}

			var animData = jackpotAnimationData[matchedIndex];

			// The track is cleared before the parent is shown, so no leftover animation from an
			// earlier showing plays.
			jackpotPopup.AnimationState.SetEmptyAnimations(0);

			jackpotPoupParent.SetActive(true);
			if (animData.introAnim != null)
			{
				jackpotPopup.AnimationState.SetAnimation(0, animData.introAnim, false);
				yield return new WaitForSpineAnimationComplete(jackpotPopup.AnimationState.GetCurrent(0));
			}

			if (animData.loopAnim != null)
			{
				jackpotPopup.AnimationState.SetEmptyAnimations(0);
				jackpotPopup.AnimationState.SetAnimation(0, animData.loopAnim, true);
				// The loop animation runs for a fixed 2 seconds; without one, only a 0.5 second
				// pause separates intro and outro.
				yield return new WaitForSeconds(2f);
			}
			else
			{
				yield return new WaitForSeconds(0.5f);
			}

			if (animData.outroAnim != null)
			{
				jackpotPopup.AnimationState.SetAnimation(0, animData.outroAnim, false);
				yield return new WaitForSpineAnimationComplete(jackpotPopup.AnimationState.GetCurrent(0));
			}

			jackpotPopup.AnimationState.SetEmptyAnimations(0);
			jackpotPoupParent.SetActive(false);
		}


		[SerializeField] private XR_CollectorVisualController trainVisualController;

		protected override IEnumerator EndRoutine()
		{
			InvokeOnTransitionOutStartEvent();
			// The end popup shows the formatted prize before the bonus-ended event fires. After a
			// 5 second hold, the chest is reset and the transition out plays.
			yield return m_EndPopup.ShowEndPopup(MoneyFormatter.formatWithoutSpace(prize));
			InvokeOnBonusEndedEvent(true);
			yield return new WaitForSeconds(5f);
			BonusBase.logger.PLAYER_DEBUG(GameLogCategory.Feature, "Start OUT Transition");
			trainVisualController.ResetChest();
			yield return TransitionOutRoutineInternal();
			InvokeOnTransitionOutEndEvent();
			SetBaseGameActiveState(true);
			bonusParentScene.SetActive(false);
			yield return m_EndPopup.HidePopup();
			isPlaying = false;
		}

		protected override void Skip()
		{
			m_SkipButton.Disabled = true;
			isSkipped = true;
			m_Grid.StopReel();
			if (bonusMainCoroutine != null)
			{
				StopCoroutine(bonusMainCoroutine);
			}

			StopCoroutine(StartSpins());
			// Jumps the grid straight to the precomputed final snapshot. Passing -1 as the
			// previous count puts UpdateLadderState in its static mode, which highlights only the
			// final row.
			m_Grid.SetHnRToLastPlay(m_LastFreeplaysData.symbols, m_LastFreeplaysData.symbolValues, null);
			StartCoroutine(UpdateLadderState(bonusSymbolsCollectedFinal, -1));
			currentPlays = availablePlays;
			m_InfoPanel.SetPlay(currentPlays);
			m_InfoPanel.SetTotalWin(m_GridData.totalPrize);
			Singleton<AbstractGameController>.Instance.TakeGameRecall("Skip", 0.5f);
			StartCoroutine(EndRoutine());
		}

		public void Stop()
		{
			StartCoroutine(SkipReels());
		}

		/// <summary>
		/// Puts QuickHit at every global bonus index of the last generated spin, shows that spin as
		/// the reel end state, and ends the bonus 5 seconds later.
		/// </summary>
		private IEnumerator SkipReels()
		{
			if (spinCoroutine != null)
			{
				StopCoroutine(spinCoroutine);
				spinCoroutine = null;
				Debug.Log("Spin sequence stopped!" + this.BonusPlaysUsed);
			}


			for (int i = 0; i < reelData.GlobalBonusIndices.Count; i++)
			{
				print("Symbol : " + currentSpin.Symbols[reelData.GlobalBonusIndices[i]]);
				currentSpin.Symbols[reelData.GlobalBonusIndices[i]] = SymbolType.QuickHit;
			}

			m_Grid.SetRevealToEndState(currentSpin.Symbols, null);

			yield return new WaitForSeconds(5f);
			StartCoroutine(EndRoutine());
		}

		private bool ContainsJackpot(string text)
		{
			// MAJOR is not checked here because callers test it first to give it its own darker
			// colour.
			return text.IndexOf("MINI", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
				   text.IndexOf("MINOR", System.StringComparison.OrdinalIgnoreCase) >= 0 ||
				   text.IndexOf("GRAND", System.StringComparison.OrdinalIgnoreCase) >= 0;
		}

		private void SetInitialPrizeValues(Dictionary<string, int> prizeValues)
		{
			// Entries are read by position in dictionary order, one per ladder row, so the mapping
			// needs at least as many entries as there are rows.
			var sortedPrizes = prizeValues.ToList();

			for (int i = 0; i < ladderContents.Count; i++)
			{
				ladderContents[i].PrizeText.text = PulltabsUtility.FormatCash(0, false);
				ladderContents[i].HighlightObject.SetActive(false);

				ladderContents[i].LightGlowAnimator.gameObject.SetActive(false);
				ladderContents[i].PrizeText.color = PRIZE_TEXT_ACTIVE_COLOR;

				string bonusName;
				int prize;
				(bonusName, prize) = sortedPrizes[i];

				// A numeric key is shown as cash only. A named key such as "Major" also shows its
				// name, which UpdateLadderState later searches to pick the dim colour.
				if (int.TryParse(bonusName, out int n))
				{
					ladderContents[i].PrizeText.text = $"{i + 4} <sprite index=0 tint=1>  {PulltabsUtility.FormatCash(prize, false)}";
				}
				else
				{
					ladderContents[i].PrizeText.text = $"{i + 4} <sprite index=0 tint=1>  {bonusName} {PulltabsUtility.FormatCash(prize, false)}";
				}
			}
		}

		private IEnumerator UpdateLadderState(int collectedBonusSymbol, int previousCollectedBonusSymbols)
		{
			// A negative previous count means a static redraw: only row collectedBonusSymbol - 4
			// is highlighted, and every other row is dimmed by the name in its text.
			if (previousCollectedBonusSymbols < 0)
			{
				for (int i = 0; i < ladderContents.Count; i++)
				{
					bool isCurrentPrize = (i == collectedBonusSymbol - 4);

					ladderContents[i].HighlightObject.SetActive(isCurrentPrize);

					ladderContents[i].LightGlowAnimator.gameObject.SetActive(isCurrentPrize);
					ladderContents[i].LightGlowAnimator.Play("BulbWin");

					var textComponent = ladderContents[i].PrizeText;
					string text = textComponent.text;

					if (isCurrentPrize)
					{
						textComponent.color = PRIZE_TEXT_ACTIVE_COLOR;
					}
					else if (text.IndexOf("MAJOR", System.StringComparison.OrdinalIgnoreCase) >= 0)
					{
						textComponent.color = LADDER_MAJOR_DARKEST;
					}
					else if (ContainsJackpot(text))
					{
						textComponent.color = LADDER_JACKPOT_DARK;
					}
					else
					{
						textComponent.color = LADDER_NORMAL_INACTIVE;
					}
				}

				yield return null;
				yield break;
			}

			int fromIndex = previousCollectedBonusSymbols - 4;
			int toIndex = collectedBonusSymbol - 4;

			// Each row passed in this play flashes for 0.5 seconds and is then dimmed. Example:
			// going from 4 to 6 symbols flashes rows 0 and 1 and leaves row 2 highlighted.
			for (int i = fromIndex; i < toIndex; i++)
			{
				if (i >= 0 && i < ladderContents.Count)
				{
					ladderContents[i].HighlightObject.SetActive(true);
					ladderContents[i].LightGlowAnimator.gameObject.SetActive(true);
					ladderContents[i].LightGlowAnimator.Play("BulbWin");

					yield return new WaitForSeconds(0.5f);
					ladderContents[i].HighlightObject.SetActive(false);
					ladderContents[i].LightGlowAnimator.gameObject.SetActive(false);

					var textComponent = ladderContents[i].PrizeText;
					string text = textComponent.text;

					if (text.IndexOf("MAJOR", System.StringComparison.OrdinalIgnoreCase) >= 0)
					{
						textComponent.color = LADDER_MAJOR_DARKEST;
					}
					else if (ContainsJackpot(text))
					{
						textComponent.color = LADDER_JACKPOT_DARK;
					}
					else
					{
						textComponent.color = LADDER_NORMAL_INACTIVE;
					}
				}
			}

			int currentIndex = toIndex;
			if (currentIndex >= 0 && currentIndex < ladderContents.Count)
			{
				ladderContents[currentIndex].HighlightObject.SetActive(true);
				ladderContents[currentIndex].LightGlowAnimator.gameObject.SetActive(true);
				ladderContents[currentIndex].LightGlowAnimator.Play("BulbWin");
			}

			int finalIndex = bonusSymbolsCollectedFinal - 4;
			int glowWaveLength = 1;

			int glowStartIndex = currentIndex + 1;
			// Lights at most one row ahead of the current one as the next target, never past the
			// final row this bonus will reach. Example: current row 2 and final count 7 give
			// finalIndex 3, so row 3 glows, while a final count of 6 lights nothing.
			int glowEndIndex = Mathf.Min(currentIndex + glowWaveLength, finalIndex, ladderContents.Count - 1);

			for (int i = glowStartIndex; i <= glowEndIndex; i++)
			{
				if (i < 0 || i >= ladderContents.Count)
					continue;
				ladderContents[i].LightGlowAnimator.gameObject.SetActive(true);
			}

			yield return null;
		}
	}

	public enum BonusType
	{
		Coin,
		Mini,
		Major,
		Minor,
		Special
	}

	/// <summary>
	/// Tags generated spins; ManipulateFreeplays draws from separate Bonus and Normal pools in the
	/// order set by the sequence.
	/// </summary>
	public enum SpinType
	{
		Normal,
		Bonus
	}
}
