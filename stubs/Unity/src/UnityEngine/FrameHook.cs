// Stands in for the Unity engine: the per-frame step of the parts it runs itself (tweens, directors), hung on the frame loop as a hidden object.
using System;

namespace UnityEngine
{
    internal sealed class FrameHook : MonoBehaviour
    {
        private static FrameHook instance;
        private static event Action frame;

        /// <summary>
        /// Calls step once each frame from the next on, until Remove.
        /// </summary>
        internal static void Add(Action step)
        {
            if (instance == null || instance.destroyed)
                instance = new GameObject("[FrameHook]").AddComponent<FrameHook>();
            frame -= step;
            frame += step;
        }

        internal static void Remove(Action step)
        {
            frame -= step;
        }

        private void Update()
        {
            frame?.Invoke();
        }
    }
}
