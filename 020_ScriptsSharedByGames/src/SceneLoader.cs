using System;
using System.Collections;
using Lobby;

/// <summary>
/// Loads the games' scenes behind the load screen; OnLoadScreenFadeStartEvent tells that the load
/// screen starts to fade out over a loaded game.
/// </summary>
public static class SceneLoader
{
    public static event Action OnLoadScreenFadeStartEvent;

    /// <summary>
    /// The game whose scene was asked for last (the engine loads it).
    /// </summary>
    public static LobbyGameData RequestedGame { get; private set; }

    public static IEnumerator LoadGame_Routine(LobbyGameData game, bool showLoadScreen)
    {
        RequestedGame = game;
        if (showLoadScreen) OnLoadScreenFadeStartEvent?.Invoke();
        yield break;
    }
}
