using System;

/// <summary>
/// Loads the games' scenes behind the load screen; OnLoadScreenFadeStartEvent tells that the load
/// screen starts to fade out over a loaded game.
/// </summary>
public static class SceneLoader
{
    public static event Action OnLoadScreenFadeStartEvent;
}
