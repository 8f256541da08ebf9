/*
 * Rewrites a 15-cell grid in place; columnSteps puts index i in column i % 5, with three rows per
 * column. Outside a bonus, every bonus type that reaches requiredBonusCount is cut to one fewer,
 * so none triggers. In a bonus, the first bonus type found is kept to at most one per column. It
 * is then added in random columns that lack it until it reaches requiredBonusCount, and trimmed
 * from the lowest indices if it is above that count. Replaced cells get a symbol from
 * GetReplacementSymbol, which for column 1 avoids the non-bonus symbols already in column 0.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XR
{
    public class XR_SubstituitionManager : MonoBehaviour
    {
        /// <summary>
        /// Serialized, so the inspector value overrides this default of 3.
        /// </summary>
        [SerializeField] private int requiredBonusCount = 3;

        /// <summary>
        /// Each inner array lists the three cell indices of one column, top to bottom: column c
        /// holds c, c+5 and c+10.
        /// </summary>
        readonly int[][] columnSteps = new int[][] { new int[]{ 0,5,10 }, new int[]{ 1,6,11 }, new int[]{ 2,7,12 }, new int[]{ 3,8,13 }, new int[]{ 4,9,14 } };

        protected static XRGameController gameController => Singleton<AbstractGameController>.InstanceAs<XRGameController>();

        public XR_GridData ModifyGridData(XR_GridData gridData, bool isBonus)
        {
            // A null grid or null symbol array is returned unchanged.
            if (gridData == null || gridData.symbols == null) return gridData;

            if (!isBonus)
            {
                SymbolType[] bonusTypes = new[]
                {
                    SymbolType.BonusSymbol1,
                    SymbolType.BonusSymbol2,
                    SymbolType.BonusSymbol3
                };

                foreach (var bonus in bonusTypes)
                {
                    int total = gridData.symbols.Count(s => s == bonus);

                    if (total >= requiredBonusCount)
                    {
                        // This leaves one fewer than the count needed to trigger. For example,
                        // with 3 required and 4 present, 2 are replaced and 2 remain.
                        int extraToRemove = total - (requiredBonusCount - 1);

                        // The scan runs from index 0, so the lowest-indexed copies are the ones
                        // replaced.
                        for (int i = 0; i < gridData.symbols.Length && extraToRemove > 0; i++)
                        {
                            if (gridData.symbols[i] == bonus)
                            {
                                // True only for column index 1 (cells 1, 6 and 11); that flag
                                // makes the replacement avoid symbols already in column 0.
                                bool isFirstCol = GetColumnOfIndex(i) == 1;
                                gridData.symbols[i] = GetReplacementSymbol(i, gridData, isFirstCol);
                                extraToRemove--;
                            }
                        }
                    }
                }
            }
            else
            {
                // The priority order is BonusSymbol1, then 2, then 3. SymbolType.Random stands for
                // "no bonus present".
                SymbolType triggeredBonus = DetectTriggeredBonus(gridData);

                if(triggeredBonus == SymbolType.Random)
                {
                    return gridData;
                }

                // An exact count returns early, even if two of those bonuses share a column.
                if (gridData.symbols.Count(s => s == triggeredBonus) == requiredBonusCount) return gridData;



                List<int> bonusCountsByColumn = new List<int>();
                foreach (int[] column in columnSteps)
                {
                    // The first match, which is the top-most cell, stays; every later match in the
                    // same column is replaced.
                    List<int> matches = column.Where(i => gridData.symbols[i] == triggeredBonus).ToList();
                    if (matches.Count > 1)
                    {
                        foreach (int extraIndex in matches.Skip(1))
                        {
                            gridData.symbols[extraIndex] = GetReplacementSymbol(extraIndex, gridData, column == columnSteps[1]);
                        }
                    }  

                    if(matches.Count >= 1)
                        bonusCountsByColumn.Add(System.Array.IndexOf(columnSteps, column)); // Track this column index
                }

                int currentBonusCount = gridData.symbols.Count(s => s == triggeredBonus);

                if (currentBonusCount < requiredBonusCount)
                {
                    // Sorting by random keys shuffles the column order, so the columns that
                    // receive a bonus vary between calls.
                    foreach (var column in columnSteps.OrderBy(x => UnityEngine.Random.value).ToList())
                    {
                        if (currentBonusCount >= requiredBonusCount) break;
                        if (!column.Any(i => gridData.symbols[i] == triggeredBonus))
                        {
                            // Only columns without the bonus are filled, so each column still
                            // holds at most one; with five columns, the count can't exceed 5.
                            int randomIndex = column[Random.Range(0, column.Length)];
                            gridData.symbols[randomIndex] = triggeredBonus;
                            currentBonusCount++;
                        }
                    }
                }

                // This is reachable when more columns than required already held one bonus each.
                // For example, 4 columns each with one bonus and 3 required means the
                // lowest-indexed bonus is replaced.
                if (currentBonusCount > requiredBonusCount)
                {
                    int toRemove = currentBonusCount - requiredBonusCount;
                    for (int i = 0; i < gridData.symbols.Length; i++)
                    {
                        if (toRemove <= 0) break;
                        if (gridData.symbols[i] == triggeredBonus)
                        {
                            int col = GetColumnOfIndex(i);
                            int bonusInCol = columnSteps[col].Count(index => gridData.symbols[index] == triggeredBonus);
                            gridData.symbols[i] = GetReplacementSymbol(i, gridData, col == 1);
                            toRemove--;
                        }
                    }
                }
            }

            return gridData;
        }

        private SymbolType DetectTriggeredBonus(XR_GridData gd)
        {
            if (gd.symbols.Contains(SymbolType.BonusSymbol1)) return SymbolType.BonusSymbol1;
            if (gd.symbols.Contains(SymbolType.BonusSymbol2)) return SymbolType.BonusSymbol2;
            if (gd.symbols.Contains(SymbolType.BonusSymbol3)) return SymbolType.BonusSymbol3;
            return SymbolType.Random;
        }

        private int GetColumnOfIndex(int idx)
        {
            for (int c = 0; c < columnSteps.Length; c++)
            {
                if (columnSteps[c].Contains(idx)) return c;
            }
            return -1;
        }

        /// <summary>
        /// Column 0 has only three cells, so filtering removes at most three of the five
        /// candidates, and the list is never empty.
        /// </summary>
        private SymbolType GetReplacementSymbol(int index, XR_GridData gd, bool avoidColumn0)
        {
            var possible = new List<SymbolType> { SymbolType.M1, SymbolType.M2, SymbolType.M3, SymbolType.M4, SymbolType.Low };

            if (avoidColumn0)
            {
                // Bonus symbols are excluded from the filter because they are not in the candidate
                // list anyway.
                var col0Symbols = columnSteps[0].Select(i => gd.symbols[i]).Where(s => !IsBonus(s)).ToHashSet();
                possible = possible.Where(s => !col0Symbols.Contains(s)).ToList();
            }

            return possible[Random.Range(0, possible.Count)];
        }

        private bool IsBonus(SymbolType s) => s == SymbolType.BonusSymbol1 || s == SymbolType.BonusSymbol2 || s == SymbolType.BonusSymbol3;
    }
}
