/*
 * Turns a play's parsed result into grid state for this game: scatter expectations, instant-win
 * prizes in a fixed order, free-play rounds with their own grids, and per-round linked-prize
 * tables. The base class drives parsing and calls the overrides here. ParseInstantWin fills the
 * bonus and winlines. ParseFreeplaysValues builds one child ZRGridData per free-play round and
 * fills each through SetFreePlaysValues. Results are shared with callers through the base fields
 * (freeplaysData, winlinesData, expectationsData) and a few properties, so the getters are
 * meaningful only after parsing has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using core.models;
using Newtonsoft.Json;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public partial class ZRGridData : AbstractGridData
    {
        private readonly bool                  isFreeplays;
        private readonly List<SymbolType>      bonus2SymbolList;
        private readonly List<SymbolType>      bonus3SymbolList;
        public           bool                  hasAnticipation { get; private set; }
        public           bool                  HasCollectorFeature { get; private set; }
        public           int                   FreeplayMultiplier { get; private set; }
        public           SampleTicketModel     currentTicket { get; private set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Lets the base build every expectation, then keeps only scatter expectations, so no other
        /// kind reaches callers of this grid.
        /// </summary>
        protected override void ConfigGridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations, PaytableValues paytableValues)
        {
            base.ConfigGridData(json, revealDirection, includeTopSymbols, useScatter, columnReveal, expectationSymbols, removedSymbolsForScatterExpectations, paytableValues);
            expectationsData = expectationsData.Where(expec => expec.scatterExpectation).ToArray();
        }

        /// <summary>
        /// Counts the columns holding a scatter symbol, with at most one hit per column, and
        /// reports an expectation once two columns match.
        /// </summary>
        protected override ExpectationData[] GetScatterExpectations_Vertical(List<SymbolType> removedSymbols)
        {
            int              index;
            int              occurences;
            List<int>        expectation;
            var output               = new List<ExpectationData>();
            var scatterSymbols       = GetScatterExpectationsSymbols();
            // Removal uses List.Remove, which drops only the first match, so each listed symbol is
            // taken out once.
            if (removedSymbols != null)
            {
                for (int i = 0; i < removedSymbols.Count; i++)
                {
                    scatterSymbols.Remove(removedSymbols[i]);
                }
            }
            // Two matching columns are enough to raise an expectation. The flag passed below is
            // true only for three or more.
            int min = 2;
            for (int i = 0; i < scatterSymbols.Count; i++)
            {
                occurences  = 0;
                expectation = new List<int>();
                for (int j = 0; j < bounds.x; j++)
                {
                    // The last column is scanned only when two columns already match. On a
                    // 5-column grid, a symbol found only in columns 1 and 4 (0-based) stops at
                    // column 4 with one hit, so no expectation is made for it.
                    if (j+1 == bounds.x && occurences < 2)
                        break;
                    for (int k = 0; k < bounds.y; k++)
                    {
                        index = GetIndex(new Vector2Int(j, k));
                        if (symbols[index] == scatterSymbols[i])
                            {
                                expectation.Add(index);
                                occurences++;
                                // Stops at the first matching row, so a column with the symbol
                                // twice still counts once.
                                break;
                            }
                    }
                }
                if (occurences >= min)
                {
                    ManageExpectationIndexes(ref expectation, min, scatterSymbols[i]);
                    var exp = CreateScatterExpectationData(expectation, scatterSymbols[i], occurences > min);
                    output.Add(exp);
                }
            }
            FilterExpectationOutput(output);
            return output.ToArray();
        }

        /// <summary>
        /// Bonus, prizes and extra features are read only for an instant win on a main play.
        /// Free-play grids rely on SetFreePlaysValues instead.
        /// </summary>
        protected override void ParseInstantWin(Dictionary<string, object> play)
        {
            base.ParseInstantWin(play);
            if (hasInstantWin && !isFreeplays)
            {
                if (play.ContainsKey("bonus"))
                {
                    bonusIndex = ParseBonus(play["bonus"]);
                    bonusName  = play["bonus"].ToString();
                }
                if (play.ContainsKey("prizes"))
                {
                    // When substitution data exists, winlines are resolved against its prize
                    // symbols rather than the shown grid symbols.
                    winlinesData = ParsePrizes(play["prizes"], substitutionData != null ? substitutionData.prizeSymbols : symbols);
                }
                ParseAdditionalPlayFeatures(play);
            }
        }

        /// <summary>
        /// Orders winlines by direction first: horizontal 0, vertical 1, upward diagonal 2,
        /// anything else 3. Within a direction they are ordered by the column of the first slot.
        /// The sort that follows then reorders everything by the row of the first slot.
        /// </summary>
        protected override WinlineData[] ParsePrizes(object serialized, SymbolType[] symbols)
        {
            var prizeArray =
                base.ParsePrizes(serialized, symbols).OrderBy(static w => w.direction.y == 0 && w.direction.x != 0 ? 0 : w.direction.x == 0 && w.direction.y != 0 ? 1 :
                                                                              w.direction.y < 0 ? 2 : 3)
                    .ThenBy(w => GetCoords(w.slotIndexes[0]).x)
                    .ToArray();
            // Compares only the row of the first slot. For example, lines starting at rows 2 and 0
            // give 1, so the row-0 line comes first.
            Array.Sort(prizeArray, (winlineA, winlineB) =>
            {
                var downside = GridExtensions.OneToBiDimensionalIterator(bounds, winlineA.slotIndexes[0]).y < GridExtensions.OneToBiDimensionalIterator(bounds, winlineB.slotIndexes[0]).y;
                var upside   = GridExtensions.OneToBiDimensionalIterator(bounds, winlineA.slotIndexes[0]).y > GridExtensions.OneToBiDimensionalIterator(bounds, winlineB.slotIndexes[0]).y;
                return downside ? -1 : upside ? 1 : 0;
            });
            return prizeArray;
        }

        protected override void SetFreePlaysValues(AbstractGridData gridDataPlay, Dictionary<string, object> fpPlay)
        {
            // Both flags are passed as true for every free-play grid.
            gridDataPlay.SetPlayValues(fpPlay, true, true);
            if (fpPlay.ContainsKey("freeplay_multiplier"))
            {
                (gridDataPlay as ZRGridData).FreeplayMultiplier = ParseToInt(fpPlay["freeplay_multiplier"]);
            }
        }

        protected override AbstractGridData[] CreateFreeplaysPlaysGridData(int plays)
        {
            var grids       = new ZRGridData[plays];
            for (int i = 0; i < grids.Length; i++)
                grids[i]  = new ZRGridData(true, paytableValues);
            // The array stays a ZRGridData[] at runtime even after this cast. Storing any other
            // AbstractGridData in it later throws ArrayTypeMismatchException.
            var output = (AbstractGridData[])grids;
            return output;
        }

        /// <summary>
        /// Play 0 reads counters from the controller's current raw gameplay. Any other id indexes
        /// freeplaysData.plays by that same id. A missing "counters" key throws
        /// KeyNotFoundException.
        /// </summary>
        public int[] GetCountersDataFromPlay(int playId)
        {
            if (playId == 0)
                return ParseIntArray((Singleton<AbstractGameController>.Instance.currentData.gameplayRawData as Dictionary<string, object>)["counters"]);
            return ParseIntArray((freeplaysData.plays[playId].gameplayRawData as Dictionary<string, object>)["counters"]);
        }

        public int GetInitialFreeplaysCount()
        {
            return (ParseToInt((gameplayRawData as Dictionary<string, object>)["freeplays_initial_count"]));
        }

        /// <summary>
        /// Leaves freeplaysData untouched when the play has no "freeplays" entry. Otherwise it
        /// rebuilds freeplaysData with every per-round array sized to the round count.
        /// </summary>
        protected override void ParseFreeplaysValues(Dictionary<string, object> play)
        {
            if (!play.ContainsKey("freeplays"))
                return;
            var freeplaysResults = play["freeplays"] as List<object>;
            var count            = freeplaysResults.Count;
            freeplaysData = new ZRFreeplaysData()
                {
                    plays        = CreateFreeplaysPlaysGridData(count),
                    resetValues  = new int[count],
                    bounds       = new Vector2Int[count],
                    multipliers  = new int[count]
                };
            (freeplaysData as ZRFreeplaysData).awards = new int[count];
            // -1 means the initial count was not supplied.
            freeplaysData.initialPlays   = -1;
            if (play.ContainsKey("gameplay"))
            {
                var gamePlayData = play["gameplay"] as Dictionary<string, object>;
                if (gamePlayData.ContainsKey("freeplays_initial_count"))
                    freeplaysData.initialPlays = ParseToInt(gamePlayData["freeplays_initial_count"]);
            }

            (freeplaysData as ZRFreeplaysData).prizes = new List<List<List<int>>>();
            for (int i = 0; i < count; i++)
            {
                var playData = (freeplaysResults[i] as Dictionary<string, object>)["play"] as Dictionary<string, object>;
                var grid     = freeplaysData.plays[i];
                SetFreePlaysValues(grid, playData);
                // Free-play rounds never show expectations. A missing winline list becomes empty,
                // so the prize sum below is 0. For example, winlines paying 5 and 20 give a
                // totalPrize of 25.
                grid.expectationsData = new ExpectationData[0];
                var prize = 0;
                if (grid.winlinesData == null)
                {
                    grid.winlinesData = new WinlineData[0];
                }
                for (int j = 0; j < grid.winlinesData.Length; j++)
                {
                    var winlineData = grid.winlinesData[j];
                    prize += winlineData.prize;
                }
                grid.totalPrize = prize;

                if (playData.ContainsKey("gameplay"))
                {
                    var gameplayData = playData["gameplay"] as Dictionary<string, object>;
                    if (gameplayData.ContainsKey("freeplays_reset"))
                        freeplaysData.resetValues[i] = ParseToInt(gameplayData["freeplays_reset"]);
                    // Bounds are set only when both columns and rows are given. Otherwise the slot
                    // stays at (0,0).
                    if (gameplayData.ContainsKey("columns") && gameplayData.ContainsKey("rows"))
                        freeplaysData.bounds[i]      = new Vector2Int(ParseToInt(gameplayData["columns"]), ParseToInt(gameplayData["rows"]));
                    if (gameplayData.ContainsKey("multiplier"))
                        freeplaysData.multipliers[i] = ParseToInt(gameplayData["multiplier"]);
                    if (gameplayData.ContainsKey("freeplays_award"))
                        (freeplaysData as ZRFreeplaysData).awards[i] = ParseToInt(gameplayData["freeplays_award"]);
                }

                // A 5x3 table of zeros per round, indexed [i][j] as in ParseBoolArray. Rounds
                // without linked prizes still add this zero table, so prizes keeps one entry per
                // round.
                List<List<int>> linkedPrizes = new List<List<int>>()
                {
                    new List<int>() { 0, 0, 0 },
                    new List<int>() { 0, 0, 0 },
                    new List<int>() { 0, 0, 0 },
                    new List<int>() { 0, 0, 0 },
                    new List<int>() { 0, 0, 0 }
                };
                if (playData.ContainsKey("linked_prizes"))
                {
                    (freeplaysData as ZRFreeplaysData).rawPlayPrize = (int)(double)playData["freeplays_raw_play_prize"];
                    var linkedPrizesList = playData["linked_prizes"] as List<object>;
                    for (int j = 0; j < linkedPrizesList.Count; j++)
                    {
                        int  prize1              = 0;
                        var  linkedPrizesData    = linkedPrizesList[j] as Dictionary<string, object>;
                        if (linkedPrizesData.ContainsKey("prize"))
                        {
                            prize1 = (int)(double)linkedPrizesData["prize"];
                        }
                        if (linkedPrizesData.ContainsKey("symbols"))
                        {
                            // Entries are applied in order, so a later entry overwrites the prize
                            // of any cell an earlier entry also marked.
                            linkedPrizes = ParseBoolArray(linkedPrizesData["symbols"], linkedPrizes, prize1);
                        }
                    }
                }
                (freeplaysData as ZRFreeplaysData).prizes.Add(linkedPrizes);
            }
        }

        /// <summary>
        /// Writes the prize into every cell whose flag parses true and leaves the others as they
        /// were. It changes and returns the same list it was given. The flag grid must fit inside
        /// originalList, or the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        public List<List<int>> ParseBoolArray(object serialized, List<List<int>> originalList, int prize)
        {
            List<object> listOfList = (List<object>)serialized;
            for (int i = 0; i < listOfList.Count; i++)
            {
                List<object> subList = (List<object>)listOfList[i];
                for (int j = 0; j < subList.Count; j++)
                {
                    var value = ParseToBool(subList[j]);
                    if (value)
                    {
                        originalList[i][j] = prize;
                    }
                }
            }
            return originalList;
        }

        protected override void ParseAdditionalGameplayFeatures(Dictionary<string, object> gamePlay, ref bool customSymbolOrder)
        {
            base.ParseAdditionalGameplayFeatures(gamePlay, ref customSymbolOrder);
            if (gamePlay.ContainsKey("bonus"))
            {
                // A non-string bonus value gives null here and so false. Without a "bonus" key the
                // property keeps its previous value.
                HasCollectorFeature = (gamePlay["bonus"] as string)=="collect";
            }
        }

        /// <summary>
        /// Splits a flat list into x rows of y items, reading item i*y+j. For example, x=2 and y=3
        /// turn [a,b,c,d,e,f] into [[a,b,c],[d,e,f]]. It needs at least x*y items.
        /// </summary>
        private List<List<T>> UnflattenList<T>(List<T> flatList, int x, int y)
        {
            var list = new List<List<T>>();
            for (int i = 0; i < x; i++)
            {
                var subList = new List<T>();
                for (int j = 0; j < y; j++)
                {
                    subList.Add(flatList[i * y + j]);
                }
                list.Add(subList);
            }
            return list;
        }

        /// <summary>
        /// Joins the sublists end to end in order, undoing UnflattenList for equal-length rows.
        /// </summary>
        private List<T> FlattenList<T>(List<List<T>> unflattenedList)
        {
            var list = new List<T>();
            for (int i = 0; i < unflattenedList.Count; i++)
            {
                list.AddRange(unflattenedList[i]);
            }
            return list;
        }
        

        /// <summary>
        /// Turns a table of flags into flat slot indexes, using i + j * outerCount. For 5 outer
        /// lists of 3 flags, cell [2][1] becomes 2 + 1*5 = 7.
        /// </summary>
        protected override List<int> ParseSymbolIndexes(object serialized)
        {
            var indexesBidimensionalTable = (List<object>)serialized;
            var indexesList = new List<object>[indexesBidimensionalTable.Count];
            for (int i = 0; i < indexesBidimensionalTable.Count; i++)
            {
                indexesList[i] = (List<object>)indexesBidimensionalTable[i];
            }
            var indexes = new List<int>();
            // The inner length is taken from the first inner list and used for all of them. An
            // empty table yields no indexes.
            var subLength = indexesList.Length == 0 ? 0 : indexesList[0].Count;
            for (int i=0; i<indexesList.Length; i++)
            {
                for (int j = 0; j < subLength; j++)
                {
                    var value = ParseToBool(indexesList[i][j]);
                    if (value)
                        indexes.Add(i + j * indexesList.Length);
                }
            }
            return indexes;
        }

        /// <summary>
        /// Maps a symbol into its paytable group key, using only the first group. The group comes
        /// from the first bonus logic when bonusIndex is 2, and from the main logic otherwise.
        /// </summary>
        protected override void ParseWinlineDataGroupType(PaytableValues paytableValues, SymbolType[] symbols, ref WinlineData winlineData)
        {
            PaytableValues.Logic.Group currentPaytableGroup;
            if (bonusIndex == 2)
                currentPaytableGroup = paytableValues.BonusesLogic[0].groups[0];
            else
                currentPaytableGroup            = paytableValues.MainLogic.groups[0];
            if (currentPaytableGroup.values.Contains(winlineData.symbol.ToString()))
                winlineData.symbol  = SymbolTypeMapper.GetTypeFromName(currentPaytableGroup.key);
        }
    }
}
