namespace Lobby
{
    /// <summary>
    /// Scroll container that displays games with "HOT" iconType in the middle panel.
    /// </summary>
    public sealed class LobbyHotGamesContainer : LobbyGenreScrollContainer
    {
    }
}
