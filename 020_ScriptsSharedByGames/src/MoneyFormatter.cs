/// <summary>
/// Money for the bonus end pop-ups, which show it without the space after the currency sign.
/// </summary>
public static class MoneyFormatter
{
    /// <summary>
    /// 123456 gives "R$1.234,56".
    /// </summary>
    public static string formatWithoutSpace(int cents, bool hideDecimals = false)
    {
        return cents.FormatCash(hideDecimals).Replace("R$ ", "R$");
    }
}
