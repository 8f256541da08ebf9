using System;
using System.Collections;
using Lobby;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the games' scenes behind the load screen; OnLoadScreenFadeStartEvent tells that the load
/// screen starts to fade out over a loaded game.
/// </summary>
public static class SceneLoader
{
    public static event Action OnLoadScreenFadeStartEvent;

    /// <summary>
    /// Loads the game's scene, named after the game, beside the lobby's, and waits for its
    /// controller to be ready (LoadScreenWait).
    /// </summary>
    public static IEnumerator LoadGame_Routine(LobbyGameData game, bool showLoadScreen)
    {
        yield return SceneManager.LoadSceneAsync(game.gameTitle, LoadSceneMode.Additive);
        if (AbstractGameController.Instance != null)
            yield return AbstractGameController.Instance.LoadScreenWait();
        if (showLoadScreen) OnLoadScreenFadeStartEvent?.Invoke();
    }
}
