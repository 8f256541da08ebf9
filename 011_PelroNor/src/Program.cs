/*
 * Starts a game agent either as a Windows service or, with -debug, as a console application. It
 * also provides a helper that runs a command line on the interactive desktop under another
 * process's user token. Main reads the file version and the credentials path, then scans the
 * arguments: -install and -remove write and run a batch script, -password saves credentials, and
 * each of these returns before any agent starts. ProcessAsUser.Launch finds a process by name or
 * falls back to sihost, copies its token as a primary token, builds that user's environment block,
 * starts the command, then releases the block and the token. Program's public static fields hold
 * state and name strings that any class in the program can reach.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.ServiceProcess;
using Newtonsoft.Json;
using System.Threading;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;
using Microsoft.Win32.SafeHandles;
using static Pilot.Utilities.LogUtility;
using System.Diagnostics;
using log4net;
using log4net.Layout;
using log4net.Appender;
using Pilot.Utilities;
using static Pilot.Utilities.Hardware;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;

namespace PelroNor
{
    /// <summary>
    /// Plain holder for a user id and password pair, with public fields that are filled and read
    /// directly.
    /// </summary>
    public class Login
    {
        public string userid;
        public string password;
    }

    public class ProcessAsUser
    {
        #region Types
        #region Constants
        /// <summary>
        /// Win32 values passed to the imported calls below: show-window codes, token access rights,
        /// startup flags and the creation flag for a Unicode environment block.
        /// </summary>
        private const short SW_SHOW = 5;
        private const short SW_MINIMIZE = 6;
        private const UInt32 TOKEN_QUERY = 0x0008;
        private const UInt32 TOKEN_DUPLICATE = 0x0002;
        private const UInt32 TOKEN_ASSIGN_PRIMARY = 0x0001;
        private const Int32 GENERIC_ALL_ACCESS = 0x10000000;
        private const Int32 STARTF_USESHOWWINDOW = 0x00000001;
        private const Int32 STARTF_FORCEONFEEDBACK = 0x00000040;
        private const UInt32 CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        #endregion
        #endregion

        #region Imports
        /// <summary>
        /// Each import sets SetLastError, so after a false return the methods below can read the
        /// error code with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CreateProcessAsUser(
                      IntPtr hToken,
                      string lpApplicationName,
                      string lpCommandLine,
                      ref SECURITY_ATTRIBUTES lpProcessAttributes,
                      ref SECURITY_ATTRIBUTES lpThreadAttributes,
                      bool bInheritHandles,
                      UInt32 dwCreationFlags,
                      IntPtr lpEnvironment,
                      string lpCurrentDirectory,
                      ref STARTUPINFO lpStartupInfo,
                      out PROCESS_INFORMATION lpProcessInformation);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(
            IntPtr hExistingToken,
            uint dwDesiredAccess,
            ref SECURITY_ATTRIBUTES lpThreadAttributes,
            Int32 ImpersonationLevel,
            Int32 dwTokenType,
            ref IntPtr phNewToken);

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool OpenProcessToken(IntPtr ProcessHandle, UInt32 DesiredAccess, ref IntPtr TokenHandle);

        [DllImport("userenv.dll", SetLastError = true)]
        static extern bool CreateEnvironmentBlock(ref IntPtr lpEnvironment, IntPtr hToken, bool bInherit);

        [DllImport("userenv.dll", SetLastError = true)]
        static extern bool DestroyEnvironmentBlock(IntPtr lpEnvironment);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);
        #endregion

        #region Methods
        /// <summary>
        /// Starts cmdLine as the token's user and returns the API's success flag. The token must be
        /// a primary token, as GetPrimaryToken produces. envBlock may be IntPtr.Zero, in which case
        /// the new process takes the environment of the calling process.
        /// </summary>
        private static bool LaunchProcessAsUser(string cmdLine, IntPtr token, IntPtr envBlock)
        {
            bool result = false;

            PROCESS_INFORMATION pi = new PROCESS_INFORMATION();
            SECURITY_ATTRIBUTES saProcess = new SECURITY_ATTRIBUTES();
            SECURITY_ATTRIBUTES saThread = new SECURITY_ATTRIBUTES();
            saProcess.nLength = (uint)Marshal.SizeOf(saProcess);
            saThread.nLength = (uint)Marshal.SizeOf(saThread);

            STARTUPINFO si = new STARTUPINFO();
            si.cb = (uint)Marshal.SizeOf(si);
            // Targets the default desktop of the interactive window station, so the new process
            // shows on the user's screen and not on the service's own desktop.
            si.lpDesktop = @"WinSta0\Default";
            // STARTF_USESHOWWINDOW makes wShowWindow take effect, so the program starts minimized;
            // STARTF_FORCEONFEEDBACK shows the busy cursor while it starts.
            si.dwFlags = STARTF_USESHOWWINDOW|STARTF_FORCEONFEEDBACK;
            si.wShowWindow = SW_MINIMIZE;


            // Create a new process in the current user's logon session
            result = CreateProcessAsUser(token,        // client's access token
                null,              // file to execute
                cmdLine,     // command line
                ref saProcess,      // pointer to process SECURITY_ATTRIBUTES
                ref saThread,       // pointer to thread SECURITY_ATTRIBUTES
                false,              // handles are not inheritable
                CREATE_UNICODE_ENVIRONMENT,    // creation flags
                envBlock,           // pointer to new environment block 
                null,               // name of current directory 
                ref si,             // pointer to STARTUPINFO structure
                out pi                // receives information about new process
                );


            // On failure the Win32 error code goes only to debug output; the caller sees just
            // false.
            if (!result)
            {
                int error = Marshal.GetLastWin32Error();
                string message = String.Format("CreateProcessAsUser Error: {0}", error);
                Debug.WriteLine(message);
            }

            return result;
        }

        /// <summary>
        /// Returns a primary token copied from the given process's token, or IntPtr.Zero if opening
        /// or duplicating fails. An unknown process id rethrows ArgumentException, which then
        /// leaves Launch as well. The caller owns the returned handle and must close it, as Launch
        /// does.
        /// </summary>
        private static IntPtr GetPrimaryToken(int processId)
        {
            IntPtr token = IntPtr.Zero;
            IntPtr primaryToken = IntPtr.Zero;
            bool retVal = false;
            Process p = null;

            try
            {
                p = Process.GetProcessById(processId);
            }
            catch (ArgumentException)
            {
                string details = String.Format("ProcessID {0} Not Available", processId);
                Debug.WriteLine(details);
                throw;
            }

            //Gets the process token
            retVal = OpenProcessToken(p.Handle, TOKEN_DUPLICATE, ref token);
            // Only TOKEN_DUPLICATE is requested when opening, which is enough to duplicate the
            // token. The copy is then given assign-primary, duplicate and query rights so that
            // CreateProcessAsUser can use it.
            if (retVal == true)
            {
                SECURITY_ATTRIBUTES sa = new SECURITY_ATTRIBUTES();
                sa.nLength = (uint)Marshal.SizeOf(sa);

                //Duplicate the process token as a Primary token
                retVal = DuplicateTokenEx(
                    token,
                    TOKEN_ASSIGN_PRIMARY | TOKEN_DUPLICATE | TOKEN_QUERY,
                    ref sa,
                    (int)SECURITY_IMPERSONATION_LEVEL.SecurityIdentification,
                    (int)TOKEN_TYPE.TokenPrimary,
                    ref primaryToken);

                //Close the Token that was previously opened.
                CloseHandle(token);
                // The original token handle is already closed at this point, whether or not
                // duplication succeeded, so only primaryToken remains to be released.
                if (retVal == false)
                {
                    string message = string.Format("DuplicateTokenEx Error: {0}", Marshal.GetLastWin32Error());
                    Debug.WriteLine(message);
                }
            }
            else
            {
                string message = string.Format("OpenProcessToken Error: {0}", Marshal.GetLastWin32Error());
                Debug.WriteLine(message);
            }

            //We'll Close this token after it is used.
            return primaryToken;
        }

        /// <summary>
        /// Builds the environment variables for the token's user; passing false for bInherit keeps
        /// this process's own variables out of the block. It returns IntPtr.Zero on failure, and
        /// Launch passes that value on unchanged.
        /// </summary>
        private static IntPtr GetEnvironmentBlock(IntPtr token)
        {
            IntPtr envBlock = IntPtr.Zero;
            bool retVal = CreateEnvironmentBlock(ref envBlock, token, false);
            if (retVal == false)
            {
                //Environment Block, things like common paths to My Documents etc.
                //Will not be created if "False"
                //It should not adversley affect CreateProcessAsUser.

                string message = string.Format("CreateEnvironmentBlock Error: {0}", Marshal.GetLastWin32Error());
                Debug.WriteLine(message);
            }
            return envBlock;
        }

        /// <summary>
        /// Returns true only if the process was created. app_name is a process name without
        /// extension, as Process.GetProcessesByName expects. The first match is used, otherwise the
        /// first sihost process. sessionId actually holds that process's id, and stays -1 when
        /// neither is found.
        /// </summary>
        public static bool Launch(string appCmdLine, string app_name)
        {
            bool result = false;
            Process[] sihostProc = Process.GetProcessesByName(app_name);
            int sessionId = -1;

            if (sihostProc.Length > 0)
            {
                sessionId = sihostProc[0].Id;
            }
            else
            {
                //fall back to the SIHOST process
                sihostProc = Process.GetProcessesByName("sihost");
                if (sihostProc.Length > 0)
                {
                    string log = string.Format("[{0}]Falling back to user from sihost. ", Process.GetCurrentProcess().MainModule.ModuleName);
                    LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, log, "Information");
                    sessionId = sihostProc[0].Id;
                }
            }

            // Ids of -1, 0 and 1 skip the launch entirely and return false.
            if (sessionId > 1)
            {
                IntPtr token = GetPrimaryToken(sessionId);
                if (token != IntPtr.Zero)
                {
                    IntPtr envBlock = GetEnvironmentBlock(token);
                    result = LaunchProcessAsUser(appCmdLine, token, envBlock);
                    // The block and the token are both released once CreateProcessAsUser returns,
                    // whether it succeeded or not.
                    if (envBlock != IntPtr.Zero)
                        DestroyEnvironmentBlock(envBlock);

                    CloseHandle(token);
                }
            }

            return result;
        }
        #endregion
    }

    /// <summary>
    /// Entry point, plus public static fields that act as process-wide state.
    /// </summary>
    class Program
    {
        static public DateTime ConfigRespTime;

        /// <summary>
        /// Overwritten at the start of Main with the executable's file version.
        /// </summary>
        static public string agent_version = "Not Set";
        static public Process running_game_instance = null;

        static public bool isService = false;
        static public string server = null;
        static public string deviceid = null;
        static public string lastdeviceid = null;
        static public string alias = null;
        static public string serial = null;
        static public string version = null;
        static public string app_name = null;
        static public string app_exe = null;
        static public string app_loc = null;
        static public string app_dir = null;
        static public string agent_app_name = null;

        static public string sd_refresh_rate = "720"; //Defaults to 12 hours = 720 minutes

        static public int? id_site = null;
        /// <summary>
        /// Main reads the credentials file path from this same registry path, but through its own
        /// literal and not through this field.
        /// </summary>
        static public string baseRegistryKey = @"SOFTWARE\Pilot Games";

        static public string serialkeyname = "Serial Number";
        static public string deviceidkeyname = "Device ID";
        static public string lastdeviceidkeyname = "Last Device ID";
        static public string aliaskeyname = "Alias";
        static public string serverkeyname = "Server";
        static public string versionname = "Version";
        static public string appname = "AppName";
        static public string appexe = "AppExe";
        static public string app_clear_ram = "ClearRAM";
        static public string app_ram_cleared = "RAMCleared";
        static public string serial_reset = "SerialReset";
        static public string apploc = "AppLocation";
        static public string appdir = "AppDirectory";

        static public bool receivedStopCommand = false;
        static public string upgrade = "UpgradeInProgress";
        static public string sdresponsekeyname = "Last SD Response";
        static public string writeStartBat = "WriteStartBat";
        static public string writeDPI = "WriteDPI";
        static public string windowsUpdates = "WindowsUpdates";
        static public string cabTesterkeyname = "Allow Cabinet Tester";
        static public string serialErrorkeyname = "Last Serial Number Error";
        static public string sdRefreshkeyname = "Site Director Refresh Rate";
        static public string statuskeyname = "Device Status";
        /// <summary>
        /// credentials_file is replaced in Main by a registry value, with this same path as the
        /// default.
        /// </summary>
        static public string site_director_cfg = @"c:\pilotgames\site_director.cfg";
        static public string credentials_file = @"c:\pilotgames\credentials.dat";
        static public string locationkeyname = "Location";
        static public string autoEnrollkeyname = "Auto Enroll";
        static public string lastMacAddresskeyname = "Last MAC Address";

        //default URI for site director to use if none is located in the registry
        static public string SDURIHTTPS = "https://sitedirector-dev.example:443";
        static public string SDURIHTTP = "http://sitedirector-dev.example:10111";
        static public string siteDirectorHTTPSkeyname = "Site Director HTTPS";
        static public string siteDirectorHTTPkeyname = "Site Director HTTP";
       
        static public bool receivedDisableWindowsUpdates = false;
        static public bool receivedEnableWindowsUpdates = false;

        static public SDConfigResponse cfgResp = null;

        static public WebUser wuMFR = new WebUser();
        static public WebUser wuDist = new WebUser();
        static public bool mustRotateKey = true;

        /// <summary>
        /// Arguments are compared exactly and case-sensitively. -debug only sets a flag and the
        /// loop continues. -install, -remove and -password act on their first occurrence and return
        /// at once, so no agent starts and later arguments are ignored.
        /// </summary>
        static void Main(string[] args)
        { 
            Assembly assemblyInfo = Assembly.GetExecutingAssembly();
            FileVersionInfo ourVersion = FileVersionInfo.GetVersionInfo(assemblyInfo.Location);

            agent_version = ourVersion.FileVersion;

            // The registry value "Credentials File" overrides the default path. Reading it before
            // the argument loop means -password writes to the overridden path.
            credentials_file = Utilities.getRegistryEntry(@"SOFTWARE\Pilot Games", "Credentials File", @"c:\pilotgames\credentials.dat");

            bool debug = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-debug")
                    debug = true;


                if (args[i] == "-install")
                {
                    isService = false;
                    string script = @"c:\pilotgames\InstallGameAgentService.bat";
                    // The script is written to disk first and then started.
                    Utilities.writeInstallBat(script);
                    Utilities.startApp(script);
                    return;
                }

                if (args[i] == "-remove")
                {
                    isService = false;
                    string script = @"c:\pilotgames\RemoveGameAgentService.bat";
                    Utilities.writeUninstallBat(script);
                    Utilities.startApp(script);
                    return;
                }

                if (args[i] == "-password")
                {
                    // Expects the user name and the password as the next two arguments, as in
                    // -password <name> <secret>.
                    string theUsername = args[i + 1];
                    string thePassword = args[i + 2];
                    isService = false;
                    CredentialManager cm = new CredentialManager();
                    cm.SaveCredentials(theUsername,thePassword,credentials_file);
                    return;
                }
            }
            
            if (debug)
            {
                string log = "";
                log = string.Format("[{0}]Starting as an Application. Version ({1}) ", Process.GetCurrentProcess().MainModule.ModuleName, agent_version);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, log, "Information");

                // In debug mode the service class is started directly, without going through the
                // service control manager.
                GameAgentService myServ = new GameAgentService();
                myServ.StartApplication();

                // Keeps the process alive after StartApplication returns; the loop has no exit, so
                // the process runs until it is killed.
                while (true)
                {
                    Thread.Sleep(100);
                }
            }
            else
            {
                string log = "";
                log = string.Format("[{0}]Starting as a Service. Version ({1}) ", Process.GetCurrentProcess().MainModule.ModuleName, agent_version);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, log, "Information");

                // Flushes pending trace output before ServiceBase.Run, which blocks until the
                // service stops.
                System.Diagnostics.Trace.Flush();
                ServiceBase[] ServicesToRun = new ServiceBase[] { new GameAgentService() };
                ServiceBase.Run(ServicesToRun);
            }
        }
    }
}
