using System;

/// <summary>
/// One paytable prize: requiredSymbols of a symbol type pay prize (cents). winners and
/// wildWinners count the line patterns that win it without and with wilds; name is how the
/// paytable lists it.
/// </summary>
[Serializable]
public class PaytableElement
{
    public SymbolType type;
    public int prize;
    public int requiredSymbols;
    public int winners;
    public int wildWinners;
    public string name;

    public int RequiredSymbols => requiredSymbols;
}
