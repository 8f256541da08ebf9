/*
 * Runs a Windows service that loads its settings from the registry at start and then drives all
 * work from a one-shot timer, whose handler re-arms itself at the end of each tick. Each tick
 * walks a fixed sequence: start the shell on the first tick, fill the serial number from a MAC
 * address when enabled, make sure a serial number and a device ID exist, fetch or refresh a JSON
 * config from a config server, act on reset and RAM-clear instructions, activate against a
 * manufacturer endpoint built from that config, then launch the cabinet application and send a
 * keep-alive. State is shared through static Program fields and registry values, and the config
 * must be loaded before the manufacturer URI can be built. A successful activation starts one
 * background worker, and OnStop stops it through that worker's running flag.
 */
using HttpUtils;
using Newtonsoft.Json;
using ramclear_lib;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Timers;
using System.Diagnostics;
using WUApiLib;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Diagnostics.Eventing.Reader;
using Pilot.Utilities;
using System.Web.WebPages;

namespace PelroNor
{
	class GameAgentService : ServiceBase
	{

		/// <summary>
		/// AutoReset is false, so the timer fires once per enable. Every return inside the tick
		/// sets Enabled again, and so does the end of the handler. The one exception is the early
		/// return when running is false, which ends the cycle.
		/// </summary>
		private System.Timers.Timer _Timer;
		public Thread asyncThread;
		/// <summary>
		/// Created by ThreadFunction on the background thread. OnStop clears its running flag, and
		/// only aborts the thread once this object exists.
		/// </summary>
		private SimAsyncThread myThreadClassObject;
		private bool running = true;
		/// <summary>
		/// Set false after the first tick, so the shell is only started once per process.
		/// </summary>
		private bool firstRun = true;
		/// <summary>
		/// Guards the start batch file write in StartCabinet to once per process. It is cleared
		/// even when nothing was written.
		/// </summary>
		private bool firstWrite = true;
		private bool firstWriteShell = true;
		/// <summary>
		/// Together with startCheckTime, this flips back to true once more than five minutes have
		/// passed since startCheckTime was recorded.
		/// </summary>
		private bool firstCheck = true;
		private DateTime startCheckTime;
		private System.ComponentModel.IContainer components = null;
		
		public GameAgentService()
		{
			InitializeComponent();
		}
		
		protected override void OnStart(string[] args)
		{
			// Set before the startup sequence, so it is in place before any registry reads or
			// timer ticks run.
			Program.isService = true;
			StartApplication();
		}

		protected override void OnStop()
		{
			// The flags are cleared first so the next tick and the worker loop see the stop
			// request. Only then is the worker thread aborted and interrupted.
			running = false;
			if (myThreadClassObject != null)
			{
				myThreadClassObject.running = false;
				if (asyncThread != null)
				{
					asyncThread.Abort();
					asyncThread.Interrupt();
				}
			}
		}

