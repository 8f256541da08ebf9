/*
 * Builds paytable data from a GameDefinition. The constructor reads the JSON input and logic
 * definitions. It groups prize-list tickets into one base flare set and one flare set per bonus
 * key, makes one element per paying logic-paytable entry, and copies each raw logic block into a
 * Logic struct. The results sit in serialized fields, so they can be inspected or restored without
 * the constructor. The opened time is kept both as a DateTime and as a formatted string. The
 * public queries only read these arrays, mostly to pick the largest line prizes or bonus ticket
 * values, either with loops or with LINQ sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.telbeno.cabinet.network;
using Newtonsoft.Json.Linq;
using UnityEngine;

[Serializable]
public class PaytableValues
{
    [SerializeField] string id;
    [SerializeField] float payout;
    [SerializeField] int denomination;
    [SerializeField] string serialNumber;
    [SerializeField] FlareValues flareValues;
    [SerializeField] string openedTimeSerialized;
    [SerializeField] FlareValues[] bonusFlareValues;
    [SerializeField] PaytableElement[] elements;
    [SerializeField] float wildMultiplier;
    [ReadOnly][SerializeField] Logic mainLogic;
    [ReadOnly][SerializeField] Logic[] bonusesLogic;

    /// <summary>
    /// Not serialized, so it stays at default(DateTime) after deserialization or the parameterless
    /// constructor; OpenedTime detects that case.
    /// </summary>
    DateTime openedTimeRaw;

    public PaytableElement[] Elements => elements;
    public float Payout => payout;
    public float WildMultiplier => wildMultiplier;
    public int Denomination => denomination;
    public string SerialNumber => serialNumber;
    public string FormId => id;
    public FlareValues Flares => flareValues;
    public FlareValues[] BonusFlares => bonusFlareValues;
    public Logic MainLogic => mainLogic;
    public Logic[] BonusesLogic => bonusesLogic;

    /// <summary>
    /// Sums the base flare tickets and every bonus flare set's tickets, so flareValues and
    /// bonusFlareValues must both be set, as the JSON constructor does.
    /// </summary>
    public int TotalFlareTickets
    {
        get
        {
            var totalFlareTickets = flareValues.TotalTickets;
            for (int i = 0; i < bonusFlareValues.Length; i++)
            {
                totalFlareTickets += bonusFlareValues[i].TotalTickets;
            }

            return totalFlareTickets;
        }
    }

    /// <summary>
    /// Merges base and bonus tickets by value into new objects, so the stored flare sets are not
    /// changed. For example, base 100×4 plus bonus tickets 100×1 and 50×2 gives [100×5, 50×2].
    /// Gameplay data is not copied.
    /// </summary>
    public FlareTicketValues[] TotalFlareTicketValues
    {
        get
        {
            var totalFlares = new List<FlareTicketValues>();

            for (int i = 0; i < flareValues.ticketValues.Length; i++)
            {
                totalFlares.Add(new()
                {
                    amount = flareValues.ticketValues[i].amount,
                    value = flareValues.ticketValues[i].value
                });
            }

            for (int i = 0; i < bonusFlareValues.Length; i++)
            {
                for (int j = 0; j < bonusFlareValues[i].ticketValues.Length; j++)
                {
                    var ticket = bonusFlareValues[i].ticketValues[j];
                    // A linear search over the merged list; a bonus ticket whose value is already
                    // present is added into that entry instead of being listed twice.
                    var flare = totalFlares.FirstOrDefault(t => t.value == ticket.value);

                    if (flare != null)
                    {
                        flare.amount += ticket.amount;
                    }
                    else
                    {
                        totalFlares.Add(new()
                        {
                            amount = ticket.amount,
                            value = ticket.value
                        });
                    }
                }

            }

            // Sorted highest value first, the same order ParseFlares uses for each set.
            return totalFlares.OrderByDescending(t => t.value).ToArray();
        }
    }

    public string OpenedTime
    {
        get
        {
            // Year 1 means the DateTime was never set, so the string stored by the constructor is
            // returned instead of re-formatting.
            if (openedTimeRaw.Year == 1)
            {
                return openedTimeSerialized;
            }

            return openedTimeRaw.ToString("MM/dd/yyyy");
        }
    }

    /// <summary>
    /// Collects the prize entries whose "bonus" key equals featureKey and merges entries with the
    /// same value by adding their "qt". For example, value "500" with qt 3 and again with qt 2
    /// becomes one ticket 500×5. The result is sorted by value, descending.
    /// </summary>
    FlareValues ParseFlares(JArray input, string featureKey)
    {
        var prizes = input;
        var flareValueDict = new Dictionary<string, FlareTicketValues>();

        for (int i = 0; i < prizes.Count; i++)
        {
            var prizeObject = prizes[i] as JObject;

            // An entry with no "bonus" key counts as "", so calling with featureKey "" gathers the
            // base-game prizes.
            var currentType = prizeObject.ContainsKey("bonus") ? prizeObject["bonus"].ToString() : "";
            if (currentType != featureKey)
                continue;

            var qt = prizeObject["qt"].ToString();
            var value = prizeObject["value"].ToString();

            // The dictionary is keyed by the raw value string. The first entry for a value creates
            // the ticket and, if present, its gameplay data; later entries only add to the amount.
            if (!flareValueDict.ContainsKey(value))
            {
                flareValueDict[value] = new()
                {
                    value = int.Parse(value),
                    amount = int.Parse(qt)
                };

                // Anticipation is read only from the first entry with a given value; gameplay on
                // later duplicates is ignored.
                if (prizeObject.ContainsKey("gameplay"))
                {
                    var gamePlayObject = prizeObject["gameplay"] as JObject;
                    flareValueDict[value].gameplay = new();
                    if (gamePlayObject.ContainsKey("anticipation"))
                    {
                        var anticipation = bool.Parse(gamePlayObject["anticipation"].ToString());
                        flareValueDict[value].gameplay.anticipation = anticipation;
                    }
                }
            }
            else
            {
                flareValueDict[value].amount += int.Parse(qt);
            }
        }

        var ticketValues = new List<FlareTicketValues>();

        foreach (var item in flareValueDict)
        {
            ticketValues.Add(item.Value);
        }

        return new()
        {
            ticketValues = ticketValues.OrderByDescending(t => t.value).ToArray(),
            featureKey = featureKey

        };
    }

    /// <summary>
    /// Returns each distinct non-empty "bonus" key once, sorted, so bonusFlareValues follows this
    /// sorted order.
    /// </summary>
    string[] GetFlareKeys(JArray input)
    {
        var prizes = input;
        var types = new List<string>();

        for (int i = 0; i < prizes.Count; i++)
        {
            var prizeObject = prizes[i] as JObject;
            var currentType = prizeObject.ContainsKey("bonus") ? prizeObject["bonus"].ToString() : "";

            if (!string.IsNullOrEmpty(currentType))
            {
                if (!types.Contains(currentType))
                {
                    types.Add(currentType);
                }
            }

        }

        types.Sort();

        return types.ToArray();
    }
    /// <summary>
    /// Makes one PaytableElement for each logic-paytable entry that pays something and starts with
    /// a known SymbolType name. Prize-list entries are linked to it through their "matches" arrays,
    /// which hold indexes into logicPaytable.
    /// </summary>
    PaytableElement[] ParsePaytableElements(JArray logicPaytable, JToken inputPrizeList)
    {
        var prizes = inputPrizeList as JArray;
        var symbols = Enum.GetNames(typeof(SymbolType));
        var prizeInfos = new List<PaytableElement>();

        for (int i = 0; i < logicPaytable.Count; i++)
        {
            var item = logicPaytable[i];

            // Entries paying 0 and entries with an empty sequence are skipped, but i still
            // advances, so match indexes keep referring to the raw list position.
            var pay = (int)item["pays"];

            if (pay == 0)
                continue;

            var sequence = item["sequence"] as JArray;
            if (sequence.Count == 0)
                continue;

            var symbol = sequence[0].ToString();

            // The first symbol of the sequence decides the element's type; names outside
            // SymbolType are logged and skipped.
            if (!symbols.Contains(symbol))
            {
                Debug.Log($"Failed to parse {symbol} to symbol");
                continue;
            }

            // Counts every occurrence of the first symbol in the whole sequence; for example
            // ["wild","wild","wild"] gives 3.
            var requiredSymbols = 0;

            for (int ia = 0; ia < sequence.Count; ia++)
            {
                if (sequence[ia].ToString() == symbol)
                    requiredSymbols++;
            }

            Enum.TryParse(symbol, out SymbolType type);


            var winners = 0;
            var wildWinners = 0;

            // A prize entry whose matches include i adds its qt to wildWinners when it carries a
            // "multiplier" and to winners otherwise. An index listed twice counts twice.
            for (int j = 0; j < prizes.Count; j++)
            {
                var prize = prizes[j];
                var matches = prize["matches"];
                var multiplier = prize["multiplier"];
                var qt = (int)prize["qt"];

                if (matches == null)
                    continue;

                var match = matches.ToObject<int[]>();

                if (match == null || match.Length == 0)
                    continue;

                for (int ai = 0; ai < match.Length; ai++)
                {
                    if (match[ai] == i)
                    {
                        if (multiplier != null)
                            wildWinners += qt;
                        else
                            winners += qt;
                    }
                }
            }

            // pay is treated as cents; for example 250 gives a name like "wild x3 - $2.5".
            var valueString = $"{type} x{requiredSymbols} - ${pay * 0.01f}";

            prizeInfos.Add(new()
            {
                type = type,
                prize = pay,
                requiredSymbols = requiredSymbols,
                winners = winners,
                wildWinners = wildWinners,
                name = valueString
            });
        }

        return prizeInfos.ToArray();
    }

    /// <summary>
    /// Fills every serialized field from gameInfo. Base flares come first, then bonus flares in
    /// sorted key order, then elements, the wild multiplier and the logic copies.
    /// </summary>
    public PaytableValues(GameDefinition gameInfo)
    {
        id = gameInfo.game_id;
        // opened_time is Unix milliseconds, converted to local time.
        openedTimeRaw = DateTimeOffset.FromUnixTimeMilliseconds(gameInfo.opened_time).DateTime.ToLocalTime();
        // Must run after openedTimeRaw is set, so the formatted date is what gets serialized.
        openedTimeSerialized = OpenedTime;

        denomination = gameInfo.wager;
        serialNumber = gameInfo.input_def["version"].ToString();
        payout = gameInfo.input_def.Value<float>("payout");

        var prizes = gameInfo.input_def["prizelist"] as JArray;

        // An empty key selects the prizes with no bonus tag.
        flareValues = ParseFlares(prizes, "");

        var featureKeys = GetFlareKeys(prizes);

        bonusFlareValues = new FlareValues[featureKeys.Length];

        for (int i = 0; i < bonusFlareValues.Length; i++)
        {
            bonusFlareValues[i] = ParseFlares(prizes, featureKeys[i]);
        }

        var paytable = gameInfo.logic_def["paytable"] as JObject;
        var prizeList = paytable["prizes"] as JArray;

        // The paytable prizes come from the logic definition, while the winner counts come from
        // the input prize list.
        elements = ParsePaytableElements(prizeList, prizes);

        wildMultiplier = 0;
        var logicDef = gameInfo.logic_def;
        // Only the first substitution's multiplier is read. If it fails to parse, TryParse leaves
        // wildMultiplier at 0.
        var substitution = logicDef.ContainsKey("substitution") ? logicDef["substitution"] : null;
        if (substitution != null)
        {
            _=float.TryParse(substitution[0]["multiplier"].ToString(), out wildMultiplier);
        }

        mainLogic = new(gameInfo.logic_def);

        // bonusesLogic is built from bonusDefinitions, not from the flare keys, so its indexes
        // need not line up with BonusFlares.
        var bonusCount = gameInfo.bonusDefinitions.Count;

        bonusesLogic = new Logic[bonusCount];

        for (int i = 0; i < bonusCount; i++)
        {
            bonusesLogic[i] = new(gameInfo.bonusDefinitions[i].logic_def);
        }
    }

    /// <summary>
    /// Leaves every field at its default; the array queries below expect their arrays to be set.
    /// </summary>
    public PaytableValues()
    {
    }

    /// <summary>
    /// With maxRequiredSymbols, returns the element of that type with the most required symbols; on
    /// a tie the later element wins because of &gt;=. Otherwise returns the last element with
    /// exactly requiredSymbols. Returns null when nothing matches.
    /// </summary>
    public PaytableElement GetPaytableElement(SymbolType type, bool maxRequiredSymbols = false, int requiredSymbols = 3)
    {
        PaytableElement result = null;

        if (maxRequiredSymbols)
        {
            var maxSymbols = -1;
            for (int i = 0; i < elements.Length; i++)
            {
                var element = elements[i];
                if (element.type == type && element.RequiredSymbols >= maxSymbols)
                {
                    result = element;
                    maxSymbols = element.RequiredSymbols;
                }
            }

            return result;
        }

        for (int i = 0; i < elements.Length; i++)
        {
            var element = elements[i];
            if (element.type == type && element.RequiredSymbols == requiredSymbols)
            {
                result = element;
            }
        }

        return result;
    }

    /// <summary>
    /// Compares the largest line prize with the largest bonus ticket value. When there are no bonus
    /// flares the bonus side is -1, so the line prize is returned.
    /// </summary>
    public int GetHighestPrizeValue()
    {
        var highestNonBonus = GetHighestPrizeForNonBonus();
        var highestBonus = GetHighestPrizeForBonus();

        if (highestNonBonus.prize > highestBonus)
            return highestNonBonus.prize;

        return highestBonus;
    }

    /// <summary>
    /// Expects at least one element; on equal prizes the later element wins because of &gt;=.
    /// </summary>
    public PaytableElement GetHighestPrizeForNonBonus()
    {
        var highest = elements[0];

        for (int i = 1; i < elements.Length; i++)
        {
            var element = elements[i];
            if (element.prize >= highest.prize)
            {
                highest = element;
            }
        }

        return highest;
    }

    /// <summary>
    /// Returns -1 when there are no bonus flare sets, and 0 when sets exist but all are empty.
    /// </summary>
    public int GetHighestPrizeForBonus()
    {
        if (bonusFlareValues.Length == 0)
            return -1;

        var highest = 0;

        for (int i = 0; i < bonusFlareValues.Length; i++)
        {
            var flare = bonusFlareValues[i];
            if (flare.ticketValues.Length == 0)
                continue;

            for (int j = 0; j < flare.ticketValues.Length; j++)
            {
                var ticket = flare.ticketValues[j];
                if (ticket.value >= highest)
                {
                    highest = ticket.value;
                }
            }
        }

        return highest;
    }

    /// <summary>
    /// bonus maps to -1, which lets every flare set through. bonus1 to bonus4 pick sets 0 to 3 in
    /// sorted key order. Any other type keeps index 0, the first set. Returns 0 when there are no
    /// sets or no tickets match.
    /// </summary>
    public int GetHighestPrizeForBonus(SymbolType bonusType)
    {
        var highest = 0;

        if (bonusFlareValues.Length == 0)
            return highest;

        var bonusIndex = 0;

        switch (bonusType)
        {
            case SymbolType.bonus:
                bonusIndex = -1;
                break;
            case SymbolType.bonus1:
                bonusIndex = 0;
                break;
            case SymbolType.bonus2:
                bonusIndex = 1;
                break;
            case SymbolType.bonus3:
                bonusIndex = 2;
                break;
            case SymbolType.bonus4:
                bonusIndex = 3;
                break;
            case SymbolType.wild:
                break;
            case SymbolType.freeplays:
                break;
        }

        for (int i = 0; i < bonusFlareValues.Length; i++)
        {
            var flare = bonusFlareValues[i];
            if (bonusIndex != -1 && bonusIndex != i)
                continue;

            for (int j = 0; j < flare.ticketValues.Length; j++)
            {
                var ticket = flare.ticketValues[j];
                if (ticket.value >= highest)
                {
                    highest = ticket.value;
                }
            }
        }

        return highest;
    }

    /// <summary>
    /// amount is clamped to 0 to the element count, so a negative amount gives an empty array.
    /// </summary>
    public PaytableElement[] GetHighestPrizingUsingLinQ(int amount)
    {
        return elements.OrderByDescending(p => p.prize).Take(Mathf.Clamp(amount, 0, elements.Length)).ToArray();
    }

    /// <summary>
    /// Pools the tickets of all bonus sets without merging equal values, then takes the top amount
    /// by value.
    /// </summary>
    public FlareTicketValues[] GetHighestBonusPrizingUsingLinQ(int amount)
    {
        var bonusTickets = new List<FlareTicketValues>();

        for (int i = 0; i < bonusFlareValues.Length; i++)
        {
            bonusTickets.AddRange(bonusFlareValues[i].ticketValues);
        }

        return bonusTickets.OrderByDescending(f => f.value).Take(Mathf.Clamp(amount, 0, bonusTickets.Count)).ToArray();
    }

    public PaytableElement GetHighestPrizeUsingLinQ(SymbolType type)
    {
        return elements.Where(p => p.type == type).OrderByDescending(p => p.prize).FirstOrDefault();
    }

    /// <summary>
    /// Finds the bonus set whose feature key equals the enum name of type, and returns its
    /// highest-value ticket. Returns null when no set matches, or when the set has no tickets.
    /// </summary>
    public FlareTicketValues GetHighestBonusPrizeUsingLinQ(SymbolType type)
    {
        var bonusFlare = bonusFlareValues.FirstOrDefault(f => f.featureKey == SymbolTypeMapper.GetNameFromType(type));

        if (bonusFlare != null)
        {
            return bonusFlare.ticketValues.OrderByDescending(f => f.value).FirstOrDefault();
        }

        return null;
    }

    public FlareTicketValues[] GetHighestBonusPrizeUsingLinQ(SymbolType type, int amount)
    {
        var bonusFlare = bonusFlareValues.FirstOrDefault(f => f.featureKey == SymbolTypeMapper.GetNameFromType(type));

        if (bonusFlare != null)
        {
            return bonusFlare.ticketValues.OrderByDescending(f => f.value).Take(Mathf.Clamp(amount, 0, bonusFlare.ticketValues.Length)).ToArray();
        }

        return null;
    }

    /// <summary>
    /// Returns (value, amount) of that ticket, or (0, 0) when none is found.
    /// </summary>
    public (int, int) GetHighestBonusPrizeValuesUsingLinQ(SymbolType type)
    {
        var ticket = GetHighestBonusPrizeUsingLinQ(type);

        if (ticket != null)
        {
            return (ticket.value, ticket.amount);
        }

        return (0, 0);
    }

    /// <summary>
    /// One group of tickets; featureKey is "" for the base game, otherwise the prize list's "bonus"
    /// key.
    /// </summary>
    [Serializable]
    public class FlareValues
    {
        public string featureKey;
        public FlareTicketValues[] ticketValues;
        public int TotalTickets
        {
            get
            {
                var total = 0;
                for (int i = 0; i < ticketValues.Length; i++)
                {
                    total += ticketValues[i].amount;
                }

                return total;
            }
        }
    }

    /// <summary>
    /// amount is the ticket count and value is the prize value that ParseFlares reads from "qt" and
    /// "value".
    /// </summary>
    [Serializable]
    public class FlareTicketValues
    {
        [ReadOnly] public int amount;
        [ReadOnly] public int value;
        [ReadOnly] public Gameplay gameplay;

        [Serializable]
        public class Gameplay
        {
            public bool anticipation;
        }
    }

    /// <summary>
    /// A serializable copy of a logic definition. The field-targeted attributes let Unity serialize
    /// and show the auto-property backing fields.
    /// </summary>
    [Serializable]
    public struct Logic
    {   
        [field:ReadOnly][field: SerializeField] public Symbols symbols { get; private set; }
        [field:ReadOnly][field: SerializeField] public List<Group> groups { get; private set; }
        [field:ReadOnly][field: SerializeField] public List<LineMatchPattern> lineMatchPatterns { get; private set; }

        /// <summary>
        /// Missing "symbols", "groups" or "match_pattern" keys leave the matching list empty
        /// instead of failing.
        /// </summary>
        public Logic(JToken logic)
        {
            var symbols = logic["symbols"] as JArray;
            var symbolsList = new List<string>();

            if (symbols != null)
            {
                foreach (var symbol in symbols)
                {
                    symbolsList.Add(symbol.ToString());
                }
            }

            this.symbols = new(symbolsList);

            this.groups = new();
            var groups = logic["groups"] as JObject;

            if (groups != null)
            {
                string currentKey = string.Empty;

                foreach (var property in groups)
                {
                    currentKey = property.Key;
                    var values = new List<string>();

                    // Each group value must be a JSON array of strings.
                    foreach (var value in property.Value as JArray)
                    {
                        values.Add(value.ToString());
                    }

                    this.groups.Add(new(currentKey, values));
                }
                
            }


            // match_pattern is an array of lines; each line is an array of two-number coordinates.
            var matchPattern = logic["match_pattern"];
            this.lineMatchPatterns = new();

            if (matchPattern != null)
            {               
                foreach (var linePattern in matchPattern as JArray)
                {
                    var coordsList = new LineMatchPattern(new());
                    
                    foreach (var coord in linePattern as JArray)
                    {
                        var pos = coord.ToObject<int[]>();
                        // The JSON coordinates are 1-based and are stored 0-based; for example
                        // [1,3] becomes (0,2).
                        coordsList.coordsList.Add(new Vector2Int(pos[0] - 1, pos[1] - 1));
                    }
                    lineMatchPatterns.Add(coordsList);
                }
            }
        }
        [Serializable]
        public struct LineMatchPattern
        {
            [field:ReadOnly][field: SerializeField] public List<Vector2Int> coordsList { get; private set; }

            public LineMatchPattern(List<Vector2Int> coordsList)
            {
                this.coordsList = coordsList;
            }

        }
        [Serializable]
        public struct Symbols
        {

            [field:ReadOnly][field :SerializeField] public List<string> symbolsList { get; private set; }

            public Symbols(List<string> symbolsList)
            {
                this.symbolsList = symbolsList;
            }
        }
        [Serializable]
        public struct Group
        {
            [field:ReadOnly][field: SerializeField] public string key { get; private set; }
            [field:ReadOnly][field: SerializeField] public List<string> values { get; private set; }

            public Group(string key, List<string> values)
            {
                this.key = key;
                this.values = values;
            }

        }
    }

}
