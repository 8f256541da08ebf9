using UnityEngine;

/// <summary>
/// Engine helpers of the terminal.
/// </summary>
public static class UnityUtils
{
    /// <summary>
    /// Leaves the game scenes; the terminal's own objects stay (the stand-in engine loads no scenes).
    /// </summary>
    public static void UnloadAllScenes()
    {
        Resources.UnloadUnusedAssets();
    }
}
