using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XR
{
    /// <summary>
    /// Builds fake reel results for the demo. All methods share one random generator, so successive
    /// calls continue one random sequence.
    /// </summary>
    public static class FakeReelDataGenerator
    {
        private static System.Random rnd = new System.Random();
        /// <summary>
        /// The first spinWithBonusCount spins become bonus spins and share bonusCount bonus cells.
        /// bonusCount must not exceed rows * cols, or the unique-number draw never finishes.
        /// </summary>
        public static ReelData GenerateReelData(int spinCount, int rows, int cols, SymbolType[] symbols, List<List<Position>> paylines, int spinWithBonusCount, int bonusCount, SymbolType bonusSymbol)
        {
            ReelData reelData = new ReelData();
            List<SymbolType[]> spins = GenerateMultipleValidSpins(spinCount, rows, cols, symbols, paylines);
            // Cells are drawn once for the whole reel and handed out in order. No cell holds a
            // bonus symbol in more than one spin.
            reelData.GlobalBonusIndices = GenerateUniqueRandomNumbers(bonusCount, rows * cols);

            int globalBonusIndex = 0;
            for (int i = 0; i < spins.Count; i++)
            {
                SpinData spinData = new SpinData
                {
                    SpinNumber = i + 1,
                    Symbols = spins[i],
                };
                // Spins past spinWithBonusCount keep the default SpinType and get no bonus
                // symbols.
                if (i < spinWithBonusCount)
                {
                    spinData.SpinType = SpinType.Bonus;
                    int remainingBonusSpins = spinWithBonusCount - i;
                    int remainingBonuses = reelData.GlobalBonusIndices.Count - globalBonusIndex;
                    // Rounding up puts any extra bonus on the earlier spins. For example, 7
                    // bonuses over 3 spins gives 3, then 4 over 2 gives 2, then 2 over 1 gives 2.
                    int bonusesThisSpin = (int)Math.Ceiling((double)remainingBonuses / remainingBonusSpins);
                    // The second condition stops the loop once every drawn cell has been used,
                    // even if rounding asked for more.
                    for (int j = 0; j < bonusesThisSpin && globalBonusIndex < reelData.GlobalBonusIndices.Count; j++, globalBonusIndex++)
                    {
                        int idx = reelData.GlobalBonusIndices[globalBonusIndex];
                        // This runs after the payline pass, so the no-identical-symbols check
                        // never sees the bonus symbol.
                        spinData.Symbols[idx] = bonusSymbol;  // replace with bonus symbol
                        spinData.BonusIndices.Add(idx);
                    }
                }

                reelData.Spins.Add(spinData);
            }

            return reelData;
        }

        /// <summary>
        /// Generates multiple spins (each spin is an array of symbol indices)
        /// such that no spin has identical symbols in any payline.
        /// </summary>
        public static List<SymbolType[]> GenerateMultipleValidSpins(int spinCount, int rows, int cols, SymbolType[] symbolPool, List<List<Position>> paylines)
        {
            List<SymbolType[]> spins = new List<SymbolType[]>();
            for (int s = 0; s < spinCount; s++)
            {
                var grid = GenerateValidGrid(rows, cols, symbolPool, paylines);
                // Flatten the grid into a single array.
                SymbolType[] spinArray = grid.SelectMany(r => r).ToArray();
                spins.Add(spinArray);
            }
            return spins;
        }

        /// <summary>
        /// Fills rows x cols at random, then breaks up any payline whose cells all hold the same
        /// symbol. Payline positions must lie inside the grid.
        /// </summary>
        private static List<List<SymbolType>> GenerateValidGrid(int rows, int cols, SymbolType[] symbolPool, List<List<Position>> paylines)
        {
            var grid = new List<List<SymbolType>>();
            for (int r = 0; r < rows; r++)
            {
                var row = new List<SymbolType>();
                for (int c = 0; c < cols; c++)
                {
                    row.Add(symbolPool[rnd.Next(symbolPool.Length)]);
                }
                grid.Add(row);
            }

            // Enforce payline constraint on each payline.
            foreach (var line in paylines)
            {
                EnsurePaylineHasNoIdenticalSymbols(grid, line, symbolPool);
            }
            return grid;
        }

        /// <summary>
        /// The payline must be non-empty. symbolPool must hold a value other than the line's
        /// symbol, or the redraw below never ends.
        /// </summary>
        private static void EnsurePaylineHasNoIdenticalSymbols(List<List<SymbolType>> grid, List<Position> payline, SymbolType[] symbolPool)
        {
            int attempts = 0;
            while (attempts < 50)
            {
                attempts++;
                SymbolType first = grid[payline[0].row][payline[0].col];
                // One redrawn cell always differs from the rest, so this returns on the second
                // pass at the latest. The 50-try cap is never reached.
                if (!payline.All(p => grid[p.row][p.col] == first))
                    return;
                // Change a random cell in this payline.
                var pos = payline[rnd.Next(payline.Count)];
                SymbolType newSymbol;
                do { newSymbol = symbolPool[rnd.Next(symbolPool.Length)]; } while (newSymbol == first);
                grid[pos.row][pos.col] = newSymbol;
            }
        }

        /// <summary>
        /// Returns a list of unique random numbers from 0 to maxValue - 1.
        /// </summary>
        /// <param name="length">The number of unique random numbers to generate.</param>
        /// <param name="maxValue">The maximum non-inclusive value allowed.</param>
        /// <returns>A list of unique random numbers.</returns>
        public static List<int> GenerateUniqueRandomNumbers(int length, int maxValue)
        {
            HashSet<int> uniqueNumbers = new HashSet<int>();
            while (uniqueNumbers.Count < length)
            {
                uniqueNumbers.Add(rnd.Next(0, maxValue));
            }
            return uniqueNumbers.ToList();
        }
        /// <summary>
        /// Builds an interleaved prefix followed by the fixed tail Bonus, Normal, Normal, Normal.
        /// Every bonus spin is placed. At most randomNormalCount + 3 normal spins appear. For
        /// example, (3, 5, 2) gives N, B, N, B, B, N, N, N.
        /// </summary>
        public static List<SpinType> GenerateSpinSequence(
            int bonusSpins, int normalSpins, int randomNormalCount)
            {
                if (bonusSpins < 1)
                    throw new ArgumentException("At least one bonus spin required.");
                if (normalSpins < 3)
                    throw new ArgumentException("At least three normal spins required.");

                // The tail supplies the one bonus and three normals that the counts below
                // subtract.
                List<SpinType> standardSequence = new List<SpinType>()
                {
                    SpinType.Bonus, SpinType.Normal, SpinType.Normal, SpinType.Normal
                };

                List<SpinType> sequence = new List<SpinType>();
                
                int remainingBonus = bonusSpins - 1;  // First bonus already placed
                int remainingNormal = normalSpins - 3; // First three normals already placed
                int normalCount = 0;

                // The loop keeps running while bonuses remain or fewer than randomNormalCount
                // normals are placed, but only while there is something left to place. With one
                // bonus spin and randomNormalCount 0, it never runs and only the tail is returned.
                while ((remainingBonus > 0 || normalCount < randomNormalCount) && (remainingBonus > 0 || remainingNormal > 0))
                {
                    // Interleave Normal spins until we reach the required random normal limit
                    if (normalCount < randomNormalCount && remainingNormal > 0)
                    {
                        sequence.Add(SpinType.Normal);
                        normalCount++;
                        remainingNormal--;
                    }

                    // Place Bonus spins, ensuring enough time for bonus stage
                    if (remainingBonus > 0)
                    {
                        sequence.Add(SpinType.Bonus);
                        remainingBonus--;
                    }

                    // Stop adding normals once we've reached the required count, forcing bonus spins at the end
                    if (normalCount >= randomNormalCount && remainingBonus <= 0)
                        break;
                }

                // Ensure the final sequence meets constraints
                sequence.AddRange(standardSequence);

                return sequence;
            }


            /// <summary>
            /// Changes the given list in place and returns the same list. With 15 or more bonus
            /// cells, it removes up to three Normal entries starting from the end. With a sequence
            /// from GenerateSpinSequence, those are the tail's last three spins.
            /// </summary>
            public static List<SpinType> AdjustSequenceBasedOnBonus(ReelData reelData, List<SpinType> sequence)
            {
                if (reelData == null || sequence == null)
                    return sequence; // Return unchanged if inputs are null

                if (reelData.GlobalBonusIndices.Count >= 15)
                {
                    // Remove up to three of the last "Normal" spins
                    int removed = 0;
                    for (int i = sequence.Count - 1; i >= 0 && removed < 3; i--)
                    {
                        if (sequence[i] == SpinType.Normal)
                        {
                            sequence.RemoveAt(i);
                            removed++;
                        }
                    }
                }

                return sequence;
            }

            /// <summary>
            /// Pairs each sequence slot with the next unused reel spin of the same type. A slot
            /// with no spin left is skipped but still counts toward the printed spin numbers.
            /// </summary>
            public static void PrintSpinSequence(ReelData reelData, List<SpinType> sequence)
            {
                Debug.Log("<b>Generated Spin Sequence:</b>\n");

                int bonusIndex = 0, normalIndex = 0;

                var bonusSpins = reelData.Spins.Where(s => s.SpinType == SpinType.Bonus).ToList();
                var normalSpins = reelData.Spins.Where(s => s.SpinType == SpinType.Normal).ToList();

                for (int i = 0; i < sequence.Count; i++)
                {
                    SpinData spinData = null;

                    if (sequence[i] == SpinType.Bonus && bonusIndex < bonusSpins.Count)
                    {
                        spinData = bonusSpins[bonusIndex++];
                    }
                    else if (sequence[i] == SpinType.Normal && normalIndex < normalSpins.Count)
                    {
                        spinData = normalSpins[normalIndex++];
                    }

                    if (spinData != null)
                    {
                        Debug.Log($"Spin {i + 1} ({sequence[i]}): {string.Join(" | ", spinData.Symbols)}");

                        // Print bonus indices if available
                        if (spinData.BonusIndices.Count > 0)
                        {
                            Debug.Log($"Bonus indices in this spin: {string.Join(", ", spinData.BonusIndices)}");
                        }
                        Debug.Log("-------------------------");
                    }
                }

                // Print total counts of each type
                Debug.Log($"<color=yellow>Total Bonus Spins:</color> {sequence.Count(sp => sp == SpinType.Bonus)}");
                Debug.Log($"<color=cyan>Total Normal Spins:</color> {sequence.Count(sp => sp == SpinType.Normal)}");
            }


        /// <summary>
        /// Converts the prize labels to numeric values (jackpot labels via the lookup, others parsed as integers),
        /// and returns a dictionary sorted by value where the key = original string and the value = numeric value.
        /// </summary>
        /// <param name="rawData">List of raw win values as strings.</param>
        /// <param name="jpLabels">Numeric values for jackpot labels.</param>
        /// <returns>Dictionary with original strings as keys and their numeric equivalents as values.</returns>
        public static Dictionary<string, int> SortPrizeDataWithDictionary(List<string> rawData, Dictionary<string, int> jpLabels)
        {

            Dictionary<string, int> numericPrizeValues = new Dictionary<string, int>();

            // A jackpot label takes precedence over parsing. Labels that are neither a jackpot
            // label nor an integer are dropped. Repeated labels collapse into one key.
            foreach (var label in rawData)
            {
                if (jpLabels.ContainsKey(label))
                {
                    numericPrizeValues[label] = jpLabels[label];
                }
                else if (int.TryParse(label, out int num))
                {
                    numericPrizeValues[label] = num;
                }
            }
            // Sort the dictionary by numeric value
            var sortedDictionary = numericPrizeValues
                .OrderBy(kv => kv.Value) // Sort by numeric value
                .ToDictionary(kv => kv.Key, kv => kv.Value); // Convert back to a dictionary

            return sortedDictionary;
        }

        /// <summary>
        /// Finds the index of the winning value in the sorted dictionary.
        /// </summary>
        /// <param name="sortedDict">The sorted dictionary (ascending order).</param>
        /// <param name="winValue">The winning value (numeric).</param>
        /// <returns>Index (0-based) of the winning value, or -1 if not found.</returns>
        public static int GetWinValueIndex(Dictionary<string, int> sortedDict, int winValue)
        {
            int index = 0;

            foreach (var kvp in sortedDict)
            {
                if (kvp.Value == winValue)
                {
                    return index;
                }
                index++;
            }

            return -1; // Not found
        }

        
    }
    /// <summary>
    /// The default 3 x 5 grid has 15 cells. This matches the 0–14 range of SpinData.BonusIndices
    /// and the top bonus stage's maximum of 15.
    /// </summary>
    [CreateAssetMenu(fileName = "ReelConfigData", menuName = "XR/Reel Config", order = 1)]
    public class ReelConfigData : ScriptableObject
    {
        [Header("Grid Settings")]
        public int rows = 3;
        public int cols = 5;

        // Overall sequence of spins
        public int totalSpins = 18;

        [Header("Bonus Stages")]
        public List<BonusStageConfig> stageConfigs = new List<BonusStageConfig>
        {
            new BonusStageConfig(){ minTotalBonus = 4, maxTotalBonus = 7, minSpinsWithBonus = 1, maxSpinsWithBonus = 2 },
            new BonusStageConfig(){ minTotalBonus = 8, maxTotalBonus = 10, minSpinsWithBonus = 2, maxSpinsWithBonus = 3 },
            new BonusStageConfig(){ minTotalBonus = 11, maxTotalBonus = 15, minSpinsWithBonus = 3, maxSpinsWithBonus = 5 }
        };
        public int randomNormalCount = 2;
        [Tooltip("This symbol will be used as the bonus symbol in the grid.")]
        public SymbolType bonusSymbol = SymbolType.Bell;
        [Header("Available Symbols")]
        public SymbolType[] symbols = new SymbolType[]
        {
            SymbolType.Symbol_01,
            SymbolType.Symbol_02,
            SymbolType.Symbol_03,
            SymbolType.Symbol_04,
            SymbolType.Symbol_05,
            SymbolType.Symbol_06
        };

        /// <summary>
        /// The first coordinate is the row (0–2) and the second is the column (0–4). Each default
        /// payline is one full row.
        /// </summary>
        [Header("Paylines")]
        public List<Vector2Int[]> paylines = new List<Vector2Int[]>
        {
            new Vector2Int[] { new Vector2Int(0,0), new Vector2Int(0,1), new Vector2Int(0,2), new Vector2Int(0,3), new Vector2Int(0,4) },
            new Vector2Int[] { new Vector2Int(1,0), new Vector2Int(1,1), new Vector2Int(1,2), new Vector2Int(1,3), new Vector2Int(1,4) },
            new Vector2Int[] { new Vector2Int(2,0), new Vector2Int(2,1), new Vector2Int(2,2), new Vector2Int(2,3), new Vector2Int(2,4) },
        };

    }
    #region Reels
    [Serializable]
    public class Position
    {
        public int row;
        public int col;

        public Position(int r, int c)
        {
            row = r;
            col = c;
        }
    }

    [Serializable]
    public class SpinData
    {
        public int SpinNumber;
        public SymbolType[] Symbols;
        public SpinType SpinType;

        /// <summary> The global bonus indices (0–14) for the grid</summary>
        public List<int> BonusIndices = new List<int>();
    }

    [Serializable]
    public class ReelData
    {
        public List<SpinData> Spins = new List<SpinData>();
        /// <summary>
        /// Every bonus cell drawn for the reel, all distinct, handed out to bonus spins in list
        /// order.
        /// </summary>
        public List<int> GlobalBonusIndices = new List<int>();
    }

    [Serializable]
    public class BonusStageConfig
    {
        public int minTotalBonus;
        public int maxTotalBonus;
        public int minSpinsWithBonus;
        public int maxSpinsWithBonus;
    }
    #endregion
}
