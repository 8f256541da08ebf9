/*
 * Parses one play of a grid game from JSON dictionaries and adds collectable substitutions,
 * anticipation and collector flags, and free-play data. SetPlayValues copies the play's "gameplay"
 * block into gameplayRawData before the base parse runs. ParseFreeplaysValues then builds one
 * child CT_GridData per free play and fills per-play arrays held in a CT_FreeplaysData. The
 * remaining overrides reshape the base results: only scatter expectations are kept, winlines are
 * re-sorted, symbol indexes are read from boolean grids, and winline symbols can be remapped
 * through the paytable group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

namespace CT
{
	public class CT_GridData : AbstractGridData
	{
		/// <summary>
		/// Read from the "anticipation" entry of gameplayRawData when the JSON constructor runs.
		/// </summary>
		public bool   hasAnticipation { get; private set; }
		public bool   HasCollectorFeature { get; private set; }
		public int    PickMultiplier { get { return this.pickMultiplier; } }

		public core.models.SampleTicketModel currentTicket { get; private set; }

		private readonly bool isFreeplays;

		/// <summary>
		/// Set from "freeplay_multiplier" in ParseFreeplaysValues; it stays 0 when that key never
		/// appears.
		/// </summary>
		private          int  pickMultiplier;

		/// <summary>
		/// Lightweight constructor used for free-play children. It does not parse anything; values
		/// arrive later through SetPlayValues.
		/// </summary>
		public CT_GridData(bool isFreeplays, PaytableValues paytableValues) { this.isFreeplays = isFreeplays; this.paytableValues = paytableValues; }

		public CT_GridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations = null, PaytableValues paytableValues = null)
			: base(json, revealDirection, includeTopSymbols, useScatter, columnReveal, expectationSymbols, removedSymbolsForScatterExpectations, paytableValues)
		{
			// The base constructor has already run here, so gameplayRawData is whatever the base
			// parse left. Anticipation is false when that is null or lacks the key.
			this.currentTicket = PulltabsUtility.Deserialize<core.models.SampleTicketModel>(json, true);
			this.hasAnticipation = this.gameplayRawData != null && this.gameplayRawData.ContainsKey("anticipation") ? ParseToBool(this.gameplayRawData["anticipation"]) : false;
		}

		public override string ToString()
		{
			// Json.NET serializes the object's public fields and properties, so private state such
			// as isFreeplays is left out.
			return JsonConvert.SerializeObject(this);
		}

		public override void SetPlayValues(Dictionary<string, object> play, bool forceInternalSymbolParse = false, bool bypassDefaultInstantWinParsing = false)
		{
			if (play.ContainsKey("gameplay")) {
				Dictionary<string, object> gameplay = play["gameplay"] as Dictionary<string, object>;
				// A copy is taken, so later edits to the incoming dictionary do not change
				// gameplayRawData.
				this.gameplayRawData = new Dictionary<string, object>(gameplay);

				if (gameplay.ContainsKey("collectable_event")) {
					Dictionary<string, object> collectableEvent = gameplay["collectable_event"] as Dictionary<string, object>;
					// Stays null when the event carries no "collectable_coordinates", and
					// SubstitutionData is then built with null.
					List<(int, int)> substituteCoordinates = null;

					if (collectableEvent.ContainsKey("collectable_coordinates")) {
						List<object> coords = collectableEvent["collectable_coordinates"] as List<object>;
						substituteCoordinates = base.ParseSubstituteCoordinates(coords);
					}

					this.substitutionData = new SubstitutionData(substituteCoordinates);
				}
			}
			
			// The raw data and substitution data are set before the base call, so the base parse
			// runs with them already in place.
			base.SetPlayValues(play, forceInternalSymbolParse, bypassDefaultInstantWinParsing);
		}
		
		/// <summary>
		/// Play id 0 reads the controller's current play; any other id indexes freeplaysData.plays
		/// directly. A missing "counters" key makes the dictionary indexer throw
		/// KeyNotFoundException.
		/// </summary>
		public int[] GetCountersDataFromPlay(int playId)
		{
			if (playId != 0)
				return ParseIntArray(((Dictionary<string, object>)freeplaysData.plays[playId].gameplayRawData)["counters"]);
			return ParseIntArray(((Dictionary<string, object>)Singleton<AbstractGameController>.Instance.currentData.gameplayRawData)["counters"]);
		}
		
		/// <summary>
		/// Throws if gameplayRawData lacks "freeplays_initial_count". ParseFreeplaysValues instead
		/// falls back to -1.
		/// </summary>
		public int GetInitialFreeplaysCount() { return ParseToInt(((Dictionary<string, object>)this.gameplayRawData)["freeplays_initial_count"]); }


		/// <summary>
		/// Writes prize into originalList at every cell whose boolean is true and leaves other
		/// cells unchanged. Several calls on the same grid therefore overwrite each other, and the
		/// last one wins. originalList must be at least as large as the boolean grid in both
		/// dimensions.
		/// </summary>
		public List<List<int>> ParseBoolArray(object serialized, List<List<int>> originalList, int prize)
		{
			List<object> boolList = (List<object>)serialized;

			for (int i = 0; i < boolList.Count; i++)
			{
				List<object> boolRow = (List<object>) boolList[i];

				for (int j = 0; j < boolRow.Count; j++)
				{
					if (ParseToBool(boolRow[j]))
					{
						originalList[i][j] = prize;
					}
				}
			}

			return originalList;
		}

		protected override void ConfigGridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations, PaytableValues paytableValues)
		{
			base.ConfigGridData(json, revealDirection, includeTopSymbols, useScatter, columnReveal, expectationSymbols, removedSymbolsForScatterExpectations, paytableValues);
			// Drops every non-scatter expectation the base produced.
			this.expectationsData = expectationsData.Where(expec => expec.scatterExpectation).ToArray();
		}

		/// <summary>
		/// For each scatter symbol, counts how many columns contain it and records the first
		/// matching row in each of those columns. It adds an expectation once at least two columns
		/// match.
		/// </summary>
		protected override ExpectationData[] GetScatterExpectations_Vertical(List<SymbolType> removedSymbols)
		{
			List<ExpectationData> output = new List<ExpectationData>();
			List<SymbolType> scatterSymbols = GetScatterExpectationsSymbols();
			
			// Removes the excluded symbols from the list before scanning, so they never produce an
			// expectation.
			if (removedSymbols != null)
			{
				for (int i = 0; i < removedSymbols.Count; i++)
					scatterSymbols.Remove(removedSymbols[i]);
			}

			int numberOfJacksForExpectation = 2;
			for (int i = 0; i < scatterSymbols.Count; i++)
			{
				int expectationIndex;
				int numberOfJacks = 0;
				List<int> expectationIndexes = new List<int>();
				for (int x = 0; x < bounds.x; x++)
				{
					// The last column is skipped unless at least two matches are already found.
					// Example: with 5 columns and one match after column 3, the loop stops before
					// column 4.
					if (x + 1 == bounds.x && numberOfJacks < numberOfJacksForExpectation)
						break;
					
					for (int y = 0; y < bounds.y; y++)
					{
						expectationIndex = GetIndex(new Vector2Int(x, y));
						
						if (symbols[expectationIndex] == scatterSymbols[i])
						{
							expectationIndexes.Add(expectationIndex);
							numberOfJacks++;
							// Only the topmost match in a column counts, so each column adds at
							// most one.
							break;
						}
						
					}
				}

				if (numberOfJacks >= numberOfJacksForExpectation)
				{
					ManageExpectationIndexes(ref expectationIndexes, numberOfJacksForExpectation, scatterSymbols[i]);
					// The flag is true only when more than two columns matched.
					ExpectationData expectation = CreateScatterExpectationData(expectationIndexes, scatterSymbols[i], (numberOfJacks > numberOfJacksForExpectation));
					output.Add(expectation);
				}
			}
			
			FilterExpectationOutput(output);

			return output.ToArray();
		}

		
		protected override void ParseInstantWin(Dictionary<string, object> play)
		{
			base.ParseInstantWin(play);

			// Free-play children skip bonus, prize and extra-feature parsing here because they are
			// built with isFreeplays true.
			if (this.hasInstantWin && !isFreeplays)
			{
				if (play.ContainsKey("bonus")) {
					bonusIndex = ParseBonus(play["bonus"]);
					bonusName = play["bonus"].ToString();
				}
				
				// When a collectable substitution exists, prizes are matched against its
				// substituted symbols instead of the raw grid.
				if (play.ContainsKey("prizes")) { winlinesData = ParsePrizes(play["prizes"], substitutionData != null ? substitutionData.prizeSymbols : symbols); }

				ParseAdditionalPlayFeatures(play);
			}
		}

		protected override WinlineData[] ParsePrizes(object serialized, SymbolType[] symbols)
		{
			// Primary key by direction: horizontal (x≠0, y=0) → 0, vertical (x=0, y≠0) → 1,
			// diagonal with y<0 → 2, any other direction → 3. Ties are then ordered by the column
			// of the first slot.
			WinlineData[] winlineArray =  base.ParsePrizes(serialized, symbols)
				.OrderBy(w => w.direction.x == 0 || w.direction.y != 0 ? (w.direction.x != 0 || w.direction.y == 0 ? w.direction.y < 0 ? 2 : 3 : 1) : 0)
				.ThenBy(w => GetCoords(w.slotIndexes[0]).x)
				.ToArray();

			// This second sort re-orders the array by the row of each winline's first slot,
			// smallest row first. Equal rows compare as 0.
			Array.Sort(winlineArray, (winlineA, winlineB) =>
			{
				bool swapVertical             = GridExtensions.OneToBiDimensionalIterator(bounds, winlineA.slotIndexes[0]).y < GridExtensions.OneToBiDimensionalIterator(bounds, winlineB.slotIndexes[0]).y;
				bool swapHorizontal           = GridExtensions.OneToBiDimensionalIterator(bounds, winlineA.slotIndexes[0]).y > GridExtensions.OneToBiDimensionalIterator(bounds, winlineB.slotIndexes[0]).y;
				if (swapVertical) return -1;
				else if (swapHorizontal) return 1;
				else return 0;
			});

			return winlineArray;
		}

		protected override void SetFreePlaysValues(AbstractGridData gridDataPlay, Dictionary<string, object> fpPlay)
		{
			// Both flags are forced true for every free-play child.
			gridDataPlay.SetPlayValues(fpPlay, true, true);
		}


		protected override AbstractGridData[] CreateFreeplaysPlaysGridData(int plays)
		{
			CT_GridData[] data = new CT_GridData[plays];
			for (int i = 0; i < data.Length; i++)
			{
				data[i] = new CT_GridData(true, paytableValues);
			}

			return data;
		}

		protected override void ParseFreeplaysValues(Dictionary<string, object> play)
		{
			if (play.ContainsKey("freeplay_multiplier"))
			{
				pickMultiplier = ParseToInt(play["freeplay_multiplier"]);
			}
			
			if (!play.ContainsKey("freeplays")) return;

			List<object> freeplays = play["freeplays"] as List<object>;
			int prize;
			int amount = freeplays.Count;

			// All per-play arrays share the length of the "freeplays" list, and index i in each
			// refers to the same play.
			freeplaysData = new CT_FreeplaysData()
			{
				plays = CreateFreeplaysPlaysGridData(amount),
				resetValues = new int[amount],
				bounds = new Vector2Int[amount],
				multipliers = new int[amount]
			};

			((CT_FreeplaysData)freeplaysData).awards = new int[amount];
			// -1 marks that no initial count was supplied.
			freeplaysData.initialPlays = -1;

			if (play.ContainsKey("gameplay"))
			{
				Dictionary<string, object> gameplay = play["gameplay"] as Dictionary<string, object>;
				if (gameplay.ContainsKey("freeplays_initial_count")) { freeplaysData.initialPlays = ParseToInt(gameplay["freeplays_initial_count"]); }
			}

			((CT_FreeplaysData)freeplaysData).prizes = new List<List<List<int>>>();

			for (int i = 0; i < amount; i++)
			{
				Dictionary<string, object> playData = (freeplays[i] as Dictionary<string, object>)["play"] as Dictionary<string, object>;
				
				AbstractGridData gameplayData = freeplaysData.plays[i];
				SetFreePlaysValues(gameplayData, playData);

				// Free-play children never show expectations.
				gameplayData.expectationsData = new ExpectationData[0];

				prize = 0;
				if (gameplayData.winlinesData == null) { gameplayData.winlinesData = new WinlineData[0]; }
				for (int j = 0; j < gameplayData.winlinesData.Length; j++)
				{
					WinlineData line = gameplayData.winlinesData[j];
					prize += line.prize;
				}
				
				// totalPrize is the sum of the child's winline prizes. Example: winlines worth 20
				// and 30 give 50.
				gameplayData.totalPrize = prize;

				if (playData.ContainsKey("gameplay"))
				{
					Dictionary<string, object> gamePlay = playData["gameplay"] as Dictionary<string, object>;

					if (gamePlay.ContainsKey("freeplays_reset"))
					{
						freeplaysData.resetValues[i] = ParseToInt(gamePlay["freeplays_reset"]);
					}
					
					if (gamePlay.ContainsKey("columns") && gamePlay.ContainsKey("rows"))
					{
						freeplaysData.bounds[i] = new Vector2Int(ParseToInt(gamePlay["columns"]), ParseToInt(gamePlay["rows"]));
					}

					if (gamePlay.ContainsKey("multiplier"))
					{
						freeplaysData.multipliers[i] = ParseToInt(gamePlay["multiplier"]);
					}
					
					if (gamePlay.ContainsKey("freeplays_award"))
					{
						((CT_FreeplaysData)freeplaysData).awards[i] = ParseToInt(gamePlay["freeplays_award"]);
					}
				}

				// Fixed 5×5 prize grid. It stays all zeros when the play has no "linked_prizes".
				List<List<int>> prizes = new List<List<int>>()
				{
					new List<int> {0, 0, 0, 0, 0},
					new List<int> {0, 0, 0, 0, 0},
					new List<int> {0, 0, 0, 0, 0},
					new List<int> {0, 0, 0, 0, 0},
					new List<int> {0, 0, 0, 0, 0}
				};

				if (playData.ContainsKey("linked_prizes"))
				{
					CT_FreeplaysData freeplaysData = (CT_FreeplaysData) this.freeplaysData;

					if (playData.ContainsKey("freeplays_raw_play_prize"))
					{
						// Overwritten by each play that carries the key, so the value from the
						// last such play remains. The boxed value must be a double for this
						// unboxing cast to succeed.
						freeplaysData.rawPlayPrize = (int) (double) playData["freeplays_raw_play_prize"];
					}

					List<object> linkedPrizes = playData["linked_prizes"] as List<object>;
					for (int j = 0; j < linkedPrizes.Count; j++)
					{
						int linkedPrize = 0;

						Dictionary<string, object> linkedPrize5x5 = linkedPrizes[j] as Dictionary<string, object>;
						if (linkedPrize5x5.ContainsKey("prize")) { linkedPrize = (int)(double)linkedPrize5x5["prize"]; }
						// A linked prize without "prize" still marks its cells, but with 0.
						if (linkedPrize5x5.ContainsKey("symbols")) { prizes = ParseBoolArray(linkedPrize5x5["symbols"], prizes, linkedPrize); }
					}
				}

				((CT_FreeplaysData)this.freeplaysData).prizes.Add(prizes);
			}
		}
		
		protected override void ParseAdditionalGameplayFeatures(Dictionary<string, object> gamePlay, ref bool customSymbolOrder)
		{
			base.ParseAdditionalGameplayFeatures(gamePlay, ref customSymbolOrder);
			// The flag changes only when the key is present. A non-string value turns it false
			// because "as string" yields null.
			if (gamePlay.ContainsKey("bonus"))
				HasCollectorFeature = (gamePlay["bonus"] as string == "collect");
		}
		
		protected override List<int> ParseSymbolIndexes(object serialized)
		{
			List<object> serializedList = (List<object>)serialized;

			List<object>[] serializedSymbols = new List<object>[serializedList.Count];
			for (int j = 0; j < serializedList.Count; j++)
			{
				serializedSymbols[j] = (List<object>)serializedList[j];
			}

			List<int> symbolList = new List<int>();

			// Every row is read with the first row's length.
			int l = serializedSymbols.Length != 0 ? serializedSymbols[0].Count : 0;
			for (int j = 0; j < serializedSymbols.Length; j++)
			{
				for (int k = 0; k < l; k++)
				{
					// Outer list j and inner position k map to j + k × outerCount. Example: 5
					// outer lists, j=1, k=2 → index 11.
					if (ParseToBool(serializedSymbols[j][k])) { symbolList.Add((j + (k * serializedSymbols.Length))); }
				}
			}

			return symbolList;
		}
		
		protected override void ParseWinlineDataGroupType(PaytableValues paytableValues, SymbolType[] symbols, ref WinlineData winlineData)
		{
			PaytableValues.Logic.Group group = default(PaytableValues.Logic.Group);
			
			// Bonus index 2 takes the first group of the first bonus logic; every other index uses
			// the main logic's first group.
			if (this.bonusIndex == 2)
			{
				PaytableValues.Logic logic = paytableValues.BonusesLogic[0];
				group = logic.groups[0];
			}
			else
			{
				group = paytableValues.MainLogic.groups[0];
			}
			
			// If the symbol's name is listed in the group, the symbol is replaced by the type the
			// group's key names.
			if (group.values.Contains(winlineData.symbol.ToString()))
				winlineData.symbol = SymbolTypeMapper.GetTypeFromName(group.key);
		}

		/// <summary>
		/// Splits a row-major flat list into x rows of y items, so flatList needs at least x × y
		/// entries. Example: x=2, y=3 puts flat index 5 at row 1, column 2.
		/// </summary>
		private List<List<T>> UnflattenList<T>(List<T> flatList, int x, int y)
		{
			List<List<T>> unflattenedList = new List<List<T>>();

			for (var i = 0; i < x; i++)
			{
				List<T> row = new List<T>();

				for (var j = 0; j < y; j++)
				{
					row.Add(flatList[i * y + j]);
				}

				unflattenedList.Add(row);
			}

			return unflattenedList;
		}

		/// <summary>
		/// Concatenates rows in order, reversing UnflattenList.
		/// </summary>
		private List<T> FlattenList<T>(List<List<T>> unflattenedList)
		{
			List<T> flatList = new List<T>();

			for (int i = 0; i < unflattenedList.Count; i++)
			{
				flatList.AddRange(unflattenedList[i]);
			}

			return flatList;
		}
	}
}
