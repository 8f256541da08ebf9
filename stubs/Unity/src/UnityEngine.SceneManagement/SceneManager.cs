// Stands in for the engine's scene manager: the build's scenes (Scene.Register) loaded and unloaded by name.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>
    /// A scene loads beside those loaded already (as Additive), at once: the operation is done
    /// when the call returns and its scripts have woken. Unloading destroys the scene's root.
    /// </summary>
    public static class SceneManager
    {
        private static readonly Dictionary<string, Component> loaded = new Dictionary<string, Component>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            Component root = Scene.LoadByName(sceneName);
            if (root == null)
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            else
                loaded[sceneName] = root;
            return new AsyncOperation();
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (loaded.TryGetValue(sceneName, out Component root))
            {
                loaded.Remove(sceneName);
                Object.Destroy(root.gameObject);
            }
            return new AsyncOperation();
        }
    }
}
