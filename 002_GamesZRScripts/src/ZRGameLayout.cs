namespace Games.ZR._Scripts
{
    /// <summary>
    /// The ZR game screen: the shared game layout, typed for the video-deck windows of this game.
    /// </summary>
    public class ZRGameLayout : GameLayout
    {
    }
}
