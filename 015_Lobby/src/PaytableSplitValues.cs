/*
 * Builds a serializable paytable summary for one game from a GameDefinition. The constructor reads
 * the prize list in input_def and the paytable in logic_def. It groups prize entries without a
 * bonus key into one base ticket group and gives each bonus key its own group, bucketing ticket
 * counts by win value. It then turns each paying paytable row into a PaytableElement with winner
 * counts. Parsed results live in Unity-serialized private fields behind read-only properties, and
 * the aggregate properties recompute their totals on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.telbeno.cabinet.network;
using Newtonsoft.Json.Linq;

[Serializable]
public class PaytableSplitValues
{
    /// <summary>
    /// One group of ticket buckets sharing a feature key; the constructor uses an empty key for the
    /// base group and the bonus name for each bonus group.
    /// </summary>
    [Serializable]
    public class SplitFlareValues
    {
        public string featureKey;
        public SplitTicketValues[] ticketValues;

        /// <summary>
        /// Adds up the amount of every bucket, e.g. buckets {3 tickets at 100, 5 at 50} give 8.
        /// </summary>
        public int TotalTickets
        {
            get
            {
                int total = 0;
                for (int i = 0; i < ticketValues.Length; i++)
                {
                    total += ticketValues[i].amount;
                }
                return total;
            }
        }
    }

    /// <summary>
    /// One bucket: amount is how many tickets fall in it and value is the win they pay.
    /// </summary>
    [Serializable]
    public class SplitTicketValues
    {
        public int amount;
        public int value;
    }

    // Public accessors
    public PaytableElement[] Elements => elements;
    public float Payout => payout;
    public float WildMultiplier => wildMultiplier;
    public int Denomination => denomination;
    public string SerialNumber => serialNumber;
    public string FormId => id;
    public SplitFlareValues Flares => splitFlareValues;
    public SplitFlareValues[] BonusFlares => bonusFlareValues;

    /// <summary>
    /// Base group total plus the total of each bonus group.
    /// </summary>
    public int TotalFlareTickets
    {
        get
        {
            int total = splitFlareValues.TotalTickets;
            for (int i = 0; i < bonusFlareValues.Length; i++)
            {
                total += bonusFlareValues[i].TotalTickets;
            }
            return total;
        }
    }

    /// <summary>
    /// Merges base and bonus buckets by value, e.g. base {2 at 500} and a bonus {3 at 500, 1 at 50}
    /// give {5 at 500, 1 at 50}. Base buckets are copied first because the merge adds into list
    /// entries in place; adding the originals would change splitFlareValues itself.
    /// </summary>
    public SplitTicketValues[] TotalSplitTicketValues
    {
        get
        {
            List<SplitTicketValues> totalTickets = new List<SplitTicketValues>();

            for (int i = 0; i < splitFlareValues.ticketValues.Length; i++)
            {
                totalTickets.Add(new SplitTicketValues()
                {
                    amount = splitFlareValues.ticketValues[i].amount,
                    value = splitFlareValues.ticketValues[i].value
                });
            }

            for (int i = 0; i < bonusFlareValues.Length; i++)
            {
                for (int j = 0; j < bonusFlareValues[i].ticketValues.Length; j++)
                {
                    var ticket = bonusFlareValues[i].ticketValues[j];
                    var similarType = totalTickets.FirstOrDefault(t => t.value == ticket.value);

                    if (similarType != null)
                    {
                        similarType.amount += ticket.amount;
                    }
                    else
                    {
                        totalTickets.Add(new SplitTicketValues()
                        {
                            amount = ticket.amount,
                            value = ticket.value
                        });
                    }
                }
            }

            // Highest value first, matching the order ParseFlares produces.
            return totalTickets.OrderByDescending(t => t.value).ToArray();
        }
    }

    /// <summary>
    /// openedTimeRaw is set only by the constructor, so after deserialization it holds the default
    /// DateTime (year 1) and the stored string is returned instead.
    /// </summary>
    public string OpenedTime
    {
        get
        {
            if (openedTimeRaw.Year == 1) // Confirms from json
            {
                return openedTimeSerialized;
            }
            return openedTimeRaw.ToString("MM/dd/yyyy");
        }
    }

    // Private fields
    [SerializeField] private string id;
    [SerializeField] private float payout;
    [SerializeField] private int denomination;
    [SerializeField] private string serialNumber;
    [SerializeField] private SplitFlareValues splitFlareValues;
    [SerializeField] private string openedTimeSerialized;
    [SerializeField] private SplitFlareValues[] bonusFlareValues;
    [SerializeField] private PaytableElement[] elements;
    [SerializeField] private float wildMultiplier;

    /// <summary>
    /// Not marked SerializeField, so it survives only on instances built by the GameDefinition
    /// constructor.
    /// </summary>
    private DateTime openedTimeRaw;

    #region LEGACY
    /// <summary>
    /// Keeps only entries whose bonus key equals featureKey (missing key counts as ""), then adds
    /// each entry's qt to the bucket for every win amount it lists. For example, qt 4 with
    /// win_amounts [100, 20] gives 100:4 and 20:4; a later entry with qt 2 and value 100 raises 100
    /// to 6.
    /// </summary>
    private SplitFlareValues ParseFlares(JArray input, string featureKey)
    {
        var resultArray = input;
        var flares = new Dictionary<string, SplitTicketValues>();

        for (int i = 0; i < resultArray.Count; i++)
        {
            var prizeEntry = (JObject)resultArray[i];

            var bonusGame = prizeEntry.ContainsKey("bonus") ? prizeEntry["bonus"].ToString() : "";
            if (bonusGame != featureKey)
                continue;

            var qt = prizeEntry["qt"].ToString();
            var value = prizeEntry["value"].ToString();

            // Entries without win_amounts fall back to a single-item list holding their value.
            var winAmounts = prizeEntry.ContainsKey("win_amounts")
                ? prizeEntry["win_amounts"].ToObject<List<int>>()
                : CreateIntList(value);

            for (int j = 0; j < winAmounts.Count; j++)
            {
                var amount = winAmounts[j].ToString();

                if (!flares.ContainsKey(amount))
                {
                    flares[amount] = new SplitTicketValues()
                    {
                        value = winAmounts[j],
                        amount = int.Parse(qt)
                    };
                }
                else
                {
                    flares[amount].amount += int.Parse(qt);
                }
            }
        }

        List<SplitTicketValues> splitTickets = new List<SplitTicketValues>();

        foreach (var item in flares)
        {
            splitTickets.Add(item.Value);
        }
        // Buckets come back sorted by value, highest first.
        return new SplitFlareValues()
        {
            ticketValues = splitTickets.OrderByDescending(t => t.value).ToArray(),
            featureKey = featureKey
        };
    }

    private List<int> CreateIntList(string initialValue)
    {
        return new List<int>() { int.Parse(initialValue) };
    }

    /// <summary>
    /// Expects a List&lt;object&gt; and parses each element's string form as an int.
    /// </summary>
    public int[] ParseIntArray(object serialized)
    {
        var wins = (List<object>)serialized;

        var array = new int[wins.Count];

        for (int i = 0; i < wins.Count; i++)
        {
            array[i] = int.Parse(wins[i].ToString());
        }
        return array;
    }

    /// <summary>
    /// Collects each distinct non-empty bonus key; the empty key is left out because the base group
    /// already covers it.
    /// </summary>
    private string[] GetFlareKeys(JArray input)
    {
        var resultArray = input;
        var keyDescriptionList = new List<string>();

        string bonusKey;
        JObject prizeEntry;
        for (int i = 0; i < resultArray.Count; i++)
        {
            prizeEntry = (JObject)resultArray[i];
            bonusKey = prizeEntry.ContainsKey("bonus") ? prizeEntry["bonus"].ToString() : "";
            if (!string.IsNullOrEmpty(bonusKey) && !keyDescriptionList.Contains(bonusKey))
            {
                keyDescriptionList.Add(bonusKey);
            }
        }
        // Keep consistent number order from different simulations
        keyDescriptionList.Sort();
        return keyDescriptionList.ToArray();
    }

    /// <summary>
    /// For each logic paytable row, counts the prize entries whose matches array contains that
    /// row's index.
    /// </summary>
    private PaytableElement[] ParsePaytableElements(JArray logicPaytable, JToken inputPrizeList)
    {
        var prizeList = (JArray)inputPrizeList;
        var symbolNameArray = Enum.GetNames(typeof(SymbolType));
        var elementsList = new List<PaytableElement>();

        for (int paytableIndex = 0; paytableIndex < logicPaytable.Count; paytableIndex++)
        {
            var subSequenceType = (JObject)logicPaytable[paytableIndex];

            // Rows that pay 0 are dropped here, before any prize counting.
            var prizeAmount = (int)subSequenceType["pays"];

            // Skip 0 prize entries to avoid duplicate wilds
            if (prizeAmount == 0)
                continue;

            var subSequence = (JArray)subSequenceType["sequence"];
            var subSequenceCount = subSequence.Count;

            if (subSequenceCount == 0)
                continue;

            // The first symbol names the element, and requiredSymbols counts only exact repeats of
            // that name, so ["X","X","Y"] gives 2. Names not found in SymbolType skip the row.
            var symbolTypeString = subSequence[0].ToString();

            if (!symbolNameArray.Contains(symbolTypeString))
            {
                Debug.Log("Failed to parse " + symbolTypeString + " to symbol");
                continue;
            }

            var requiredSymbols = 0;

            for (int i = 0; i < subSequence.Count; i++)
            {
                if (subSequence[i].ToString() == symbolTypeString)
                {
                    requiredSymbols++;
                }
            }

            // The Contains check above has already accepted this name, so the parse is expected to
            // succeed.
            Enum.TryParse(symbolTypeString, out SymbolType symbol);

            var normalPrizeCount = 0;
            var wildPrizeCount = 0;

            // A matching prize adds its qt to wildWinners when it has a multiplier and to winners
            // otherwise. Matches refer to the raw row index, so skipped rows still occupy their
            // index.
            for (int prize = 0; prize < prizeList.Count; prize++)
            {
                var prizeToken = (prizeList[prize]);
                var matchesToken = prizeToken["matches"];
                var multiplier = prizeToken["multiplier"];
                var prizeQt = (int)prizeToken["qt"];

                if (matchesToken == null)
                    continue;

                var matches = matchesToken.ToObject<int[]>();
                if (matches == null || matches.Length == 0)
                    continue;

                for (int j = 0; j < matches.Length; j++)
                {
                    if (matches[j] == paytableIndex)
                    {
                        if (multiplier != null)
                        {
                            wildPrizeCount += prizeQt;
                        }
                        else
                        {
                            normalPrizeCount += prizeQt;
                        }
                    }
                }
            }

            // Find Winners and edges based on amount of Sequences with the same index
            elementsList.Add(new PaytableElement
            {
                type = symbol,
                prize = prizeAmount,
                requiredSymbols = requiredSymbols,
                winners = normalPrizeCount,
                wildWinners = wildPrizeCount,
                name = string.Format("{0} x{1} - ${2}", symbol, requiredSymbols, prizeAmount * .01f)
            });
        }
        // Elements keep paytable order minus skipped rows; the name shows pays × 0.01, so pays 250
        // reads "$2.5".
        return elementsList.ToArray();
    }
    #endregion

    public PaytableSplitValues(GameDefinition gameInfo)
    {
        id = gameInfo.game_id;

        // opened_time is read as Unix milliseconds, then converted to local time.
        var rawtime = gameInfo.opened_time;
        // convert time to local time from UTC assuming its passed in UTC from opened time
        openedTimeRaw = DateTimeOffset.FromUnixTimeMilliseconds((long)rawtime).DateTime.ToLocalTime();

        // openedTimeRaw is already set, so OpenedTime formats it and the text is cached for
        // serialization; this has to come after the time conversion.
        openedTimeSerialized = OpenedTime;

        // Persisted LEGACY wager
        denomination = gameInfo.wager;
        serialNumber = gameInfo.input_def["version"].ToString();
        payout = gameInfo.input_def.Value<float>("payout");

        var resultArray = gameInfo.input_def["prizelist"] as JArray;
        // An empty key selects the prize entries with no bonus key.
        splitFlareValues = ParseFlares(resultArray, "");
        var flareKeys = GetFlareKeys(resultArray);
        // One group per bonus key, in the sorted key order.
        bonusFlareValues = new SplitFlareValues[flareKeys.Length];

        for (int i = 0; i < bonusFlareValues.Length; i++)
        {
            bonusFlareValues[i] = ParseFlares(resultArray, flareKeys[i]);
        }

        var logicPaytable = gameInfo.logic_def["paytable"]["prizes"] as JArray;
        // The same prize list feeds the winner counts of each element.
        elements = ParsePaytableElements(logicPaytable, resultArray);

        // Stays 0 when there is no substitution block; float.TryParse also writes 0 when parsing
        // fails.
        wildMultiplier = 0f;

        var logic = gameInfo.logic_def;

        var substitutionToken = logic.ContainsKey("substitution") ? logic["substitution"] : null;
        if (substitutionToken != null)
        {
            // Only the first substitution entry's multiplier is read.
            float.TryParse(substitutionToken[0]["multiplier"].ToString(), out wildMultiplier);
        }
    }

    #region DEBUG LOCAL
    /// <summary>
    /// Leaves every field at its default, so elements and bonusFlareValues stay null unless
    /// serialization fills them.
    /// </summary>
    public PaytableSplitValues() { }
    #endregion

    #region Utils
    /// <summary>
    /// With maxRequiredSymbols the element with the most required symbols wins; otherwise the count
    /// must match exactly (3 by default). Returns null when nothing matches.
    /// </summary>
    public PaytableElement GetPaytableElement(
        SymbolType type,
        bool maxRequiredSymbols = false,
        int requiredSymbols = 3)

    {
        if (maxRequiredSymbols)
        {
            return elements.Where(e => e.type == type).OrderByDescending(e => e.RequiredSymbols).FirstOrDefault();
        }
        else
        {
            return elements.FirstOrDefault(e => e.type == type && e.RequiredSymbols == requiredSymbols);
        }
    }

    public PaytableElement[] GetHighestPrizing(int amount)
    {
        // Clamping keeps the count between 0 and the element count, so a negative amount returns
        // an empty array.
        return elements.OrderByDescending(p => p.prize).Take(Mathf.Clamp(amount, 0, elements.Length)).ToArray();
    }

    public PaytableElement GetHighestPrize(SymbolType type)
    {
        // Returns null when no element has this symbol.
        return elements.Where(p => p.type == type).OrderByDescending(p => p.prize).FirstOrDefault();
    }

    public SplitTicketValues GetHighestBonusPrize(SymbolType type)
    {
        // Needs a bonus group whose featureKey equals the symbol's enum name; its highest-value
        // bucket is returned.
        return bonusFlareValues.FirstOrDefault(f => f.featureKey == type.ToString()).ticketValues.OrderByDescending(f => f.value).FirstOrDefault();
    }
    #endregion
}
