/*
 * Parses one ticket's play data for this game into grid state on top of AbstractGridData. The JSON
 * constructor lets the base handle the JSON, then reads the ticket model and an anticipation flag,
 * while the overridden parse hooks keep only scatter expectations, read bonus and prize winlines
 * for main plays, and reorder winlines. Free-play rounds go into XR_FreeplaysData with one child
 * XR_GridData per play, built through the isFreeplays constructor, so those children skip the
 * main-play bonus and prize step. Per-play resets, bounds, multipliers, awards and 5x5
 * linked-prize grids are kept in arrays and lists indexed by play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core.models;
using Newtonsoft.Json;
using Alrito.PullTabsCommon;
using UnityEngine;

namespace XR
{
    public class XR_GridData : AbstractGridData
    {
        /// <summary>
        /// Json.NET serializes the public fields and properties, so currentTicket and the parsed
        /// flags appear in the text.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Set only in the JSON constructor; false when gameplayRawData or its anticipation key is
        /// missing, and left false for free-play child grids.
        /// </summary>
        public bool hasAnticipation { get; private set; }

        /// <summary>
        /// Changes only when gameplay has a bonus entry, and is true just when that entry is the
        /// string collect.
        /// </summary>
        public bool HasCollectorFeature { get; private set; }

        /// <summary>
        /// Read from freeplay_multiplier in ParseFreeplaysValues; stays 0 if that key never
        /// appears.
        /// </summary>
        public int PickMultiplier
        {
            get { return pickMultiplier; }
        }

        public SampleTicketModel currentTicket { get; private set; }


        /// <summary>
        /// Derived from the first winline: its slot count minus two, but at least one, so 5 slots
        /// give 3 while 2 or 3 slots give 1; with no winlines it is 0.
        /// </summary>
        public int PotPicks
        {
            get
            {
                if (winlinesData.Length == 0) {
                    return 0;
                }
                int keys = winlinesData[0].slotIndexes.Count - 2;
                int numberOfPots = 1;
                return Mathf.Max(keys, numberOfPots);
            }
        }
        private bool isFreeplays;
        private int pickMultiplier;
        private List<SymbolType> bonus2SymbolList = new List<SymbolType> {SymbolType.H_Bonus3, SymbolType.H_2x, SymbolType.H_3x, SymbolType.H_Kick, SymbolType.H_K};
        private List<SymbolType> bonus3SymbolList = new List<SymbolType> {SymbolType.H_Bonus4, SymbolType.H_2x, SymbolType.H_3x, SymbolType.H_Kick, SymbolType.H_K};
        

        /// <summary>
        /// Used for free-play child grids: no JSON is read here, and isFreeplays makes
        /// ParseInstantWin skip its bonus and prize step for this grid.
        /// </summary>
        public XR_GridData(bool isFreeplays, PaytableValues paytableValues)
        {
            this.isFreeplays = isFreeplays;
            this.paytableValues = paytableValues;
        }

        /// <summary>
        /// After the base constructor has handled the JSON, the body deserializes the same text
        /// again as SampleTicketModel and reads anticipation from gameplayRawData.
        /// </summary>
        public XR_GridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations = null, PaytableValues paytableValues = null) : base(json, revealDirection, includeTopSymbols, useScatter, columnReveal, expectationSymbols, removedSymbolsForScatterExpectations, paytableValues)
        {
            currentTicket = PulltabsUtility.Deserialize<SampleTicketModel>(json, true);
            hasAnticipation = gameplayRawData != null && gameplayRawData.ContainsKey("anticipation") ? ParseToBool(gameplayRawData["anticipation"]) : false;
        }

        protected override void ConfigGridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations, PaytableValues paytableValues)
        {
            base.ConfigGridData(json, revealDirection, includeTopSymbols, useScatter, columnReveal, expectationSymbols, removedSymbolsForScatterExpectations, paytableValues);
            // Drops every expectation the base produced that is not flagged as a scatter
            // expectation.
            expectationsData = expectationsData.Where(expec => expec.scatterExpectation).ToArray();
        }

        /// <summary>
        /// For each scatter symbol, walks the columns left to right and records at most one hit per
        /// column, the topmost cell with that symbol; a symbol found in two or more columns yields
        /// an expectation, flagged when more than two matched.
        /// </summary>
        protected override ExpectationData[] GetScatterExpectations_Vertical(List<SymbolType> removedSymbols)
        {
            var expectationsWisSeparated = new List<ExpectationData>();
            var expectationsSymbols = GetScatterExpectationsSymbols();
            int symbIndex;
            int expectationsCounter;
            List<int> newIndexes;
            const int numberMaxToStartExpec = 2;

            // Removed symbols leave the candidate list before scanning, so they never produce an
            // expectation; List.Remove drops only the first matching entry per call.
            if (removedSymbols != null)
            {
                for (int i = 0; i < removedSymbols.Count; i++)
                {
                    expectationsSymbols.Remove(removedSymbols[i]);
                }
            }

            const int minimumExpectationsForSuccess = 2;

            for (int j = 0; j < expectationsSymbols.Count; j++)
            {
                expectationsCounter = 0;
                newIndexes = new List<int>();

                for (int indexColumn = 0; indexColumn < bounds.x; indexColumn++)
                {
                    // The last column is read only when two columns already matched: on five
                    // columns with a single hit in column 1, column 4 is skipped and the symbol
                    // gets no expectation, while hits in columns 0 and 2 let column 4 be scanned.
                    if (indexColumn + 1 == bounds.x && expectationsCounter < numberMaxToStartExpec)
                    {
                        break;
                    }

                    for (int indexRow = 0; indexRow < bounds.y; indexRow++)
                    {
                        symbIndex = GetIndex(new Vector2Int(indexColumn, indexRow));

                        if (symbols[symbIndex] == expectationsSymbols[j])
                        {
                            newIndexes.Add(symbIndex);
                            expectationsCounter++;
                            // Leaving the row loop here makes a column count once, however many of
                            // its cells hold the symbol.
                            break;
                        }
                    }
                }

                // The flag passed to CreateScatterExpectationData is true only when three or more
                // columns matched.
                if (expectationsCounter >= minimumExpectationsForSuccess)
                {
                    ManageExpectationIndexes(ref newIndexes, minimumExpectationsForSuccess, expectationsSymbols[j]);
                    var expectationData = CreateScatterExpectationData(newIndexes, expectationsSymbols[j], expectationsCounter > minimumExpectationsForSuccess);
                    expectationsWisSeparated.Add(expectationData);
                }
            }

            FilterExpectationOutput(expectationsWisSeparated);

            return expectationsWisSeparated.ToArray();
        }

        /// <summary>
        /// After the base parse, bonus and prizes are read only for main plays with an instant win;
        /// free-play child grids keep what the base set.
        /// </summary>
        protected override void ParseInstantWin(Dictionary<string, object> play)
        {
            base.ParseInstantWin(play);

            if (hasInstantWin && !isFreeplays)
            {
                if (play.ContainsKey("bonus"))
                {
                    bonusIndex = ParseBonus(play["bonus"]);
                    bonusName = play["bonus"].ToString();
                }

                if (play.ContainsKey("prizes"))
                {
                    // Prize winlines are matched against the substitution prize symbols when
                    // substitution data exists, otherwise against the grid symbols.
                    winlinesData = ParsePrizes(play["prizes"], substitutionData != null ? substitutionData.prizeSymbols : symbols);
                }

                ParseAdditionalPlayFeatures(play);
            }
        }

        protected override WinlineData[] ParsePrizes(object serialized, SymbolType[] symbols)
        {
            // Direction order is horizontal, then vertical, then steps with negative y, then the
            // rest, with ties broken by the column of the first slot.
            var winlinesData = base.ParsePrizes(serialized, symbols).OrderBy(w => w.direction.x != 0 && w.direction.y == 0 ? 0 : w.direction.x == 0 && w.direction.y != 0 ? 1 : w.direction.y < 0 ? 2 : 3).ThenBy(w => GetCoords(w.slotIndexes[0]).x).ToArray();
            // The array is then sorted in place by the row of each winline's first slot, top row
            // first; equal rows compare as zero.
            Array.Sort(winlinesData, (winlineA, winlineB) => {
                bool rowAIsHigherThanB = bounds.OneToBiDimensionalIterator(winlineA.slotIndexes[0]).y < bounds.OneToBiDimensionalIterator(winlineB.slotIndexes[0]).y;
                bool rowALowerThanB = bounds.OneToBiDimensionalIterator(winlineA.slotIndexes[0]).y > bounds.OneToBiDimensionalIterator(winlineB.slotIndexes[0]).y;

                if (rowAIsHigherThanB) {
                    return -1; 
                }

                if (rowALowerThanB) {
                    return 1;
                }

                return 0;
            });
            return winlinesData;
        }

        protected override void SetFreePlaysValues(AbstractGridData gridDataPlay, Dictionary<string, object> fpPlay)
        {
            gridDataPlay.SetPlayValues(fpPlay, true, true);
        }

        protected override AbstractGridData[] CreateFreeplaysPlaysGridData(int plays)
        {
            XR_GridData[] gridDataArray = new XR_GridData[plays];

            for (int i = 0; i < gridDataArray.Length; i++)
            {
                gridDataArray[i] = new XR_GridData(true, paytableValues);
            }

            return gridDataArray;
        }

        /// <summary>
        /// Play 0 reads counters from the game controller singleton's current data, not from this
        /// instance; other ids index freeplaysData.plays, so the id must be within the play count
        /// and the counters key present.
        /// </summary>
        public int[] GetCountersDataFromPlay(int playId) {
            if (playId == 0) {
                return ParseIntArray(Singleton<AbstractGameController>.Instance.currentData.gameplayRawData["counters"]);
            }
            return ParseIntArray(freeplaysData.plays[playId].gameplayRawData["counters"]);
        }

        /// <summary>
        /// Expects freeplays_initial_count to be present; there is no key check here.
        /// </summary>
        public int GetInitialFreeplaysCount()
        {
            return ParseToInt(gameplayRawData["freeplays_initial_count"]);
        }

        /// <summary>
        /// Builds freeplaysData from the freeplays list: one child grid per entry with its winline
        /// total and per-play settings, plus a linked-prize grid appended to prizes in play order.
        /// pickMultiplier is read before the early return, so it is set even without free plays.
        /// </summary>
        protected override void ParseFreeplaysValues(Dictionary<string, object> play)
        {
            if (play.ContainsKey("freeplay_multiplier")) {
                pickMultiplier = ParseToInt(play["freeplay_multiplier"]);
            }

            if (!play.ContainsKey("freeplays")) { return; }

            var plays = play["freeplays"] as List<object>;

            int count;
            int numberOfPlays = plays.Count;
            // Per-play arrays are sized to the play count, so a play lacking a key keeps 0 there
            // and bounds stay (0,0); initialPlays of -1 marks that no initial count was given.
            freeplaysData = new XR_FreeplaysData
            {
                plays = CreateFreeplaysPlaysGridData(numberOfPlays),
                resetValues = new int[numberOfPlays],
                bounds = new Vector2Int[numberOfPlays],
                multipliers = new int[numberOfPlays],
                awards = new int[numberOfPlays],
                initialPlays = -1,
            };
            List<List<int>> linkedPrizeValues = null;

            if (play.ContainsKey("gameplay")) {
                Dictionary<string, object> gameplay = play["gameplay"] as Dictionary<string, object>;
                if (gameplay.ContainsKey("freeplays_initial_count")) {
                    freeplaysData.initialPlays = ParseToInt(gameplay["freeplays_initial_count"]);
                }
            }

            ((XR_FreeplaysData)freeplaysData).prizes = new List<List<List<int>>>();
            for (int i = 0; i < numberOfPlays; i++) 
            {
                // Each freeplays entry wraps its data in a nested play object, which the child
                // grid and the keys below are read from.
                var freeplayPlay = (plays[i] as Dictionary<string, object>)["play"] as Dictionary<string, object>;

                AbstractGridData gridDataPlay = freeplaysData.plays[i];
                SetFreePlaysValues(gridDataPlay, freeplayPlay);

                // Child grids get no expectations, and a null winline array becomes empty so the
                // prize sum below is 0.
                gridDataPlay.expectationsData = new ExpectationData[0];
                count = 0;

                if (gridDataPlay.winlinesData == null) { gridDataPlay.winlinesData = new WinlineData[0]; }

                for (int j = 0; j < gridDataPlay.winlinesData.Length; j++) 
                {
                    WinlineData winlineData = gridDataPlay.winlinesData[j];
                    // totalPrize is the plain sum of winline prizes, e.g. winlines paying 5 and 10
                    // give 15.
                    count += winlineData.prize;
                }

                gridDataPlay.totalPrize = count;

                if (freeplayPlay.ContainsKey("gameplay")) {
                    Dictionary<string, object> gameplay = freeplayPlay["gameplay"] as Dictionary<string, object>;

                    if (gameplay.ContainsKey("freeplays_reset")) {
                        freeplaysData.resetValues[i] = ParseToInt(gameplay["freeplays_reset"]);
                    }

                    if (gameplay.ContainsKey("columns") && gameplay.ContainsKey("rows")) {
                        freeplaysData.bounds[i] = new Vector2Int(ParseToInt(gameplay["columns"]), ParseToInt(gameplay["rows"]));
                    }

                    if (gameplay.ContainsKey("multiplier")) {
                        freeplaysData.multipliers[i] = ParseToInt(gameplay["multiplier"]);
                    }

                    if (gameplay.ContainsKey("freeplays_award")) {
                        ((XR_FreeplaysData)freeplaysData).awards[i] = ParseToInt(gameplay["freeplays_award"]);
                    }
                }

                // A new zero-filled 5x5 grid per play, so a play without linked prizes still adds
                // an all-zero grid and prizes stays aligned with the play index.
                var linkedPrizes = new List<List<int>> {
                    new List<int> {0,0,0,0,0 },
                    new List<int> {0,0,0,0,0 },
                    new List<int> {0,0,0,0,0 },
                    new List<int> {0,0,0,0,0 },
                    new List<int> {0,0,0,0,0 }
                };
                linkedPrizeValues = linkedPrizes;

                if (freeplayPlay.ContainsKey("linked_prizes")) {
                    var freeplaysDataXR = freeplaysData as XR_FreeplaysData;

                    if (freeplayPlay.ContainsKey("freeplays_raw_play_prize"))
                        freeplaysDataXR.rawPlayPrize = (int)(double)freeplayPlay["freeplays_raw_play_prize"];

                    var prizesData = freeplayPlay["linked_prizes"] as List<object>;
                    for (int prizeData = 0; prizeData < prizesData.Count; prizeData++)
                    {
                        // A missing prize key writes 0; a later linked prize overwrites an earlier
                        // one on cells both masks mark.
                        var prize = 0;
                        var prizeD = prizesData[prizeData] as Dictionary<string, object>;
                        if (prizeD.ContainsKey("prize")) {
                            prize = (int)(double)prizeD["prize"];
                        }

                        if (prizeD.ContainsKey("symbols")) {
                            linkedPrizeValues = ParseBoolArray(prizeD["symbols"], linkedPrizeValues, prize);
                        }
                    }
                }

                ((XR_FreeplaysData)freeplaysData).prizes.Add(linkedPrizeValues);
            }
        }

        /// <summary>
        /// Writes prize into originalList at each [i][j] whose mask value parses as true, leaving
        /// other cells as they are, and returns the same list it changed. The mask must not exceed
        /// originalList in either dimension, or indexing throws.
        /// </summary>
        public List<List<int>> ParseBoolArray(object serialized, List<List<int>> originalList, int prize) {
            var serValue = (List<object>)serialized;

            for (int i = 0; i < serValue.Count; i++) {
                var serList = (List<object>)serValue[i];

                for (int j = 0; j < serList.Count; j++) {
                    var parsedBool = ParseToBool(serList[j]);
                    if (parsedBool) {
                        originalList[i][j] = prize;
                    }
                }
            }

            return originalList;
        }

        protected override void ParseAdditionalGameplayFeatures(Dictionary<string, object> gamePlay, ref bool customSymbolOrder)
        {
            base.ParseAdditionalGameplayFeatures(gamePlay, ref customSymbolOrder);

            if (gamePlay.ContainsKey("bonus")) {
                var bonusFeature = gamePlay["bonus"] as string;
                // A non-string bonus value becomes null through the as cast and so counts as no
                // collector; an absent key leaves the previous value.
                HasCollectorFeature = bonusFeature == "collect";
            }
        }

        /// <summary>
        /// Splits a flat list row-major into x lists of y items: with x 2 and y 3, [a,b,c,d,e,f]
        /// becomes [[a,b,c],[d,e,f]]; flatList needs at least x times y items.
        /// </summary>
        private List<List<T>> UnflattenList<T>(List<T> flatList, int x, int y)
        {
            var result = new List<List<T>>();

            for (int i = 0; i < x; i++)
            {
                var subList = new List<T>();

                for (int j = 0; j < y; j++)
                {
                    subList.Add(flatList[i * y + j]);
                }

                result.Add(subList);
            }

            return result;
        }

        private List<T> FlattenList<T>(List<List<T>> unflattenedList)
        {
            var result = new List<T>();

            for (int i = 0; i < unflattenedList.Count; i++)
            {
                result.AddRange(unflattenedList[i]);
            }

            return result;
        }

        /// <summary>
        /// Turns a nested boolean mask into flat slot indexes with the outer index varying fastest,
        /// index = i + j * outerCount: with 5 outer lists, a true at i 1, j 2 gives 11. Results are
        /// grouped by outer list, not sorted.
        /// </summary>
        protected override List<int> ParseSymbolIndexes(object serialized)
        {
            var serValue = (List<object>)serialized;

            List<object>[] objArray = new List<object>[serValue.Count];
            for (int i = 0; i < serValue.Count; i++)
            {
                objArray[i] = (List<object>)serValue[i];
            }

            var result = new List<int>();
            // The inner length comes from the first list, so every list needs at least that many
            // entries; an empty mask gives no indexes.
            int yCount = objArray.Length != 0 ? objArray[0].Count : 0;

            for (int i = 0; i < objArray.Length; i++)
            {
                var subList = objArray[i];

                for (int j = 0; j < yCount; j++)
                {
                    var parsedBool = ParseToBool(subList[j]);

                    if (parsedBool)
                    {
                        result.Add(i + j * objArray.Length);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Uses the first group of the first bonus logic when bonusIndex is 2, otherwise the first
        /// group of the main logic; a winline whose symbol name is listed in that group's values
        /// takes the symbol named by the group key.
        /// </summary>
        protected override void ParseWinlineDataGroupType(PaytableValues paytableValues, SymbolType[] symbols, ref WinlineData winlineData)
        {
            var group = new PaytableValues.Logic.Group();

            if (bonusIndex == 2)
                group = paytableValues.BonusesLogic[0].groups[0];
            else
                group = paytableValues.MainLogic.groups[0];

            if (group.values.Contains(winlineData.symbol.ToString())) {
                winlineData.symbol = (SymbolType)SymbolTypeMapper.GetTypeFromName(group.key);
            }
        }
    }
}
