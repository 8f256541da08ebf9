using System;
using System.IO;
using System.Runtime.CompilerServices;
using com.telbeno.common.log;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Terminal.Tests
{
    /// <summary>
    /// The folder of this test run. Mono's registry and the logs go there before anything
    /// touches them.
    /// </summary>
    internal static class TestRun
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "Terminal.Tests", Guid.NewGuid().ToString("N"));
        public static readonly string RegistryFolder = Path.Combine(Folder, "registry");

        [ModuleInitializer]
        internal static void Start()
        {
            Directory.CreateDirectory(RegistryFolder);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Folder);
            HydraLogger.configure(Path.Combine(Folder, "logs"), "tests");
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
