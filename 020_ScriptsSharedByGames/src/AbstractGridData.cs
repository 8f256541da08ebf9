using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// A ticket's play laid out on the grid. The ticket is JSON: "ticket.total_prize" (cents) and
/// "play", which holds "symbols" (one list of symbol names per column, top to bottom), optional
/// "values" (the same layout, a value per symbol), "prizes" (each with "prize", "kind", "line",
/// "paytable", optional "symbol", and "symbols": per column a flag per row for the slots it pays),
/// "bonus" (index or name), "freeplays" (each {"play": {...}}) and "gameplay" (raw features the
/// games read: "anticipation", "counters", "collectable_event"...). Slots count row by row from
/// the top left, so index = column + row * columns.
/// </summary>
[Serializable]
public class AbstractGridData
{
    public SymbolType[] symbols = new SymbolType[0];
    public int[] symbolValues = new int[0];
    public bool hasSymbolValues;
    public Vector2Int bounds;
    public int totalPrize;
    public int bonusIndex;
    public string bonusName;
    public int prizeIndex = -1;
    public bool hasInstantWin;
    public bool hasCollectable;
    public CollectablesData collectablesData;
    public WinlineData[] winlinesData = new WinlineData[0];
    public FreeplaysData freeplaysData;
    public ExpectationData[] expectationsData = new ExpectationData[0];
    public SubstitutionData substitutionData;
    public Dictionary<string, object> gameplayRawData;
    public Vector2Int revealDirection;
    public bool columnReveal;

    protected PaytableValues paytableValues;

    public bool IsBonus => bonusIndex > 0;

    public bool hasExpectation => expectationsData != null && expectationsData.Length > 0;

    public AbstractGridData()
    {
    }

