// Stands in for the Unity engine: the application's settings, paths and quit event.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>
        /// The folder of the run that holds the application's files: UNITY_DATA_PATH when set,
        /// else ".run/unity" in the current directory.
        /// </summary>
        private static string RunFolder => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(Environment.CurrentDirectory, ".run", "unity");

        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                string path = Path.Combine(RunFolder, "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// The build's version, as the engine's player settings give it; a host may set it.
        /// </summary>
        public static string version { get; set; } = "1.0.0";

        public static string unityVersion => "stand-in";

        public static int targetFrameRate { get; set; } = -1;

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }
    }
}
