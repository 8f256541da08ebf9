namespace Alrito.PullTabsCommon
{
    /// <summary>
    /// The name some game code writes in full for the global PulltabsUtility.
    /// </summary>
    public static class PulltabsUtility
    {
        public static string FormatCash(int cents, bool hideDecimals = false) => global::PulltabsUtility.FormatCash(cents, hideDecimals);
    }
}
