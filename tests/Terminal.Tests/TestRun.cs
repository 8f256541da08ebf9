using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using com.telbeno.common.log;
using HardwareSimulator;
using Xunit;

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

        /// <summary>
        /// Opens the hardware simulator's window on a UI thread of its own, as its program runs it,
        /// with its settings in this run's folder; closing the window ends the thread.
        /// </summary>
        public static MainTabController OpenSimulator(out Thread ui)
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "simulator"));
            MainTabController form = null;
            ManualResetEventSlim shown = new ManualResetEventSlim();
            ui = new Thread(() =>
            {
                form = new MainTabController();
                form.Shown += (s, e) => shown.Set();
                System.Windows.Forms.Application.Run(form);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.Wait(30000), "simulator window not shown");
            return form;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Folder, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
