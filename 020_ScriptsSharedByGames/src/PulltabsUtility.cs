using System;
using System.Globalization;
using Newtonsoft.Json;

/// <summary>
/// Money as the screens show it, and tickets read from the server's JSON.
/// </summary>
public static class PulltabsUtility
{
    private static readonly NumberFormatInfo Reais = new NumberFormatInfo { NumberGroupSeparator = ".", NumberDecimalSeparator = "," };

    /// <summary>
    /// Cents as reais: 123456 gives "R$ 1.234,56", 0 gives "R$ 0,00", -150 gives "-R$ 1,50".
    /// hideDecimals leaves out ",00"; an amount with cents keeps them.
    /// </summary>
    public static string FormatCash(this int cents, bool hideDecimals = false)
    {
        long amount = Math.Abs((long)cents);
        string text = (amount / 100).ToString("#,0", Reais);
        if (!hideDecimals || amount % 100 != 0)
            text += Reais.NumberDecimalSeparator + (amount % 100).ToString("00");
        return (cents < 0 ? "-" : "") + "R$ " + text;
    }

    /// <summary>
    /// ignoreErrors skips a member that doesn't fit its type (it keeps its default) instead of
    /// failing the whole ticket. Members the type doesn't have are always skipped.
    /// </summary>
    public static T Deserialize<T>(string json, bool ignoreErrors = false)
    {
        JsonSerializerSettings settings = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore };
        if (ignoreErrors)
            settings.Error = (sender, args) => args.ErrorContext.Handled = true;
        return JsonConvert.DeserializeObject<T>(json, settings);
    }

    /// <summary>
    /// Bonus and scatter symbols, in any of the spellings: BONUS, Bonus2, H_Bonus3, SC_BONUS,
    /// CoinBonus, SCATTER...
    /// </summary>
    public static bool IsBonusSymbol(SymbolType symbol)
    {
        string name = symbol.ToString();
        return name.IndexOf("bonus", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("scatter", StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
