namespace Games.ZR._Scripts
{
    /// <summary>
    /// The bonuses' info panel: plays, total win and cash, as the shared info panel shows them.
    /// </summary>
    public class ZRInfoPanel : InfoPanelBase
    {
    }
}
