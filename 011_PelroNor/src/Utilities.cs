/*
 * Static helpers for a Windows agent that runs either as a service or as a desktop program and
 * manages the machine it sits on. They start, find and stop processes, and write batch scripts
 * that install, remove, start or redeploy software. They read and write HKLM values, toggle the
 * Windows Update services, report local IPv4 addresses and set the time zone. Most helpers draw on
 * shared state in Program, such as the loaded configuration response, the base registry key and
 * the value names kept under it. upgradeAgent and UpgradeCabinet chain the pieces in order:
 * download, write a deploy script, stop the running software, run the script, record the result.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Security.Principal;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Configuration;
using Microsoft.Win32;
using WUApiLib;
using System.ServiceProcess;
using System.Security.AccessControl;

using Pilot.Utilities;
using Newtonsoft.Json;
using System.Buffers.Text;
using static System.Net.Mime.MediaTypeNames;

namespace PelroNor
{
    /// <summary>
    /// Stateless static class. Nearly every method catches its own exceptions and logs them, so
    /// callers see a quiet return instead of an error; the registry helpers, the download helper
    /// and the upgrade sequence are the main exceptions that can still throw.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Launches a program and returns null on every path, so callers never get a Process handle
        /// and cannot wait on or kill what was started. The name passed to the launch helper is the
        /// configured shell's process name when that process is running, and "explorer" otherwise.
        /// </summary>
        public static Process startApp(string fileName)
        {
            try
            {
                string userName = "explorer";
                // Example: a Shell value of "C:\dir\myshell.exe" becomes "myshell"; if
                // GetProcessesByName finds a process of that name, userName switches from
                // "explorer" to "myshell".
                string name = getShellName();
                Process proc = findAppByName(name);
                if (proc != null) userName=name;

                string msg = string.Format("[{0}]Starting {1} as user from {2}. ", Process.GetCurrentProcess().MainModule.ModuleName, fileName, userName);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");

                // Program.isService picks the launch path. Under a service the work goes to
                // ProcessAsUser.Launch together with the chosen process name. As a desktop program
                // a plain Process.Start runs the file in the caller's own session.
                if (Program.isService)
                {
                    ProcessAsUser.Launch(fileName, userName);
                }
                else
                {
                    // A ProcessStartInfo built from a bare file name leaves all other settings at
                    // their defaults.
                    Process p = new Process();
                    p.StartInfo = new ProcessStartInfo(fileName);
                    p.Start();
                }
                return null;
            }
            catch (Exception ex)
            {
                // Every catch block in this class uses the same log pattern: the module name in
                // brackets, the method label, the exception message, and the inner exception's
                // message when one exists.
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]startApp Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]startApp Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                return null;

            }
        }

        /// <summary>
        /// Terminates at once, without giving the process a chance to save state. The process can
        /// exit between the HasExited check and Kill, which makes Kill throw. A Process that cannot
        /// be queried also throws. Both cases are caught here and only logged.
        /// </summary>
        public static void killApp(Process proc)
        {
            try
            {
                if (!proc.HasExited)
                    proc.Kill();
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]killApp Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]killApp Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
            }
        }

        /// <summary>
        /// Two-stage stop. CloseMainWindow sends a close request to the main window. The code then
        /// waits up to 30000 ms, that is 30 seconds, and force-kills the process if it is still
        /// alive.
        /// </summary>
        public static void killAppCleanly(Process proc)
        {
            try
            {
                if (!proc.HasExited)
                {
                    // The boolean result of CloseMainWindow is ignored. A process with no main
                    // window therefore still costs the full 30-second wait before killApp runs.
                    proc.CloseMainWindow();
                    // WaitForExit(30000) returns false on timeout, and only that case leads to the
                    // forced kill.
                    bool exited = proc.WaitForExit(30000);
                    if (!exited) killApp(proc);
                }
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]killApp Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]killApp Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
            }
        }

        /// <summary>
        /// Stops every process whose name matches appName; the name is given without the ".exe"
        /// extension, as GetProcessesByName expects. Matches are handled one after another, so
        /// three stubborn instances can block the caller for about 90 seconds. An empty result does
        /// nothing.
        /// </summary>
        public static void killAppByName(string appName)
        {
            try
            {
                Process[] myProcs = null;
                myProcs = Process.GetProcessesByName(appName);
                foreach (Process proc in myProcs)
                {
                    string msg = string.Format("[{0}]Killing {1}. ", Process.GetCurrentProcess().MainModule.ModuleName, appName);
                    LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");
                    // killAppCleanly catches its own errors, so one failing instance does not stop
                    // the loop from handling the rest.
                    killAppCleanly(proc);
                }
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]killAppByName Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]killAppByName Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
            }
        }

        /// <summary>
        /// Returns the first process with the given name, or null when there is none or the lookup
        /// throws. The loop body returns on its first pass. GetProcessesByName does not promise any
        /// order, so with several instances the one returned is arbitrary.
        /// </summary>
        public static Process findAppByName(string appName)
        {
            try
            {
                Process[] myProcs = null;
                myProcs = Process.GetProcessesByName(appName);
                foreach (Process proc in myProcs)
                {
                    return proc;
                }

            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]killAppByName Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]killAppByName Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
            return null;
		}

		/// <summary>
		/// Writes a two-line batch file that starts the configured app elevated in a borderless
		/// window of the given size. It reads "cabinet.app.dir" and "cabinet.app.exe" from
		/// Program.cfgResp. If that object is null, the NullReferenceException is logged and no
		/// file is written.
		/// </summary>
		public static void writeStartBat(string fileName, int width, int height)
		{
			try
			{
				string appdir = Program.cfgResp.config.getProperty("cabinet.app.dir");
				string appexe = Program.cfgResp.config.getProperty("cabinet.app.exe");
				Rectangle r = Screen.PrimaryScreen.Bounds;
				StringBuilder sb = new StringBuilder();
				// "cd /D" also switches drive, so the script works wherever it is started from.
				sb.AppendFormat("cd /D C:\\pilotgames\\{0}\r\n", appdir);
				// The placeholder order matters: {0} is width, {1} is height and {2} is the exe.
				// With width 1920 and height 1080 the command passes
				// '-screen-height','1080','-screen-width','1920'. Start-Process -Verb runas asks
				// Windows for elevation.
				sb.AppendFormat("powershell -command \"Start-Process {2} -Verb runas -ArgumentList '-screen-height', '{1}', '-screen-width','{0}', '-screen-fullscreen', '0', '-popupwindow'\"\r\n", width, height, appexe);
				// WriteAllText overwrites any earlier script at the same path.
				System.IO.File.WriteAllText(fileName, sb.ToString());
			}
			catch (Exception ex)
			{
				string strResult = "";
				if (ex.InnerException != null)
				{
					strResult = string.Format("[{0}]writeStartBat Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
				}
				else
				{
					strResult = string.Format("[{0}]writeStartBat Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
				}
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
			}
		}

		/// <summary>
		/// Same layout as writeStartBat, but the folder and executable are fixed and no window-size
		/// arguments are passed.
		/// </summary>
		public static void writeStartShellBat(string fileName)
		{
			try
			{
				string appdir = "game_agent";
				string appexe = "pilotshell.exe";
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("cd /D C:\\pilotgames\\{0}\r\n", appdir);
				sb.AppendFormat("powershell -command \"Start-Process {0} -Verb runas \"\r\n", appexe);
				System.IO.File.WriteAllText(fileName, sb.ToString());
			}
			catch (Exception ex)
			{
				string strResult = "";
				if (ex.InnerException != null)
				{
					strResult = string.Format("[{0}]writeStartShellBat Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
				}
				else
				{
					strResult = string.Format("[{0}]writeStartShellBat Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
				}
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
			}
		}


		/// <summary>
		/// Writes a script that registers the agent's executable as an auto-start Windows service
		/// named in the script. sc.exe requires the space after "binpath=" and "start=". The final
		/// pause keeps the console open so the sc.exe result can be read.
		/// </summary>
		public static void writeInstallBat(string fileName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("sc.exe create PelroNor binpath= \"c:\\pilotgames\\game_agent\\PelroNor.exe\" start= auto");
                sb.AppendLine("pause");
                System.IO.File.WriteAllText(fileName, sb.ToString());
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]writeInstallBat Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]writeInstallBat Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
        }

        /// <summary>
        /// Counterpart of writeInstallBat: deletes the same service name, then pauses so the output
        /// stays visible.
        /// </summary>
        public static void writeUninstallBat(string fileName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("sc.exe delete PelroNor");
                sb.AppendLine("pause");
                System.IO.File.WriteAllText(fileName, sb.ToString());
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]writeUninstallBat Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]writeUninstallBat Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
        }

        /// <summary>
        /// Builds the script that swaps in a new agent package. The package file name comes from
        /// the "gameagent.package.name" template, with %VERSION% replaced. Example: template
        /// "agent-%VERSION%.zip" with version "2.1" gives "agent-2.1.zip".
        /// </summary>
        public static void writeDeployAgentBat(string fileName, string version)
        {
            try
            {
                string gameagentpackage = Program.cfgResp.config.getProperty("gameagent.package.name");
                if (gameagentpackage != null && gameagentpackage.Length > 0)
                {
                    gameagentpackage = gameagentpackage.Replace("%VERSION%", version);
                }

                StringBuilder sb = new StringBuilder();
                // pushd with a root-relative path uses the current drive. popd at the end restores
                // the caller's directory.
                sb.AppendLine("pushd \\pilotgames");
                // The service binary lives in game_agent, as writeInstallBat shows. It must be
                // stopped before the del below can remove its files. For the same reason this
                // script has to run as its own process and not inside the service.
                sb.AppendLine("NET STOP PelroNor");
                // %1 is the script's first argument. upgradeAgent passes the version there, so
                // each run appends that version to agent_version.log.
                sb.AppendLine("echo %1 >> agent_version.log");
                // Waits 60 seconds after NET STOP before any file is touched.
                sb.AppendLine("timeout /t 60");
                // /Q deletes without asking, so the unattended run does not stall on a prompt.
                sb.AppendLine("del /Q game_agent\\*");
                sb.AppendFormat("copy downloads\\{0} game_agent\\. \r\n", gameagentpackage);
                sb.AppendLine("cd game_agent");
                // -Force lets Expand-Archive overwrite files that have the same names as entries
                // in the archive.
                sb.AppendFormat("PowerShell Expand-Archive -Force -Path \"{0}\" -DestinationPath \".\" \r\n", gameagentpackage);
                sb.AppendLine("NET START PelroNor");
                sb.AppendLine("popd"); //no pause as script can be called from another script that would not exepect the merge of the scripts
                System.IO.File.WriteAllText(fileName, sb.ToString());
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]writeDeployAgentBat Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]writeDeployAgentBat Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
        }

        /// <summary>
        /// Builds the script that replaces the game software folder. The previous copy is kept as
        /// "&lt;appdir&gt;.bak" for one generation. %VERSION% is filled two ways. The copy target
        /// uses the real version; the delete pattern uses "*". Example: "cab-%VERSION%.zip" and
        /// version "5" give a copy of "cab-5.zip" and a delete of "cab-*.zip", which clears older
        /// packages from the root.
        /// </summary>
        public static void writeDeployCabinetBat(string fileName, string version)
        {
            try
            {
                string urlfile = null;
                string delfile = null;
                string appdir = null;
                SDConfigResponse cfgResp = null;

                // When no configuration is loaded in memory, the config response is rebuilt from
                // JSON stored in the registry. This lets the script be written before
                // Program.cfgResp exists.
                if (Program.cfgResp != null)
                {
                    cfgResp = Program.cfgResp;
                }
                else
                {
                    string stemp = getRegistryEntry(Program.baseRegistryKey, Program.sdresponsekeyname, "");
                    // If the stored JSON is empty or unparsable, an exception reaches the catch
                    // below and no script is written. UpgradeCabinet detects this with its
                    // File.Exists check.
                    cfgResp = (SDConfigResponse)JsonConvert.DeserializeObject(stemp, typeof(SDConfigResponse));
                }

                urlfile = cfgResp.config.getProperty("cabinet.package.name");
                delfile = urlfile;
                appdir = cfgResp.config.getProperty("cabinet.app.dir");

                if (urlfile != null && urlfile.Length > 0)
                {
                    urlfile = urlfile.Replace("%VERSION%", version);
                }

                if (delfile != null && delfile.Length > 0)
                {
                    delfile = delfile.Replace("%VERSION%", "*");
                }


                StringBuilder sb = new StringBuilder();
                sb.AppendLine("pushd \\pilotgames");
                // Deletes packages left in the root by earlier runs, before the new package is
                // copied in.
                sb.AppendFormat("del /Q {0}\r\n", delfile);
                // The old backup is removed first, because move fails when the .bak target already
                // exists.
                sb.AppendFormat("rmdir /Q /S {0}.bak\r\n", appdir);
                sb.AppendLine("timeout /t 60");
                // The live folder becomes the backup, so Expand-Archive below extracts into a
                // place with no old files and needs no -Force.
                sb.AppendFormat("move {0} {0}.bak\r\n", appdir);
                sb.AppendFormat("copy downloads\\{0} .\r\n", urlfile);
                sb.AppendFormat("PowerShell Expand-Archive -Path \"{0}\" -DestinationPath \".\"\r\n", urlfile);
                // This errorlevel check covers the extraction step. Exit code 1 tells
                // UpgradeCabinet the deploy failed, and UpgradeCabinet then does not record the
                // version.
                sb.AppendLine("if errorlevel 1 (popd & exit /b 1)");
                sb.AppendLine("popd"); //no pause as script can be called from another script that would not exepect the merge of the scripts
                System.IO.File.WriteAllText(fileName, sb.ToString());
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]writeDeployCabinetBat Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]writeDeployCabinetBat Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
        }

        /// <summary>
        /// shutdown flags: -f closes running applications without prompting, -r restarts, and -t 5
        /// sets a five-second delay.
        /// </summary>
        public static void Restart()
        {
            StartShutDown("-f -r -t 5"); //restart
        }
        /// <summary>
        /// -l logs off the current user with no delay and without -f, so applications may still
        /// prompt.
        /// </summary>
        public static void LogOff()
        {
            StartShutDown("-l");
        }
        /// <summary>
        /// -s powers the machine off, again forced and after five seconds.
        /// </summary>
        public static void Shut()
        {
            StartShutDown("-f -s -t 5");
        }
        /// <summary>
        /// Runs shutdown through a hidden cmd window and returns at once. The exit code is never
        /// checked, so a refused shutdown goes unnoticed here.
        /// </summary>
        private static void StartShutDown(string param)
        {
            ProcessStartInfo proc = new ProcessStartInfo();
            proc.FileName = "cmd";
            proc.WindowStyle = ProcessWindowStyle.Hidden;
            proc.Arguments = "/C shutdown " + param;
            Process.Start(proc);
        }

        /// <summary>
        /// Enables automatic logon in the Winlogon key. A missing value counts as "0". The value is
        /// changed only when it reads exactly "0", so any other setting is left alone. Opening HKLM
        /// for writing needs administrative rights, and this method has no catch.
        /// </summary>
        public static void verifyAutoLogin()
        {
            string regEntry = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(regEntry, true))
            {
                string keyname = "AutoAdminLogon";
                string oldvalue = "0";
                object objValue = rk.GetValue(keyname);
                if (objValue != null)
                {
                    oldvalue = objValue.ToString();
                }
                if (oldvalue == "0")
                {
                    rk.SetValue(keyname, "1");
                    string msg = "Setting AutoAdminLogon to 1";
                    LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");
                }
            }
        }

        /// <summary>
        /// Returns the full Shell command from Winlogon, or "explorer.exe" when it is not set. The
        /// null default means getRegistryEntry writes nothing back.
        /// </summary>
        public static string getShell()
        {
            string regEntry = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
            string keyname = "Shell";
            string oldvalue = getRegistryEntry(regEntry, keyname, null);
            if (oldvalue == null) return "explorer.exe";
            return oldvalue;
        }

        /// <summary>
        /// Turns the Shell setting into a process name for GetProcessesByName. Example:
        /// "C:\apps\myshell.exe" becomes "myshell". A value without backslashes is used whole.
        /// Replace is case-sensitive, so an upper-case ".EXE" stays on the name.
        /// </summary>
        public static string getShellName()
        {
            string regEntry = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
            string keyname = "Shell";
            string oldvalue = getRegistryEntry(regEntry, keyname, null);
            if (oldvalue != null)
            {
                string test = string.Format("Shell from Registry {0}", oldvalue);
            }

            // When no Shell value exists, Windows uses Explorer, so "explorer" is the matching
            // process name.
            if (oldvalue == null) return "explorer";

            try
            {
                // Split on a non-null string does not throw, so the catch below is a fallback that
                // still returns "explorer".
                string[] strpath = oldvalue.Split('\\');
                string name = strpath[strpath.Length - 1];
                //remove extension
                return name.Replace(".exe", "");
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]Timer Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]Timer Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
            return "explorer";
        }

        /// <summary>
        /// HKLM read that writes the default back. An existing value is returned through ToString,
        /// so a DWORD comes back as decimal text. A missing value or key is created with a non-null
        /// default, which is then returned. A null default writes nothing and returns null. The key
        /// is opened writable even for reads, so callers need write access, and failures propagate
        /// because nothing is caught.
        /// </summary>
        public static string getRegistryEntry(string subKey, string keyname, string defaultValue)
        {

            string setingvalue = null;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(subKey,true);
            if (rk != null)
            {
                object objValue = rk.GetValue(keyname);
                if (objValue != null)
                {
                    setingvalue = objValue.ToString();
                }
                else
                {
                    if (defaultValue != null)
                    {
                        // SetValue with a string stores a string-typed value. Later reads return
                        // it unchanged; for example "true" stays "true".
                        rk.SetValue(keyname, defaultValue);
                    }                    
                    setingvalue = defaultValue;
                }
                rk.Close();
            }
            else
            {

                if (defaultValue != null)
                {
                    // A missing key is created only when there is a default to store. With a null
                    // default the method returns null without touching the registry.
                    rk = Registry.LocalMachine.CreateSubKey(subKey);
                    rk.SetValue(keyname, defaultValue);
                    rk.Close();
                }
                setingvalue = defaultValue;
            }

            return setingvalue;
        }

        /// <summary>
        /// Forces 100% display scaling for the account that runs this process, because
        /// Registry.CurrentUser is that account's own hive. LogPixels 96 means 96 DPI. The (int)
        /// casts throw when a value is stored as a string; the catch then logs it and skips the
        /// remaining steps.
        /// </summary>
        public static void  setDPI()
        {
            try { 
                int setvalue = 96;
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Control Panel\Desktop", true);
                if (rk != null)
                {
                    object objValue = rk.GetValue("LogPixels");
                    if (objValue != null)
                    {
                        setvalue = (int)objValue;                        
                    }

                    // The value is written only when it differs from 96, so repeated calls do not
                    // touch an already correct setting.
                    if (setvalue != 96)
                    {
                        rk.SetValue("LogPixels", 96);                        
                    }

                    objValue = rk.GetValue("Win8DPIScaling");
                    if (objValue != null)
                    {
                        setvalue = (int)objValue;
                    }

                    if (setvalue != 96)
                    {
                        rk.SetValue("Win8DPIScaling", 1);
                    }

                    // Close runs only on the normal path. The catch leaves the key for the
                    // finalizer.
                    rk.Close();
                }
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]setDPI Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]setDPI Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
        }

        /// <summary>
        /// Unconditional HKLM write that creates the key when needed; it returns nothing. Passing
        /// "" stores an empty string, which UpgradeCabinet uses to clear a flag. A null value makes
        /// SetValue throw. Nothing is caught, so access errors reach the caller.
        /// </summary>
        public static void setRegistryEntry(string subKey, string keyname, string defaultValue)
        {
            string setingvalue = null;
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(subKey, true);
            if (rk == null)
            {
                rk = Registry.LocalMachine.CreateSubKey(subKey);
            }

            rk.SetValue(keyname, defaultValue);
            setingvalue = defaultValue;
            rk.Close();
        }

        /// <summary>
        /// Grants the built-in Users group full control on an HKLM key and its subkeys, so
        /// processes without admin rights can read and write it. The key is created if it is
        /// missing. Only explicit rules are checked for an existing grant; inherited ones are
        /// excluded by the GetAccessRules arguments. Repeated calls therefore add the entry once,
        /// and an inherited grant still leads to an explicit one being added.
        /// </summary>
        public static void EnsureRegistryAcl(string subKey)
        {
            try
            {
                // Open or create the target key for read/write/ACL operations
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(
                    subKey,
                    RegistryKeyPermissionCheck.ReadWriteSubTree,
                    RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions
                );

                if (rk == null)
                {
                    // CreateSubKey's handle is closed and the key reopened with the same rights as
                    // the first attempt. Both paths then reach GetAccessControl and
                    // SetAccessControl through a handle that includes ChangePermissions.
                    rk = Registry.LocalMachine.CreateSubKey(subKey);
                    rk.Close();
                    rk = Registry.LocalMachine.OpenSubKey(
                        subKey,
                        RegistryKeyPermissionCheck.ReadWriteSubTree,
                        RegistryRights.QueryValues | RegistryRights.EnumerateSubKeys | RegistryRights.Notify | RegistryRights.ReadPermissions | RegistryRights.ChangePermissions
                    );
                }

                RegistrySecurity rs = rk.GetAccessControl();
                // The SID is built from a well-known type, so the group is found no matter what
                // language the Windows install uses.
                SecurityIdentifier usersSid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                RegistryAccessRule rule = new RegistryAccessRule(
                    usersSid,
                    RegistryRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    AccessControlType.Allow
                );

                // Check existing rules to avoid duplicate ACE
                var rules = rs.GetAccessRules(true, false, typeof(SecurityIdentifier));
                bool exists = false;
                foreach (RegistryAccessRule r in rules)
                {
                    // HasFlag(FullControl) is true only when every FullControl bit is present. A
                    // narrower existing grant does not count, and the full rule is added beside
                    // it.
                    if (r.IdentityReference.Equals(usersSid) &&
                        r.RegistryRights.HasFlag(RegistryRights.FullControl) &&
                        r.AccessControlType == AccessControlType.Allow)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    rs.AddAccessRule(rule);
                    // AddAccessRule changes only the in-memory security object. SetAccessControl
                    // is what writes it to the key.
                    rk.SetAccessControl(rs);
                    LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, string.Format("Granted Users full control on HKLM\\{0}", subKey), "Information");
                }

                rk.Close();
            }
            catch (Exception ex)
            {
                string strResult = ex.InnerException != null ?
                    string.Format("EnsureRegistryAcl Error: {0} - {1}", ex.Message, ex.InnerException.Message) :
                    string.Format("EnsureRegistryAcl Error: {0}", ex.Message);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
            }
        }

        /// <summary>
        /// Appends one fixed host mapping to the system hosts file and logs it. The check is a
        /// plain substring test on the address literal, so any occurrence anywhere in the file
        /// counts as present, including one in a comment. Writing the hosts file needs
        /// administrative rights, and read or write failures propagate.
        /// </summary>
        public static  void  addDNSEntry()
        {
            OperatingSystem os = Environment.OSVersion;

            // ... is it some version of linux/unix?
            string directory = "hosts";

            // ... or win32nt?
            if (os.Platform == PlatformID.Win32NT)
            {
                directory = @"system32\drivers\etc\hosts";
            }

            // build a full path to hosts file  
            string hfile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), directory);
            string nhost = "10.0.0.2    siteserver.gamesite.example";

            // The file actually read and appended to comes from SpecialFolder.System, which on
            // Windows is the system32 folder.
            string text = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"drivers/etc/hosts"), Encoding.UTF8);

            if (!text.Contains("10.0.0.2"))
            {
                using (StreamWriter w = File.AppendText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"drivers/etc/hosts")))
                {
                    // WriteLine adds a line break after the entry, so a second entry appended
                    // later starts on its own line.
                    w.WriteLine(nhost);
                    var msg = string.Format("Host DNS Entry added {0}", nhost);
                    LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");
                }
            }
        }

        /// <summary>
        /// Downloads a URL into the registry-configured download folder and keeps the file name
        /// found after the last '/'. The folder string is joined to the name without a separator,
        /// so it must end with a backslash. Example: ".../pkgs/cab-5.zip" becomes downloadLocation
        /// + "cab-5.zip". Any query string stays in the file name.
        /// </summary>
        public static bool getFile(WebUser wu, string httpFile)
        {

            //This function connects to the implied URL server and downloads a
            //file to the destination folder.
            string myServerUrl = httpFile;
            
            // The first call creates "download_location" with the default shown, and later reads
            // return whatever is stored there.
            var downloadLocation = getRegistryEntry(Program.baseRegistryKey, "download_location", @"c:\calsanors\downloads\");

            var myServer = myServerUrl;
            string[] strpath = myServer.Split('/');
            string myFile = strpath[strpath.Length - 1];
            var myDestPath = downloadLocation + myFile;

            string msg = string.Format("Downloading file {0} to {1}", myServer, myDestPath);
            LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");
            // wu.getFile's result is read through dynamic binding. If it lacks a status or message
            // member, a runtime binder exception propagates, because this method has no catch.
            dynamic result = wu.getFile(myServer, myDestPath);
            // Only the exact string "ok" counts as success. Any other status logs the returned
            // message and yields false.
            if (result.status == "ok")
            {
                msg = string.Format("Downloaded file {0} to {1}", myServer, myDestPath);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");
 
                return true;
            }
            else
            {
                string myMessage = "Could not download file {0} error {1}";
                string myReason = myServerUrl;
                string myAction = (string)result.message;
                msg = string.Format(myMessage, myReason, myAction);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Error");
                return false;
            }
        }

        /// <summary>
        /// Reconciles the Windows Update service with the desired flag stored in the registry. "0"
        /// means off, and "1" means on, which is also the default written on first read. The helper
        /// runs only on a mismatch with AutomaticUpdates.ServiceEnabled. Any other flag value does
        /// nothing.
        /// </summary>
        public static void checkWindowsUpdates()
        {
            var auto = new WUApiLib.AutomaticUpdates();
            var state = auto.ServiceEnabled;
            var autoUpdate = getRegistryEntry(Program.baseRegistryKey, Program.windowsUpdates, "1");
            if (autoUpdate == "0" && state == true)
            {
                stopWindowsUpdates();
            }
            else if (autoUpdate == "1" && state == false)
            {
                startWindowsUpdates();
            }
        }

        /// <summary>
        /// Stops and then disables the update service and its medic service, each in its own try so
        /// a failure on the first does not skip the second. newState is only text for the log
        /// lines. Start = 4 in a service's registry key is the "disabled" start type, so the
        /// service stays down after a reboot.
        /// </summary>
        public static void stopWindowsUpdates()
        {
            var newState = "";
            var autoUpdate = getRegistryEntry(Program.baseRegistryKey, Program.windowsUpdates, "1");
            if (autoUpdate == "1") newState = "Updates On";
            else newState = "Updates Off";
            
            var updateService = new ServiceController("wuauserv");
            try
            {
                if (updateService != null && updateService.Status == ServiceControllerStatus.Running)
                {
                    updateService.Stop();
                }
                // WaitForStatus has no timeout here. It blocks until the service reports Stopped,
                // however long that takes, including when it was in another state and no Stop was
                // sent.
                updateService.WaitForStatus(ServiceControllerStatus.Stopped);
                updateService.Close();
                var msg1 = string.Format("Windows Update Service has been stopped: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg1, "Information");

                // The service is stopped before its start type is changed. Disabling alone would
                // leave the running instance running.
                RegistryKey updateKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\wuauserv", true);
                updateKey.SetValue("Start", 4);

                msg1 = string.Format("Windows Update Service has been disabled: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg1, "Information");
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]stopWindowsUpdates Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]stopWindowsUpdates Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }

            // Same stop-wait-disable sequence for the medic service. Its errors are logged under
            // their own label.
            var medicService = new ServiceController("WaaSMedicSvc");
            try
            {
                if (medicService != null && medicService.Status == ServiceControllerStatus.Running)
                {
                    medicService.Stop();
                }
                medicService.WaitForStatus(ServiceControllerStatus.Stopped);
                medicService.Close();
                var msg2 = string.Format("Windows Update Medic Service has been stopped: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg2, "Information");

                RegistryKey medicKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\WaaSMedicSvc", true);
                medicKey.SetValue("Start", 4);

                msg2 = string.Format("Windows Update Medic Service has been disabled: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg2, "Information");
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]stopWindowsMedic Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]stopWindowsMedic Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
        }

        /// <summary>
        /// Re-enables both services. Each is first set to Start = 2, the automatic start type,
        /// because a disabled service cannot be started. A running service is then stopped and
        /// started again, so the call always ends in a fresh start.
        /// </summary>
        public static void startWindowsUpdates()
        {
            var newState = "";
            var autoUpdate = getRegistryEntry(Program.baseRegistryKey, Program.windowsUpdates, "1");
            if (autoUpdate == "1") newState = "Updates On";
            else newState = "Updates Off";

            var updateService = new ServiceController("wuauserv");
            try
            {
                RegistryKey updateKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\wuauserv", true);
                updateKey.SetValue("Start", 2);
                var msg1 = string.Format("Windows Update Service has been enabled: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg1, "Information");

                if (updateService != null && updateService.Status == ServiceControllerStatus.Running)
                {
                    updateService.Stop();
                }
                updateService.WaitForStatus(ServiceControllerStatus.Stopped);
                // Start returns without waiting for Running, and the log line below does not
                // confirm the service came up.
                updateService.Start();
                msg1 = string.Format("Windows Update Service has been started: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg1, "Information");
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]startWindowsUpdates Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]startWindowsUpdates Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }

            var medicService = new ServiceController("WaaSMedicSvc");
            try
            {
                // The medic service gets the same enable-then-restart sequence, in its own try
                // block.
                RegistryKey medicKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\WaaSMedicSvc", true);
                medicKey.SetValue("Start", 2);
                var msg2 = string.Format("Windows Update Medic Service has been enabled: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg2, "Information");

                if (medicService != null && medicService.Status == ServiceControllerStatus.Running)
                {
                    medicService.Stop();
                }
                medicService.WaitForStatus(ServiceControllerStatus.Stopped);
                medicService.Start();
                msg2 = string.Format("Windows Update Medic Service has been started: Last System Request {0}", newState);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg2, "Information");
            }
            catch (Exception ex)
            {
                string strResult = "";
                if (ex.InnerException != null)
                {
                    strResult = string.Format("[{0}]startWindowsMedic Error Exception ({1} - {2}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                }
                else
                {
                    strResult = string.Format("[{0}]startWindowsMedic Error Exception ({1}).", Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                }
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, strResult, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
            }
        }

        /// <summary>
        /// Returns the first IPv4 unicast address of the first operational interface of the given
        /// type, or "" when none matches. Example: with NetworkInterfaceType.Ethernet and one wired
        /// adapter that is up, the result is its IPv4 address, and IPv6 addresses are skipped.
        /// </summary>
        public static string getLocalIPv4(NetworkInterfaceType _type)
        {
            string output = "";
            foreach (NetworkInterface item in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (item.NetworkInterfaceType == _type && item.OperationalStatus == OperationalStatus.Up)
                {

					foreach (UnicastIPAddressInformation ip in item.GetIPProperties().UnicastAddresses)
					{
						if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							output = ip.Address.ToString();
							return output;
						}
					}
				}
			}
			return output;
		}

		/// <summary>
		/// Finds the address of the interface Windows would use for outbound traffic. Connecting a
		/// UDP socket sends no packets; it only makes the OS choose a route, and LocalEndPoint then
		/// shows that route's source address. The remote address and port only steer the route
		/// choice. Any failure, such as having no route, leaves the result "unknown".
		/// </summary>
		public static string getLocalIP()
        {
            string localIP = "unknown";
            try {
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.IP))
                {
                    socket.Connect("8.8.8.8", 65530);
                    var endPoint = socket.LocalEndPoint as IPEndPoint; 
                    localIP = endPoint.Address.ToString();
                }
            }
            catch (Exception ex)
            {
                ;
            }
            return localIP;
        }


        /// <summary>
        /// Agent self-upgrade. It downloads the package, writes the deploy script to the
        /// registry-configured path, then checks "allow_agent_upgrade". The script is written even
        /// when the check fails. Only the exact string "true" lets it go on to stop the shell
        /// process and start the script, with the version passed as %1.
        /// </summary>
        public static void upgradeAgent(WebUser wu, string URI, string version)
        {
            bool result = getFile(wu, URI);
            if (result)
            {
                var shell = Utilities.getShellName();
                var script = Utilities.getRegistryEntry(Program.baseRegistryKey, "upgrade_script", @"c:\calsanors\deployAgent.bat");
                Utilities.writeDeployAgentBat(script, version);
                if (Utilities.getRegistryEntry(Program.baseRegistryKey, "allow_agent_upgrade", "true") == "true")
                {
                    // The shell is stopped before the deploy script starts, and that script then
                    // stops the service and replaces the game_agent files.
                    Utilities.killAppByName(shell);
                    System.Diagnostics.Process.Start(script, version);
                    // Blocks this thread for 60 seconds while the script stops the service and
                    // swaps its files.
                    Thread.Sleep(60000); //wait for restart
                }
            }
            else
            {
                var msg = string.Format("Could not download file {0}", URI);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Error");
            }
        }

        /// <summary>
        /// Game software upgrade. The app is stopped, the script is rebuilt and run, and the
        /// version is stored only after the script exits with code 0. Any other exit code leaves
        /// the previous version recorded. The upgrade request flag is cleared first, so it stays
        /// empty even when a later step aborts.
        /// </summary>
        public static void UpgradeCabinet(string version)
        {
            string msg = string.Format("[{0}]Starting Game Software Upgrade {1}. ", Process.GetCurrentProcess().MainModule.ModuleName, version);
            LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");

            //reset registry
            Utilities.setRegistryEntry(Program.baseRegistryKey, Program.upgrade, "");

            // In the "devel" profile a simulator process is stopped too. killAppByName already
            // logs its own errors, so the extra try adds nothing on that path.
            Utilities.killAppByName(Program.app_name);
            if (Utilities.getRegistryEntry(@"SOFTWARE\Pilot Games\Game Terminal", "Profile", null) == "devel")
            {
                try
                {
                    Utilities.killAppByName("HardwareSimulator");
                }catch (Exception ex) { };
            }
            // Fixed 60-second pause between stopping the processes and running the deploy script.
            Thread.Sleep(60000); //wait to download and kill

            var script = Utilities.getRegistryEntry(Program.baseRegistryKey, "upgrade_game_script", @"c:\calsanors\deployCabinet.bat");
            // The old script is deleted first, because writeDeployCabinetBat swallows its own
            // errors. A file found afterwards can only come from this run, which the File.Exists
            // check depends on. File.Delete itself is not guarded, and its exceptions propagate.
            if (File.Exists(script)) File.Delete(script);
            Utilities.writeDeployCabinetBat(script, version);
            if (!File.Exists(script))
            {
                msg = string.Format("[{0}]Deploy script not written, Game Software Upgrade {1} aborted. ", Process.GetCurrentProcess().MainModule.ModuleName, version);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Error");
                return;
            }
            Process ps = System.Diagnostics.Process.Start(script);
            // WaitForExit has no timeout, so this call lasts as long as the script, including its
            // own 60-second pause.
            ps.WaitForExit();
            if (ps.ExitCode != 0)
            {
                msg = string.Format("[{0}]Deploy script failed ({1}), Game Software Upgrade {2} not recorded. ", Process.GetCurrentProcess().MainModule.ModuleName, ps.ExitCode, version);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Error");
                return;
            }

            //set last version upgraded
            Utilities.setRegistryEntry(Program.baseRegistryKey, Program.versionname, version);
            // Program.version is read back from the registry right after the write, so the
            // in-memory value matches what is stored.
            Program.version = Utilities.getRegistryEntry(Program.baseRegistryKey, Program.versionname, "notset");

            msg = string.Format("[{0}]Ending Game Software Upgrade {1}. ", Process.GetCurrentProcess().MainModule.ModuleName, version);
            LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Information");
        }

        /// <summary>
        /// Downloads the cabinet package for a version. It needs a non-empty "expand.version.url"
        /// and a "cabinet.package.name" that contains %VERSION%, and returns false otherwise.
        /// Example: base ".../pkgs" and name "cab-%VERSION%.zip" with version "5" give
        /// ".../pkgs/cab-5.zip". This is the same file name writeDeployCabinetBat copies.
        /// </summary>
        public static bool GetCabinetSoftware(WebUser wu, string version)
        {
            string fileUrl = Program.cfgResp.config.getProperty("expand.version.url");
            if (fileUrl == null || fileUrl.Length == 0)
            {
                string msg = string.Format("[{0}]UPgrade URI not set. ", Process.GetCurrentProcess().MainModule.ModuleName);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Error");
                return false;
            }

            // Ensures exactly one slash between the base URL and the file name when the configured
            // base lacks one.
            if (!fileUrl.EndsWith("/")) fileUrl = fileUrl + "/";
            var urlfile = Program.cfgResp.config.getProperty("cabinet.package.name");
            if (urlfile == null || urlfile.Length == 0 || !urlfile.Contains("%VERSION%"))
            {
                string msg = string.Format("[{0}]Cabinet Package Name invalid. {1}", Process.GetCurrentProcess().MainModule.ModuleName, urlfile);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Error");
                return false;
            }
            fileUrl = fileUrl + urlfile.Replace("%VERSION%", version);

			return getFile(wu, fileUrl);
        }

        /// <summary>
        /// Sets the Windows time zone from an IANA zone name compared case-insensitively, for
        /// example "america/phoenix" becomes "US Mountain Standard Time". Any name not listed,
        /// including zones outside the US, falls back to "Pacific Standard Time". A null argument
        /// does nothing.
        /// </summary>
        public static void setTimeZone(string timezone)
        {
            if (timezone != null)
            {
		        string windows_timezone = "Pacific Standard Time";
		        if (timezone.Equals("America/Chicago", StringComparison.OrdinalIgnoreCase) ||
		            timezone.Equals("America/Indiana/Knox", StringComparison.OrdinalIgnoreCase) ||
		            timezone.Equals("America/Indiana/Tell_City", StringComparison.OrdinalIgnoreCase) ||
		            timezone.Equals("America/Menominee", StringComparison.OrdinalIgnoreCase) ||
		            timezone.Equals("America/North_Dakota/Beulah", StringComparison.OrdinalIgnoreCase) ||
		            timezone.Equals("America/North_Dakota/Center", StringComparison.OrdinalIgnoreCase) ||
		            timezone.Equals("America/North_Dakota/New_Salem", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "Central Standard Time";
		        else if (timezone.Equals("America/Phoenix", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "US Mountain Standard Time";
		        else if (timezone.Equals("America/Denver", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Boise", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "Mountain Standard Time";
		        else if (timezone.Equals("America/New_York", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Detroit", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Indiana/Petersburg", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Indiana/Vincennes", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Indiana/Winamac", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Kentucky/Monticello", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Louisville", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Kentucky/Louisville", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "Eastern Standard Time";
		        else if (timezone.Equals("America/Indianapolis", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Indiana/Indianapolis", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Indiana/Marengo", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Indiana/Vevay", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "US Eastern Standard Time";
		        else if (timezone.Equals("America/Los_Angeles", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "Pacific Standard Time";
		        else if (timezone.Equals("America/Anchorage", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Juneau", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Metlakatla", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Nome", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Sitka", StringComparison.OrdinalIgnoreCase) ||
		                 timezone.Equals("America/Yakutat", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "Alaskan Standard Time";
		        else if (timezone.Equals("America/Adak", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "Aleutian Standard Time";
		        else if (timezone.Equals("Pacific/Honolulu", StringComparison.OrdinalIgnoreCase))
			        windows_timezone = "Hawaiian Standard Time";

		        // The Windows zone IDs contain spaces, so tzutil needs the ID in quotes after /s.
		        String arguments = String.Format("/s \"{0}\"", windows_timezone);

                try { 
			        System.Diagnostics.Process proc = new System.Diagnostics.Process();
			        proc.StartInfo = new System.Diagnostics.ProcessStartInfo("tzutil", arguments);
			        // tzutil is started and not awaited, and its exit code is never read. The
			        // catch only sees failures to start the tool, not a rejected zone ID.
			        proc.Start();
		        } catch (Exception ex) {
			        string msg = string.Format("Setting Time Zone error {0}", ex.Message);
			        LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, msg, "Error");
		        }
	        }
        }
    }

}