    public AbstractGridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations = null, PaytableValues paytableValues = null)
    {
        ConfigGridData(json, revealDirection, includeTopSymbols, useScatter, columnReveal, expectationSymbols, removedSymbolsForScatterExpectations, paytableValues);
    }

    /// <summary>
    /// Reads the play, then the ticket's total (the winlines' sum when the ticket gives none), then
    /// the expectations: top symbols (expectationSymbols) and scatters.
    /// </summary>
    protected virtual void ConfigGridData(string json, Vector2Int revealDirection, bool includeTopSymbols, bool useScatter, bool columnReveal, List<SymbolType> expectationSymbols, List<SymbolType> removedSymbolsForScatterExpectations, PaytableValues paytableValues)
    {
        this.paytableValues = paytableValues;
        this.revealDirection = revealDirection;
        this.columnReveal = columnReveal;

        Dictionary<string, object> ticket = ParseJson(json) as Dictionary<string, object>;
        SetPlayValues(ticket["play"] as Dictionary<string, object>);

        if (ticket.TryGetValue("ticket", out object ticketInfo) && ticketInfo is Dictionary<string, object> info && info.ContainsKey("total_prize"))
            totalPrize = ParseToInt(info["total_prize"]);
        else
            totalPrize = winlinesData.Sum(w => w.prize);

        var expectations = new List<ExpectationData>();
        if (includeTopSymbols && expectationSymbols != null)
            expectations.AddRange(GetTopSymbolsExpectations(expectationSymbols));
        if (useScatter)
            expectations.AddRange(GetScatterExpectations_Vertical(removedSymbolsForScatterExpectations));
        expectationsData = expectations.ToArray();
    }

    /// <summary>
    /// Fills the grid from one play (the ticket's or a free play's). forceInternalSymbolParse
    /// reads the play's own symbols even when the grid has some; bypassDefaultInstantWinParsing
    /// reads only the prizes, without bonus and play features (as free plays are read).
    /// </summary>
    public virtual void SetPlayValues(Dictionary<string, object> play, bool forceInternalSymbolParse = false, bool bypassDefaultInstantWinParsing = false)
    {
        if (play.TryGetValue("gameplay", out object gameplay) && gameplay is Dictionary<string, object> gameplayData)
        {
            gameplayRawData = gameplayData;
            bool customSymbolOrder = false;
            ParseAdditionalGameplayFeatures(gameplayData, ref customSymbolOrder);
        }

        if (play.ContainsKey("symbols") && (forceInternalSymbolParse || symbols.Length == 0))
            ParseSymbols(play["symbols"]);

        if (play.ContainsKey("values"))
        {
            symbolValues = ParseGridValues(play["values"]);
            hasSymbolValues = symbolValues.Any(v => v != 0);
        }
        else if (symbolValues.Length != symbols.Length)
        {
            symbolValues = new int[symbols.Length];
        }

        if (bypassDefaultInstantWinParsing)
        {
            hasInstantWin = play.ContainsKey("prizes");
            if (hasInstantWin)
                winlinesData = ParsePrizes(play["prizes"], symbols);
        }
        else
        {
            ParseInstantWin(play);
        }

        ParseFreeplaysValues(play);
    }

    /// <summary>
    /// A play with prizes or a bonus is an instant win: its winlines and bonus are read.
    /// </summary>
    protected virtual void ParseInstantWin(Dictionary<string, object> play)
    {
        hasInstantWin = (play.ContainsKey("prizes") && (play["prizes"] as List<object>)?.Count > 0) || (play.ContainsKey("bonus") && ParseBonus(play["bonus"]) > 0);
        if (!hasInstantWin) return;

        if (play.ContainsKey("prizes"))
            winlinesData = ParsePrizes(play["prizes"], symbols);
        if (play.ContainsKey("bonus"))
        {
            bonusIndex = ParseBonus(play["bonus"]);
            bonusName = play["bonus"].ToString();
        }
    }

    /// <summary>
    /// Play features beside symbols and prizes; the base reads none.
    /// </summary>
    protected virtual void ParseAdditionalPlayFeatures(Dictionary<string, object> play)
    {
    }

    /// <summary>
    /// The gameplay features: a "collectable_event" with its "collectable_coordinates" ([reel,
    /// symbol] pairs) marks collectables. customSymbolOrder tells that the features reorder the
    /// symbols.
    /// </summary>
    protected virtual void ParseAdditionalGameplayFeatures(Dictionary<string, object> gamePlay, ref bool customSymbolOrder)
    {
        if (gamePlay.TryGetValue("collectable_event", out object collectable) && collectable is Dictionary<string, object> collectableEvent)
        {
            hasCollectable = true;
            var coords = collectableEvent.TryGetValue("collectable_coordinates", out object list) ? ParseSubstituteCoordinates(list as List<object>) : new List<(int, int)>();
            collectablesData = new CollectablesData { coordsList = coords.Select(c => new Vector2Int(c.Item1, c.Item2)).ToList() };
        }
    }

    /// <summary>
    /// Free plays: "freeplays" holds one {"play": ...} per free play, each read into its own grid
    /// data; "freeplays_initial_count" in the gameplay is the count first awarded.
    /// </summary>
    protected virtual void ParseFreeplaysValues(Dictionary<string, object> play)
    {
        if (!play.ContainsKey("freeplays")) return;

        var plays = (List<object>)play["freeplays"];
        freeplaysData = new FreeplaysData
        {
            plays = CreateFreeplaysPlaysGridData(plays.Count),
            resetValues = new int[plays.Count],
            bounds = new Vector2Int[plays.Count],
            multipliers = new int[plays.Count],
        };
        if (gameplayRawData != null && gameplayRawData.ContainsKey("freeplays_initial_count"))
            freeplaysData.initialPlays = ParseToInt(gameplayRawData["freeplays_initial_count"]);

        for (int i = 0; i < plays.Count; i++)
        {
            var freeplay = (Dictionary<string, object>)((Dictionary<string, object>)plays[i])["play"];
            AbstractGridData gridDataPlay = freeplaysData.plays[i];
            SetFreePlaysValues(gridDataPlay, freeplay);
            gridDataPlay.totalPrize = gridDataPlay.winlinesData.Sum(w => w.prize);
            freeplaysData.bounds[i] = gridDataPlay.bounds;
            freeplaysData.multipliers[i] = 1;
        }
    }

    protected virtual void SetFreePlaysValues(AbstractGridData gridDataPlay, Dictionary<string, object> fpPlay)
    {
        gridDataPlay.SetPlayValues(fpPlay, true, true);
    }

    /// <summary>
    /// The empty grid data of each free play, of the game's own kind.
    /// </summary>
    protected virtual AbstractGridData[] CreateFreeplaysPlaysGridData(int plays)
    {
        return Enumerable.Range(0, plays).Select(i => new AbstractGridData()).ToArray();
    }

    /// <summary>
    /// The prizes as winlines: each pays its slots (ParseSymbolIndexes), its symbol is the ticket's
    /// "symbol" or that of its first slot, its direction the step from its first to its second slot.
    /// </summary>
    protected virtual WinlineData[] ParsePrizes(object serialized, SymbolType[] symbols)
    {
        var prizes = (List<object>)serialized;
        var result = new WinlineData[prizes.Count];
        for (int i = 0; i < prizes.Count; i++)
        {
            var prize = (Dictionary<string, object>)prizes[i];
            var winline = new WinlineData
            {
                slotIndexes = prize.ContainsKey("symbols") ? ParseSymbolIndexes(prize["symbols"]) : new List<int>(),
                prize = prize.ContainsKey("prize") ? ParseToInt(prize["prize"]) : 0,
                paytable = prize.ContainsKey("paytable") ? ParseToInt(prize["paytable"]) : 0,
                line = prize.ContainsKey("line") ? ParseToInt(prize["line"]) : i,
                kind = prize.ContainsKey("kind") ? prize["kind"].ToString() : "line",
            };
            if (prize.ContainsKey("symbol"))
                winline.symbol = SymbolTypeMapper.GetTypeFromName(prize["symbol"].ToString());
            else if (winline.slotIndexes.Count > 0 && winline.slotIndexes[0] < symbols.Length)
                winline.symbol = symbols[winline.slotIndexes[0]];
            if (winline.slotIndexes.Count > 1)
            {
                Vector2Int first = GetCoords(winline.slotIndexes[0]);
                Vector2Int second = GetCoords(winline.slotIndexes[1]);
                winline.direction = new Vector2Int(Math.Sign(second.x - first.x), Math.Sign(second.y - first.y));
            }
            if (paytableValues != null)
                ParseWinlineDataGroupType(paytableValues, symbols, ref winline);
            result[i] = winline;
        }
        return result;
    }

    /// <summary>
    /// The slots a prize flags: one list per column, a flag per row; in column order.
    /// </summary>
    protected virtual List<int> ParseSymbolIndexes(object serialized)
    {
        var columns = (List<object>)serialized;
        var result = new List<int>();
        for (int x = 0; x < columns.Count; x++)
        {
            var rows = (List<object>)columns[x];
            for (int y = 0; y < rows.Count; y++)
                if (ParseToBool(rows[y]))
                    result.Add(x + y * columns.Count);
        }
        return result;
    }

    /// <summary>
    /// Lets a game map a winline's symbol to its paytable group; the base keeps it.
    /// </summary>
    protected virtual void ParseWinlineDataGroupType(PaytableValues paytableValues, SymbolType[] symbols, ref WinlineData winlineData)
    {
    }

    /// <summary>
    /// For each scatter symbol on the grid, the first slot holding it in each column, left to
    /// right; two columns start an expectation, which waits on the columns after them.
    /// </summary>
    protected virtual ExpectationData[] GetScatterExpectations_Vertical(List<SymbolType> removedSymbols)
    {
        const int minimumExpectations = 2;
        var result = new List<ExpectationData>();
        List<SymbolType> scatterSymbols = GetScatterExpectationsSymbols();
        if (removedSymbols != null)
            scatterSymbols.RemoveAll(removedSymbols.Contains);

        foreach (SymbolType symbol in scatterSymbols)
        {
            var indexes = new List<int>();
            for (int x = 0; x < bounds.x; x++)
                for (int y = 0; y < bounds.y; y++)
                    if (symbols[GetIndex(new Vector2Int(x, y))] == symbol)
                    {
                        indexes.Add(GetIndex(new Vector2Int(x, y)));
                        break;
                    }
            if (indexes.Count < minimumExpectations) continue;
            ManageExpectationIndexes(ref indexes, minimumExpectations, symbol);
            result.Add(CreateScatterExpectationData(indexes, symbol, indexes.Count > minimumExpectations));
        }
        FilterExpectationOutput(result);
        return result.ToArray();
    }

    /// <summary>
    /// Each expectation symbol that the grid holds at least twice, in reveal order.
    /// </summary>
    protected virtual ExpectationData[] GetTopSymbolsExpectations(List<SymbolType> expectationSymbols)
    {
        var result = new List<ExpectationData>();
        foreach (SymbolType symbol in expectationSymbols.Distinct())
        {
            var indexes = Enumerable.Range(0, symbols.Length).Where(i => symbols[i] == symbol).ToList();
            if (indexes.Count < 2) continue;
            ManageExpectationIndexes(ref indexes, 2, symbol);
            result.Add(new ExpectationData { symbol = symbol, slotIndexes = indexes.ToArray(), success = indexes.Count > 2 });
        }
        return result.ToArray();
    }

    /// <summary>
    /// The bonus and scatter symbols the grid holds, in order of first slot.
    /// </summary>
    protected List<SymbolType> GetScatterExpectationsSymbols()
    {
        return symbols.Where(PulltabsUtility.IsBonusSymbol).Distinct().ToList();
    }

    /// <summary>
    /// Puts the indexes in reveal order: column by column (or row by row when the reveal is not by
    /// column), so the first minimumExpectations start the expectation for symbol.
    /// </summary>
    protected void ManageExpectationIndexes(ref List<int> indexes, int minimumExpectations, SymbolType symbol)
    {
        indexes = columnReveal
            ? indexes.OrderBy(i => GetCoords(i).x).ThenBy(i => GetCoords(i).y).ToList()
            : indexes.OrderBy(i => i).ToList();
    }

    protected ExpectationData CreateScatterExpectationData(List<int> indexes, SymbolType symbol, bool success)
    {
        return new ExpectationData { symbol = symbol, slotIndexes = indexes.ToArray(), scatterExpectation = true, success = success };
    }

    /// <summary>
    /// Keeps one expectation per symbol and none without slots.
    /// </summary>
    protected void FilterExpectationOutput(List<ExpectationData> expectations)
    {
        var seen = new HashSet<SymbolType>();
        expectations.RemoveAll(e => e.slotIndexes == null || e.slotIndexes.Length == 0 || !seen.Add(e.symbol));
    }

    /// <summary>
    /// [reel, symbol] pairs.
    /// </summary>
    protected List<(int, int)> ParseSubstituteCoordinates(List<object> coordinates)
    {
        var result = new List<(int, int)>();
        if (coordinates == null) return result;
        foreach (List<object> pair in coordinates)
            result.Add((ParseToInt(pair[0]), ParseToInt(pair[1])));
        return result;
    }

    public Vector2Int GetCoords(int index) => bounds.OneToBiDimensionalIterator(index);

    public int GetIndex(Vector2Int coords) => GridExtensions.BiToOneDimensionalIterator(bounds, coords.x, coords.y);

    /// <summary>
    /// The symbols: one list of names per column. The grid is as wide as the lists are many and
    /// as high as the first list is long.
    /// </summary>
    protected virtual void ParseSymbols(object serialized)
    {
        var columns = (List<object>)serialized;
        int rows = columns.Count == 0 ? 0 : ((List<object>)columns[0]).Count;
        bounds = new Vector2Int(columns.Count, rows);
        symbols = new SymbolType[columns.Count * rows];
        for (int x = 0; x < columns.Count; x++)
            for (int y = 0; y < rows; y++)
                symbols[GetIndex(new Vector2Int(x, y))] = SymbolTypeMapper.GetTypeFromName(((List<object>)columns[x])[y].ToString());
    }

    private int[] ParseGridValues(object serialized)
    {
        var columns = (List<object>)serialized;
        var values = new int[bounds.x * bounds.y];
        for (int x = 0; x < columns.Count && x < bounds.x; x++)
        {
            var rows = (List<object>)columns[x];
            for (int y = 0; y < rows.Count && y < bounds.y; y++)
                values[GetIndex(new Vector2Int(x, y))] = ParseToInt(rows[y]);
        }
        return values;
    }

    /// <summary>
    /// A bonus given by number (0 is none) or by name: the place (from 1) of the paytable's bonus
    /// of that feature key, else the number the name ends in ("bonus2"), else 1. Null, false, ""
    /// and "none" are no bonus.
    /// </summary>
    protected int ParseBonus(object serialized)
    {
        switch (serialized)
        {
            case null: return 0;
            case bool flag: return flag ? 1 : 0;
            case string name:
                if (name.Length == 0 || name.Equals("none", StringComparison.OrdinalIgnoreCase)) return 0;
                int feature = paytableValues?.BonusFlares == null ? -1 : Array.FindIndex(paytableValues.BonusFlares, f => f.featureKey == name);
                if (feature >= 0) return feature + 1;
                string digits = new string(name.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
                return digits.Length > 0 ? int.Parse(digits) : 1;
            default: return ParseToInt(serialized);
        }
    }

    protected int ParseToInt(object serialized)
    {
        if (serialized is string text)
            return (int)double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
        return Convert.ToInt32(serialized, System.Globalization.CultureInfo.InvariantCulture);
    }

    protected bool ParseToBool(object serialized)
    {
        switch (serialized)
        {
            case bool flag: return flag;
            case string text: return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            case null: return false;
            default: return Convert.ToDouble(serialized, System.Globalization.CultureInfo.InvariantCulture) != 0;
        }
    }

    protected int[] ParseIntArray(object serialized)
    {
        return ((List<object>)serialized).Select(ParseToInt).ToArray();
    }

    /// <summary>
    /// JSON as the games read it: objects as Dictionary&lt;string, object&gt;, arrays as
    /// List&lt;object&gt;, numbers as double, strings, bools and null.
    /// </summary>
    public static object ParseJson(string json)
    {
        return ToPlain(JToken.Parse(json));
    }

    private static object ToPlain(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
            case JTokenType.Array:
                return token.Select(ToPlain).ToList();
            case JTokenType.Integer:
            case JTokenType.Float:
                return token.Value<double>();
            case JTokenType.Boolean:
                return token.Value<bool>();
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            default:
                return token.ToString();
        }
    }
}
