using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using PelroNor;
using StandInServer;
using Xunit;

namespace PelroNor.Tests
{
    /// <summary>
    /// One agent run for the collection, as "-debug" starts it, against the stand-in server, with
    /// the registry, the working folder and the stand-in's certificate in a temporary folder. The
    /// cabinet app is a copy of sleep under a unique name, so kill-app touches nothing else.
    /// </summary>
    public class AgentFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pelronor-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string AppName = "pnt" + new Random().Next(100000, 999999);
        public readonly Server Server;
        public readonly AgentRoutes Routes;
        private readonly GameAgentService agent;

        public AgentFixture()
        {
            Directory.CreateDirectory(Dir);
            // Before the registry is first touched: Mono reads these when it first needs them.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
            Environment.CurrentDirectory = Dir;

            File.Copy("/bin/sleep", AppPath);
            string startScript = Path.Combine(Dir, "start.sh");
            File.WriteAllText(startScript, "#!/bin/sh\nexec \"" + AppPath + "\" 600\n");
            Process.Start("chmod", "+x \"" + AppPath + "\" \"" + startScript + "\"").WaitForExit();

            Server = new Server(FreePortPair());
            Routes = new AgentRoutes(Server) { PollWaitMilliseconds = 500 };
            Routes.SetProperty("cabinet.app.name", AppName);
            // The app's start script is the test's own; the agent must not write its .bat over it.
            Routes.SetProperty("cabinet.app.writeStartBat", "false");
            Server.Start();
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => cert.GetCertHashString() == Server.Certificate.GetCertHashString();

            Utilities.setRegistryEntry(Program.baseRegistryKey, Program.autoEnrollkeyname, "true");
            Utilities.setRegistryEntry(Program.baseRegistryKey, Program.siteDirectorHTTPSkeyname, "");
            Utilities.setRegistryEntry(Program.baseRegistryKey, Program.siteDirectorHTTPkeyname, Server.HttpAddress);
            Utilities.setRegistryEntry(Program.baseRegistryKey, Program.apploc, startScript);
            Utilities.setRegistryEntry(Program.baseRegistryKey, "Site Director Config", SiteDirectorFile);
            agent = new GameAgentService();
            agent.StartApplication();
        }

        public string AppPath { get { return Path.Combine(Dir, AppName); } }

        public string SiteDirectorFile { get { return Path.Combine(Dir, "site_director.cfg"); } }

        /// <summary>
        /// Ids of the running copies of the app, read from /proc: Mono names a child it started
        /// through a script after the script, not after the program the script runs.
        /// </summary>
        public int[] AppIds()
        {
            return Directory.GetDirectories("/proc").Select(d => Path.GetFileName(d)).Where(d => d.All(char.IsDigit))
                .Where(d => { try { return File.ReadAllText("/proc/" + d + "/comm").Trim() == AppName; } catch (IOException) { return false; } })
                .Select(int.Parse).ToArray();
        }

        public string Setting(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Pilot Games"))
                return key?.GetValue(name) as string;
        }

        public static void WaitFor(Func<bool> condition, int seconds, string what)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "Timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        public void WaitForActive()
        {
            WaitFor(() => Setting("Device Status") == "Active" && Program.wuMFR.getCommToken() != null, 90, "activation");
        }

        private static int FreePortPair()
        {
            while (true)
            {
                TcpListener first = new TcpListener(IPAddress.Loopback, 0);
                first.Start();
                int port = ((IPEndPoint)first.LocalEndpoint).Port;
                try
                {
                    TcpListener second = new TcpListener(IPAddress.Loopback, port + 1);
                    second.Start();
                    second.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    first.Stop();
                }
            }
        }

        public void Dispose()
        {
            typeof(GameAgentService).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(agent, null);
            foreach (int id in AppIds())
                Process.GetProcessById(id).Kill();
            Server.Stop();
        }
    }

    [CollectionDefinition("Agent")]
    public class AgentCollection : ICollectionFixture<AgentFixture>
    {
    }
}