		/// <summary>
		/// Copies registry settings into Program fields, falling back to built-in defaults. It
		/// applies a pending cabinet upgrade and then starts the timer. Any exception is logged
		/// instead of rethrown, so an early failure leaves the timer unstarted.
		/// </summary>
		public void StartApplication() {
		
			try
			{
				Console.WriteLine("Entering StartApplication");
				// Sends Trace output to the console alongside the Console.WriteLine messages.
				TextWriterTraceListener writer = new TextWriterTraceListener(System.Console.Out);
				Trace.Listeners.Add(writer);
                // Runs before any read or write of this key, which the rest of the service does
                // constantly.
                Utilities.EnsureRegistryAcl("SOFTWARE\\Pilot Games");
                Program.app_name = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.appname, "Cabinet");
                Program.app_loc = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.apploc, "C:\\telbeno\\start.bat");
                // The value is in minutes and stays a string. The timer parses it with
                // Convert.ToInt32, so a non-numeric registry value throws inside the tick and is
                // logged there. The default of 720 means a refresh every 12 hours.
                Program.sd_refresh_rate = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.sdRefreshkeyname, "720");
                Program.site_director_cfg = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", "Site Director Config", "c:\\telbeno\\site_director.cfg");
				// The current Program value is passed as the default, so a registry value
				// overrides the built-in URI only when one is present.
				Program.SDURIHTTPS = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.siteDirectorHTTPSkeyname, Program.SDURIHTTPS);
				Program.SDURIHTTP = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.siteDirectorHTTPkeyname, Program.SDURIHTTP);

				// A non-empty value holds the version to install. The timer writes it after
				// cabinet software for an upgrade has been fetched successfully.
				string isUpgrade = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.upgrade, "");
				if (isUpgrade != "")
				{
					Console.WriteLine("Upgrading Cabinet");
					Utilities.UpgradeCabinet(isUpgrade);
				}
				// Module name of this running executable, later placed into ActivateData by
				// buildActivateData.
				Program.agent_app_name = Process.GetCurrentProcess().MainModule.ModuleName;

                // Either of these may be empty here. The timer fills a missing serial number or
                // device ID on later ticks.
                Program.deviceid = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.deviceidkeyname, "");
				
				Program.serial = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.serialkeyname, "");

				Console.WriteLine("Starting Timer");
				// The first tick comes one second after start.
				_Timer = new System.Timers.Timer(1000.0);
				_Timer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
				_Timer.AutoReset = false;
				_Timer.Enabled = true;
				_Timer.Start();  

			} 
			catch (Exception er) 
			{
				Debug.Print("Start Application Error");
				String iString = "";
				if (er.InnerException != null)
				{
					iString = String.Format("[{0}]Start Application Error Exception ({1} - {2}).",Process.GetCurrentProcess().MainModule.ModuleName, er.Message, er.InnerException.Message);
				}
				else
				{
					iString = String.Format("[{0}]Start Application Error Exception ({1}).",Process.GetCurrentProcess().MainModule.ModuleName, er.Message);
				}
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Error");
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, er.StackTrace.ToString(), "Error");
			}
		}
		/// <summary>
		/// Does nothing while the serial number is empty. It first requests
		/// /config/cab-{serial}.json, from the HTTPS base or from the HTTP base when HTTPS is
		/// empty. A 404 is detected only by the response text containing "(404) Not Found". In that
		/// case the first line of the site director file, trimmed, names the fallback: a first line
		/// of " lobby " gives /config/lobby.json. On success the config is parsed, time-stamped and
		/// mirrored into the registry. On failure Program.cfgResp keeps its previous value and
		/// ConfigRespTime is not updated, so the timer retries on its next tick.
		/// </summary>
		private static void getSDConfig()
		{
			if (Program.serial != "")
			{
				string query = String.Format("/config/cab-{0}.json", Program.serial);
				string sdURI = Program.SDURIHTTPS;
				if (sdURI == null || sdURI == "")
				{
					sdURI = Program.SDURIHTTP;
				}
				RestClient restClient = new RestClient(sdURI);
				string resp = restClient.MakeRequest(query);
				if (resp != null && resp.Contains("(404) Not Found"))
				{
					// fallback to site director cfg file
					try
					{
						// ReadLines throws when the file is missing, which the catch below turns
						// into a null response. An empty file gives null and is reported as a
						// missing configuration.
						string sdCfgName = System.IO.File.ReadLines(Program.site_director_cfg).FirstOrDefault()?.Trim();
						if (sdCfgName != null)
						{
							query = String.Format("/config/{0}.json", sdCfgName);
							resp = restClient.MakeRequest(query);
                            if (resp != null && resp.Contains("(404) Not Found"))
                            {
								Console.WriteLine("getSDConfig configuration not found: {0}", query);
                                resp = null;
                            }
                        }
                        else
						{
							Console.WriteLine("getSDConfig configuration is missing");	
							resp = null;
						}
					}
					catch (Exception e)
					{
						Console.WriteLine("getSDConfig error: {0}", e.Message);
						resp = null;
					}
                    
				}
				// Any non-empty response without the 404 text is treated as config JSON. A parse
				// failure propagates to the timer's catch.
				if (resp != null && resp != "" && !resp.Contains("(404) Not Found"))
				{
					Program.cfgResp = (SDConfigResponse)JsonConvert.DeserializeObject(resp, typeof(SDConfigResponse));
					Program.ConfigRespTime = DateTime.Now;
					// The raw response is cached in the registry, and the serial error value is
					// cleared on every successful fetch.
					Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.sdresponsekeyname, resp);
					Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.serialErrorkeyname, "");
					Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.appname, Program.cfgResp.config.getProperty("cabinet.app.name"));
					Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.appdir, Program.cfgResp.config.getProperty("cabinet.app.dir"));
					Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.appexe, Program.cfgResp.config.getProperty("cabinet.app.exe"));
					string ram_clear = Program.cfgResp.config.getProperty("app.ram.clear");
					// Arms a single RAM clear. If the config asks for one and the stored flag from
					// the previous fetch is "false", app_ram_cleared is reset. The flag is then
					// overwritten with the new value. For example, a first fetch with "true"
					// against a stored "false" arms the clear and stores "true", so later fetches
					// with "true" do not re-arm. A fetch with "false" followed by one with "true"
					// arms it again.
					if (ram_clear == "true" && Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.app_clear_ram, "false") == "false")
					{
						Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.app_ram_cleared, "false");

					}
					// Clears the serial-reset marker whenever the config stops asking for a reset,
					// so a later "true" performs one reset again.
					string serialPropVal = Program.cfgResp.config.getProperty("app.serialnumber.reset");
					if (serialPropVal == null || serialPropVal.IsEmpty() || serialPropVal == "false")
                        Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.serial_reset, "false");
					Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.app_clear_ram, ram_clear);
					// Values are read back through the registry so the listed defaults apply when
					// nothing is stored.
					Program.app_dir = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.appdir, "CabinetRelease");
					Program.app_name = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.appname, "Cabinet");
					Program.app_exe = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.appexe, "Cabinet.exe");
				}

			}
			
		}

		/// <summary>
		/// Acts only when no process named application_name is running. On the first such call it
		/// writes the start batch file, unless the config's writeStartBat property has a value
		/// other than "true" or empty. The registry profile picks the arguments: "devel" writes
		/// nothing, one named profile passes 1080 and 1920, and every other profile passes 2160 and
		/// 3840. The app is launched through the start batch file only if the configured executable
		/// exists under the base folder. Otherwise nothing is launched and running_game_instance
		/// stays null.
		/// </summary>
		private void StartCabinet(string application_name)
		{
			Program.running_game_instance = Utilities.findAppByName(application_name);
			if (Program.running_game_instance == null)
			{
				if (firstWrite)
				{
					string WriteStart = Program.cfgResp.config.getProperty("cabinet.app.writeStartBat");

					if (WriteStart == "true" || WriteStart == "")
					{
						string profile = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games Settings", "Profile", "");
						if (profile == "devel")
						{
						}
						else if (profile == "test-robin")
						{
							Utilities.writeStartBat(Program.app_loc,1080, 1920);
						}
						else
						{
							Utilities.writeStartBat(Program.app_loc,2160, 3840);
						}
                        
                    }
					firstWrite = false; // Only do this once to avoid programs tampering with the start.bat file
				}

				string app_dir = Program.cfgResp.config.getProperty("cabinet.app.dir");
				string app_exe = Program.cfgResp.config.getProperty("cabinet.app.exe");
				// Program.cfgResp is non-null here, because the timer only reaches StartCabinet
				// after a config has been loaded.
				if (File.Exists(String.Format("c:\\telbeno\\{0}\\{1}", app_dir, app_exe)))
				{
					Program.app_loc = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.apploc, "C:\\telbeno\\start.bat");
					Program.running_game_instance = Utilities.startApp(Program.app_loc);
				}
			}
		}
		/// <summary>
		/// Writes startShell.bat on the first call per process, then launches it. Errors are logged
		/// and swallowed so the timer tick carries on.
		/// </summary>
		private void StartShellAdmin(string application_name)
        {
            try
            {
                string startShellBat = "c:\\telbeno\\startShell.bat";
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, $"StartShellAdmin: Launching shell via {startShellBat}", "Information");
                if (firstWriteShell)
                {
                    Utilities.writeStartShellBat(startShellBat);
                    firstWriteShell = false;
                }
                Utilities.startApp(startShellBat);
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, "StartShellAdmin: Shell launch command executed", "Information");
            }
            catch (Exception er)
            {
                string iString = er.InnerException != null
                    ? $"StartShellAdmin Error: {er.Message} - {er.InnerException.Message}"
                    : $"StartShellAdmin Error: {er.Message}";
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, er.StackTrace.ToString(), "Error");
            }
        }
		/// <summary>
		/// Looks up the shell's process name and path. For any shell other than explorer, it kills
		/// the process and polls every 100 ms until no process with that name remains, so that
		/// shell is always relaunched. Explorer is left alone and launched only if it isn't
		/// running. Errors are logged, not rethrown.
		/// </summary>
		private void StartShell()
		{
            try
            {
				String shellClassname = Utilities.getShellName();
				String shellApp = Utilities.getShell();
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, $"StartShell: Shell name={shellClassname}, path={shellApp}", "Information");

				if (shellClassname != "explorer")
					// Disable explorer replacement
					Utilities.killAppByName(shellClassname);
				bool foundAppRunning = true;
				while (foundAppRunning && shellClassname != "explorer")
				{
					Process foundApp = Utilities.findAppByName(shellClassname);
					if (foundApp == null)
					{
						foundAppRunning = false;
					}
					else
					{
						System.Threading.Thread.Sleep(100);
					}
				}
				Process found_shell = Utilities.findAppByName(shellClassname);
				if (found_shell == null)
				{
					LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, "StartShell: Shell not running, launching via StartShellAdmin", "Information");
					StartShellAdmin(shellApp);
                }
				else
				{
					LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, $"StartShell: Shell already running (PID {found_shell.Id})", "Information");
				}

            } catch (Exception er) {	
				String iString = "";
				if (er.InnerException != null) {
					iString = String.Format("StartShell Error: {0} - {1}",er.Message, er.InnerException.Message);
				} else {
					iString = String.Format("StartShell Error: {0}",er.Message);
				}
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Error");
                LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, er.StackTrace.ToString(), "Error");
            }
		}

		/// <summary>
		/// Picks the Ethernet interface with a non-empty physical address whose name sorts first;
		/// for example, "Ethernet" comes before "Ethernet 2". It returns the address as
		/// PhysicalAddress.ToString gives it, hex digits without separators. It returns "" when no
		/// interface matches or enumeration throws.
		/// </summary>
		private string GetFirstMacAddress()
		{
			try
			{
				var firstAddress = NetworkInterface.GetAllNetworkInterfaces()
					.Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet && n.GetPhysicalAddress().ToString().Length > 0)
					.OrderBy(n => n.Name)
					.FirstOrDefault();
				if (firstAddress != null)
					return firstAddress.GetPhysicalAddress().ToString();
			}
			catch (Exception e)
			{
				Console.WriteLine("Error getting MAC address: " + e.Message);
			}
			return "";
		}

		/// <summary>
		/// Runs only when the registry flag equals "true", ignoring case, and a MAC address was
		/// found. With no serial number, the MAC becomes both the serial and the last MAC. With a
		/// serial and a stored last MAC that differs from the current MAC, the serial is replaced
		/// and the device ID and location are cleared. Program.deviceid is also set to null, so the
		/// timer generates a new device ID. With a serial but no last MAC, only the MAC is
		/// recorded. An unchanged MAC changes nothing.
		/// </summary>
		private void CheckAutoEnroll()
		{
			string enroll = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.autoEnrollkeyname, "false");
			if (enroll.ToLower() != "true")
				return;

			string macAddress = GetFirstMacAddress();
			if (string.IsNullOrEmpty(macAddress))
				return;

			string lastMac = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.lastMacAddresskeyname, "");
			string currentSerial = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.serialkeyname, "");

			if (string.IsNullOrEmpty(currentSerial))
			{
				Console.WriteLine("Auto Enroll: Setting serial number to MAC address " + macAddress);
				Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.serialkeyname, macAddress);
				Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.lastMacAddresskeyname, macAddress);
				Program.serial = macAddress;
			}
			else if (!string.IsNullOrEmpty(lastMac) && lastMac != macAddress)
			{
				Console.WriteLine("Auto Enroll: MAC address changed from " + lastMac + " to " + macAddress);
				Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.serialkeyname, macAddress);
				Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.deviceidkeyname, "");
				Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.locationkeyname, "");
				Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.lastMacAddresskeyname, macAddress);
				Program.serial = macAddress;
				Program.deviceid = null;
			}
			else if (string.IsNullOrEmpty(lastMac))
			{
				Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.lastMacAddresskeyname, macAddress);
			}
		}

		/// <summary>
		/// One pass of the agent's state machine. Early returns re-arm the timer with an interval
		/// chosen for that case: 1 s after a reset, 10 s after a config or activation failure, and
		/// 30 s otherwise.
		/// </summary>
		private void OnTimedEvent(object source, ElapsedEventArgs e)
		{
			try
			{
				Console.WriteLine("Entering Timer");
				// Returning without re-enabling ends the timer cycle after OnStop.
				if (!running) return;

				Debug.Print("Entering Timer");

				if (firstRun)
				{
					Console.WriteLine("First Runs Start Shell");
					StartShell();
					firstRun = false;
				}

				CheckAutoEnroll();

				// Both branches return, so a serial number that just appeared in the registry is
				// only used from the next tick on.
				if (Program.serial == null || Program.serial.Length == 0)
				{
					Console.WriteLine("No Serial Number");
                    Program.serial = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.serialkeyname, "");

					if (Program.serial == null || Program.serial.Length == 0)
					{
						_Timer.Enabled = true;
						return;
					}

					_Timer.Enabled = true;
					return;
				}

				if (Program.deviceid == null || Program.deviceid.Length == 0)
				{
					Console.WriteLine("No Device ID");
					Program.deviceid = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.deviceidkeyname, "");

					if (Program.deviceid == null || Program.deviceid.Length == 0)
					{
						// A GUID string is 36 characters, so Substring(24) keeps its last 12 hex
						// digits. For example, "...-0a1b2c3d4e5f" becomes "0A1B2C3D4E5F". The tick
						// then ends so the next one starts with the stored ID.
						string newguid = Guid.NewGuid().ToString().Substring(24).ToUpper();
						Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.deviceidkeyname, newguid);
						Program.deviceid = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.deviceidkeyname, "");

						_Timer.Enabled = true;
						return;
					}
				}
                // Fetches when there is no config yet, or when the refresh period has passed. With
                // a rate of "720" and a last fetch at 08:00, the first tick at or after 20:00
                // refreshes.
                if (Program.cfgResp == null || Program.ConfigRespTime.AddMinutes(Convert.ToInt32(Program.sd_refresh_rate)) <= DateTime.Now)
                {
                    Console.WriteLine("Getting Config");
                    getSDConfig();

                    if (Program.cfgResp == null)
                    {
                        Console.WriteLine("Couldn't get config");
                        // No config means no manufacturer URI can be built, so the tick retries
                        // after 10 s.
                        _Timer.Interval = 10000;
                        _Timer.Enabled = true;
                        return;
                    }

                    // lastdeviceid holds the ID removed by a device-ID reset, so the reset happens
                    // only once while the config flag stays "true".
                    Program.lastdeviceid = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.lastdeviceidkeyname, "");
                    try
                    {
						// Use SD config to set refresh rate
						if (Program.cfgResp.config.getProperty("sitedirector.refresh.rate") != "" && Convert.ToInt32(Program.cfgResp.config.getProperty("sitedirector.refresh.rate")) > 0)
						{
                            Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.sdRefreshkeyname, Program.cfgResp.config.getProperty("sitedirector.refresh.rate"));
							Program.sd_refresh_rate = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.sdRefreshkeyname, "720");
						}
                    }
					catch (Exception)
					{

					}
                    // *************** Reset ************************
                    if (Program.cfgResp.config.getProperty("app.deviceid.reset") == "true" && Program.deviceid != "" && (Program.lastdeviceid == null || Program.lastdeviceid == ""))
                    {
						// Stops the game, waits 10 s, keeps the old ID as the last device ID and
						// empties the current one. The next tick then generates a fresh ID.
						Console.WriteLine("Resetting Device ID");

						String iString = String.Format("[{0}]Resetting Device ID for Game Software. ",Process.GetCurrentProcess().MainModule.ModuleName);
						LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Information");

                        Utilities.killAppByName(Program.app_name);
                        Thread.Sleep(10000);
                        Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.lastdeviceidkeyname, Program.deviceid);
                        Program.lastdeviceid = Program.deviceid;
                        Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.deviceidkeyname, "");
                        Program.deviceid = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.deviceidkeyname, "");
                    }
                    else if (Program.cfgResp.config.getProperty("app.deviceid.reset") != "true" && Program.lastdeviceid != null && Program.lastdeviceid != "")
                    {
						// Once the config no longer requests a reset, the marker is cleared so a
						// future "true" resets again.
						Console.WriteLine("Clearing Last Device ID flag");
                        Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.lastdeviceidkeyname, "");
                        Program.lastdeviceid = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.lastdeviceidkeyname, "");
                    }

                    bool reset_app = false;
                    // ************** Serial Number Reset ***************
                    if (Program.cfgResp.config.getProperty("app.serialnumber.reset") == "true" && Program.serial != "" && Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.serial_reset, "false") == "false")
                    {
						// Runs once per arming, since getSDConfig clears the serial_reset marker
						// only when the config stops asking. Clearing cfgResp forces a fresh
						// fetch. If auto-enroll is on, the next tick assigns the MAC address as
						// the new serial number.
						Console.WriteLine("Clearing Serial Number");

						String iString = String.Format("[{0}]Resetting Serial Number for Game Software. ",Process.GetCurrentProcess().MainModule.ModuleName);
						LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Information");
						
                        Utilities.killAppByName(Program.app_name);
                        Thread.Sleep(10000);
						Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.serialkeyname, "");
						Program.serial = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.serialkeyname, "");
						Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.serial_reset, "true");
						Program.cfgResp = null;
						Program.ConfigRespTime = DateTime.Now;
						_Timer.Interval = 1000;
						_Timer.Enabled = true;
						reset_app = true;
					}
                    // ************************************ RAM Clear ************************************
                    if (Program.cfgResp != null && Program.cfgResp.config.getProperty("app.ram.clear") == "true" && Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.app_ram_cleared, "false") == "false")
                    {
						Console.WriteLine("RAM Clearing Cabinet");

						String iString = String.Format("[{0}]RAM CLearing Game Software. ",Process.GetCurrentProcess().MainModule.ModuleName);
						LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Information");

						// Stops the game and waits 10 s before the full RAM clear, then waits
						// another 10 s before marking it done.
						Utilities.killAppByName(Program.app_name);
                        Thread.Sleep(10000);
                        RamClear.PerformFullRamClear();
						Thread.Sleep(10000);
						Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.app_ram_cleared, "true");

						iString = String.Format("[{0}]CLeared RAM for Game Software. ",Process.GetCurrentProcess().MainModule.ModuleName);
						LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Information");

						Program.cfgResp = null;
						Program.ConfigRespTime = DateTime.Now;
						_Timer.Interval = 1000;
						_Timer.Enabled = true;
						reset_app = true;
					}
                    // ***********************************************************************************
                    if (reset_app)
					{
						// The interval and Enabled were already set by the reset branch. Returning
						// skips activation for this tick.
						return;
					}
					// The 1 s and 10 s retry intervals are promoted after a good fetch. Later
					// assignments in this tick replace the value again.
					if (_Timer.Interval == 1000 || _Timer.Interval == 10000)
					{
						_Timer.Interval = 60000;
					}
				}

                if (firstCheck)
				{
					startCheckTime = DateTime.Now;
					firstCheck = false;
				}
				else
				{
					if (DateTime.Now.Subtract(startCheckTime).TotalMinutes > 5)
					{
						firstCheck = true;
					}
				}


				// This needs Program.cfgResp, which is non-null here because the config block
				// above either loads it or returns.
				String manURI = getManURI();

				// Activation is repeated only while there is no response, or the last status was
				// "error" or "upgrade". An "ok" response skips this on later ticks.
				if (Program.wuMFR.activateResp == null || Program.wuMFR.activateResp.status == "error" || Program.wuMFR.activateResp.status == "upgrade")
				{
					Program.wuMFR.baseURI = manURI;
					Debug.Print("Connect Resp Null");
					Program.version = Utilities.getRegistryEntry("SOFTWARE\\Pilot Games", Program.versionname, "notset");
					Console.WriteLine("Activating Agent");
					string target = "device/activate_agent";
                    string myData = String.Format("/{0}/{1}/{2}/{3}/{4}",
											Program.deviceid,
											Program.agent_version,
											Program.version,
											Utilities.getLocalIP(),
											Program.serial);

					// A null result leaves activateResp unchanged, so the check after this block
					// retries in 30 s.
					dynamic ret = Program.wuMFR.getGenericDataNoConnection(null, target, myData);
		
					if (ret != null)
					{
						Program.wuMFR.activateResp = ret;
						if (ret.status == "error")
						{
							// Stops the game. Only the "is inactive" and "was blocked" message
							// texts change the stored status and tester flag, and every error
							// retries after 10 s.
							string estring = (string)("Received Error on Activate - " + ret.message);
							Debug.WriteLine(estring);
							Console.WriteLine(estring);
							Utilities.killAppByName(Program.app_name);
							if (((string)ret.message).Contains("is inactive"))
							{
								Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.statuskeyname, "Inactive");
								Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.cabTesterkeyname, "true");
							}
							else if (((string)ret.message).Contains("was blocked"))
							{
								Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.statuskeyname, "Blocked");
								Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.cabTesterkeyname, "false");
							}
							_Timer.Interval = 10000;
							_Timer.Enabled = true;
							return;
						}
						else if (ret.status == "upgrade")
						{
							Console.WriteLine("Received Upgrade");
							// The base package URL is required; without it the tick retries after
							// 10 s.
							String app_upgrade_loc = Program.cfgResp.config.getProperty("expand.version.url");
							Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.statuskeyname, "Upgrading");
							Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.cabTesterkeyname, "false"); 
							if (app_upgrade_loc == null || app_upgrade_loc.Length == 0)
							{
                            
								_Timer.Interval = 10000;
								_Timer.Enabled = true;
								return;

							}

							if (!app_upgrade_loc.EndsWith("/"))
								app_upgrade_loc = app_upgrade_loc + "/";
							if (ret.device.agent_version != null && ret.device.agent_version  != "" )
							{
									String agent_upgrade_loc = Program.cfgResp.config.getProperty("gameagent.package.name");
									if (agent_upgrade_loc == null || agent_upgrade_loc.Length == 0 || !agent_upgrade_loc.Contains("%VERSION%"))
									{
                                    
										_Timer.Interval = 10000;
										_Timer.Enabled = true;
										return;
							

									}
									// For example, base "h/pkg" gains a slash, and the name
									// "agent-%VERSION%.zip" with version "2.0" gives
									// "h/pkg/agent-2.0.zip".
									String url = app_upgrade_loc + agent_upgrade_loc.Replace("%VERSION%", (string)ret.device.agent_version);
									Console.WriteLine("Upgrading Agent");

									Utilities.upgradeAgent(Program.wuMFR, url, (string)ret.device.agent_version);
							}
							if (ret.device.version != null && ret.device.version != "")
							{
								if (Utilities.GetCabinetSoftware(Program.wuMFR, (string)ret.device.version))
								{
									// StartApplication reads this key on the next start and runs
									// UpgradeCabinet with the stored version. The OS restart after
									// 30 s is the default, and in-place upgrade is used only when
									// the restartOS property holds some other value.
									Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.upgrade, (string)ret.device.version);
									if (Program.cfgResp.config.getProperty("cabinet.upgrade.restartOS") == "true" || Program.cfgResp.config.getProperty("cabinet.upgrade.restartOS") == "")
									{
										Console.WriteLine("Restarting OS");
										Thread.Sleep(30000); 
										Utilities.Restart();
									}
									else
									{
										Console.WriteLine("Upgrading Cabinet");
										Utilities.UpgradeCabinet((string)ret.device.version);
									}
								}
							}
						}

						// After an upgrade the status is still "upgrade", so this is skipped and
						// the check below returns with 30 s.
						if (ret.status == "ok")
						{
							Console.WriteLine("Activated");
							Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.statuskeyname, "Active");
							Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.cabTesterkeyname, "false");

							Utilities.setRegistryEntry("SOFTWARE\\Pilot Games", Program.locationkeyname, (string)ret.device.location_name);
							if (ret.device.timezone_text != null)
							{
								Utilities.setTimeZone((string)ret.device.timezone_text);
							}
							Program.wuDist.baseURI = getDistURI(ret);
							// The null check starts the background worker only once per process,
							// even if activation succeeds again.
							if (asyncThread == null)
							{
								Console.WriteLine("Starting async thread");
								asyncThread = new Thread(new ThreadStart(ThreadFunction));
								asyncThread.Start();
							}
						}
					} 
				}
				
				// Anything short of an "ok" activation waits 30 s before the next attempt.
				if (Program.wuMFR.activateResp == null || Program.wuMFR.activateResp.status == "error" || Program.wuMFR.activateResp.status == "upgrade")
				{
					_Timer.Interval = 30000;
					_Timer.Enabled = true;
					return;
				}
				Console.WriteLine("Connected to Manufacturer");
				if (!Program.receivedStopCommand && Program.app_name != null)
				{
					Console.WriteLine("Starting Cabinet");
					StartCabinet(Program.app_name);
					// Blocks the tick for 30 s after a launch attempt before the keep-alive is
					// sent.
					Thread.Sleep(30000);
				} 
				

				// Sent to the distribution base URI set during activation.
				Program.wuDist.getGenericData(null, "ping/keep_alive", "");


				// Normal cadence once activated.
				_Timer.Interval = 30000;
				_Timer.Enabled = true;
			}
			catch (Exception er)
			{
				Debug.Print("Timer Error");
				String iString = "";
				if (er.InnerException != null)
				{
					iString = String.Format("[{0}]Timer Error Exception ({1} - {2}).",Process.GetCurrentProcess().MainModule.ModuleName, er.Message, er.InnerException.Message);
				}
				else
				{
					iString = String.Format("[{0}]Timer Error Exception ({1}).",Process.GetCurrentProcess().MainModule.ModuleName, er.Message);
				}
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, iString, "Error");
				LogUtility.LogEntry(Process.GetCurrentProcess().MainModule.ModuleName, er.StackTrace.ToString(), "Error");
			}
			// Only an exception after the config block can leave 60000 in place, and it is lowered
			// to 20000 here. Enabled is set after the catch, so the cycle continues after errors.
			if (_Timer.Interval == 60000)
			{
				_Timer.Interval = 20000;
			}
			_Timer.Enabled = true;
			Debug.Print("Exiting Timer");
		
		}
		
		private static String getManURI()
		{
            String host = Program.cfgResp.config.getProperty("machine.manufacturer.host.name");
			String proto = "https";
			String port = "2738";

			if (Program.cfgResp.config.getProperty("expand.manufacturer.useSSL") == "true")
			{
				proto = "https";
				port = Program.cfgResp.config.getProperty("expand.manufacturer.ssl.port");
			}
            else {
				proto = "http";
				port = Program.cfgResp.config.getProperty("expand.manufacturer.port");
            }
			String manURI = String.Format("{0}://{1}:{2}", proto,host,port);

			return manURI;
		}
		private static String getDistURI(dynamic resp)
		{
			String ret = String.Format(
								"HTTPS://{0}"
								, (string)resp.device.server_ssl
								);
			return ret;
		}

		/// <summary>
		/// Reads whether the Windows Update Agent service is enabled, maps it to "1" or "0", and
		/// serializes the app names, versions and serial number together with it as JSON.
		/// </summary>
		private String buildActivateData() 
		{

			WUApiLib.AutomaticUpdates package = new WUApiLib.AutomaticUpdates();
			bool t = package.ServiceEnabled;
			ActivateData act = new ActivateData();
			act.app_name = Program.app_name;
			act.agent_app_name = Program.agent_app_name;
                    
			act.version = Program.version;
			act.agent_version = Program.agent_version;
			act.serial_number = Program.serial;

			if (t) act.windows_updates = "1"; else act.windows_updates = "0";

			return WebUser.convertToJson(act);

		}

		/// <summary>
		/// Runs on the background thread and blocks in Run. The worker is stored in a field so
		/// OnStop can clear its running flag.
		/// </summary>
		private void ThreadFunction()
		{
			myThreadClassObject = new SimAsyncThread(Program.wuDist);
			myThreadClassObject.Run();
		}

		/// <summary>
		/// Disposes the component container created in InitializeComponent, then lets ServiceBase
		/// release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Sets the service name and creates the container that Dispose releases.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();

			this.ServiceName = "GameAgentService";
		}

	}
}
