/*
 * Polls a server over and over for pending notifications and carries each one out on the managed
 * app, on device activation state, on the Windows update setting or as an OS restart. Run loops
 * while running is true. On each pass it needs a comm token from Program.wuMFR, posts an
 * AsyncPollDTO and reads either an "ok" list of notifications or an "error" code. State is shared
 * through static fields on Program and Program.wuMFR. Notification ids handled in one pass are
 * sent back with the next poll, and a reboot request is carried out only on a later pass.
 */
using Pilot.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace PelroNor
{
    class SimAsyncThread
    {
        /// <summary>
        /// Used only to post the poll request.
        /// </summary>
        WebUser wu;
        /// <summary>
        /// Checked before each pass, so clearing it ends Run only after the current pass and its
        /// 100 ms pause.
        /// </summary>
        public bool running = true;
        string connectResp = null;

        public SimAsyncThread(WebUser webuser)
        {
            this.wu = webuser;
        }

        /// <summary>
        /// Blocks the calling thread until running is false.
        /// </summary>
        public void Run()
        {
            // One DTO is reused across passes so that ids collected in one pass go out with the
            // next poll request.
            AsyncPollDTO apd = new AsyncPollDTO();
            // Set by a reboot-os notification and acted on in a later pass, after the poll that
            // sends back that notification's id. Example: pass 1 gets reboot-os with id 7, so
            // notificationsIdsToDelete becomes [7]. Pass 2 posts [7] and, once a response comes
            // back, restarts the OS.
            bool rebootOs = false;
            while (running)
            {
                try
                {
                    // Without a token the pass does nothing but the 100 ms pause at the end of the
                    // loop.
                    if (Program.wuMFR.getCommToken() != null)
                    {
                        apd.tokenKey = Program.wuMFR.getCommToken();
                        dynamic response = wu.postGenericData(null, "async_poll", WebUser.convertToJson(apd));
                        if (response != null)
                        {
                            if (rebootOs)
                            {
                                // Waits 10 s before the restart and 60 s after it. The flag is
                                // reset only if Restart returns.
                                Thread.Sleep(10000);
                                Utilities.Restart();
                                Thread.Sleep(60000);
                                rebootOs = false;
                            }

                            // Cleared only after a non-null response, so ids are sent once. When
                            // the response is null they stay in the DTO and are sent again with
                            // the next poll.
                            apd.notificationsIdsToDelete = null;
                            List<int> notificationIdsToBeDeleted = new List<int>();
                            if (response != null)
                            {
                                Thread.Sleep(100);
                                if (response.status == "ok")
                                {
                                    // A Json.NET JValue here means a scalar or null answer with no
                                    // list of notifications, so nothing is handled or sent back.
                                    if (response.answer.GetType().Name != "JValue")
                                    {
                                        foreach (dynamic r in response.answer)
                                        {
                                            string logMsg = string.Format("[{0}]Async Msg Received ({1}).", System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, WebUser.convertToJson(r));
                                            Pilot.Utilities.LogUtility.LogEntry(System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, logMsg, "Information");

                                            // A notification without data is still sent back by
                                            // its id below.
                                            if (r.data != null)
                                            {
                                                string responseType = (string)r.data.notification;

                                                // Reuses an instance already running under app_name
                                                // and launches from app_loc only if none is found.
                                                // The stop flag is cleared either way.
                                                if (responseType == "start-app")
                                                {
                                                    Program.running_game_instance = Utilities.findAppByName(Program.app_name);
                                                    if (Program.running_game_instance == null)
                                                    {
                                                        Program.running_game_instance = Utilities.startApp(Program.app_loc);
                                                    }
                                                    Program.receivedStopCommand = false;

                                                }
                                                else if (responseType == "reactivate-device")
                                                {
                                                    // Only this branch clears cfgResp as well as
                                                    // activateResp.
                                                    Program.cfgResp = null;
                                                    Program.wuMFR.activateResp = null;
                                                }
                                                else if (responseType == "disabled-app")
                                                {
                                                    Utilities.killAppByName(Program.app_name);
                                                    Program.wuMFR.activateResp = null;
                                                }
                                                else if (responseType == "kill-app")
                                                {
                                                    Utilities.killAppByName(Program.app_name);
                                                    // Unlike restart-app, the stop flag stays set until
                                                    // a start-app or restart-app notification clears it.
                                                    Program.receivedStopCommand = true;
                                                }
                                                else if (responseType == "restart-app")
                                                {
                                                    // The stop flag is raised before the kill and held
                                                    // through the 30 s wait. Polling is blocked for that
                                                    // time. The app is then relaunched only if no
                                                    // instance is found.
                                                    Program.receivedStopCommand = true;
                                                    Utilities.killAppByName(Program.app_name);
                                                    Thread.Sleep(30000);
                                                    Program.running_game_instance = Utilities.findAppByName(Program.app_name);
                                                    if (Program.running_game_instance == null)
                                                    {
                                                        Program.running_game_instance = Utilities.startApp(Program.app_loc);
                                                    }
                                                    Program.receivedStopCommand = false;
                                                }
                                                else if (responseType == "reboot-os")
                                                {
                                                    // Only the app is stopped here. The OS restart waits
                                                    // for rebootOs on a later pass.
                                                    Utilities.killAppByName(Program.app_name);
                                                    Program.receivedStopCommand = true;
                                                    rebootOs = true;
                                                }
                                                else if (responseType == "RUN_GENERIC_SCRIPT")
                                                {

                                                }
                                                else if (responseType == "windows-update-on")
                                                {
                                                    // Writes "1" under baseRegistryKey to the value
                                                    // named by Program.windowsUpdates. The off branch
                                                    // writes "0" and raises its own flag in the same
                                                    // way.
                                                    Utilities.setRegistryEntry(Program.baseRegistryKey, Program.windowsUpdates, "1");
                                                    Program.receivedEnableWindowsUpdates = true;
                                                    Utilities.checkWindowsUpdates();
                                                    Program.wuMFR.activateResp = null;
                                                }
                                                else if (responseType == "windows-update-off")
                                                {
                                                    Utilities.setRegistryEntry(Program.baseRegistryKey, Program.windowsUpdates, "0");
                                                    Program.receivedDisableWindowsUpdates = true;
                                                    Utilities.checkWindowsUpdates();
                                                    Program.wuMFR.activateResp = null;
                                                }
                                                else if (responseType == "data-update")
                                                {
                                                    // Only a SOFTWARE_UPGRADE data update clears
                                                    // activateResp. Any other type is just sent back by
                                                    // its id.
                                                    if (r.data.type != null && r.data.type == "SOFTWARE_UPGRADE")
                                                    {
                                                        Program.wuMFR.activateResp = null;
                                                    }
                                                }
                                            }

                                            // An id of 0 is never sent back, even though the
                                            // notification has been handled.
                                            if ((int)r.id != 0)
                                            {
                                                notificationIdsToBeDeleted.Add((int)r.id);
                                            }
                                        }

                                        // When no id was collected, the array stays null from the
                                        // reset above, so an empty list is never sent.
                                        if (notificationIdsToBeDeleted.Count > 0) apd.notificationsIdsToDelete = notificationIdsToBeDeleted.ToArray();
                                    }
                                }
                                else if (response.status == "error")
                                {
                                    if (response.code != null)
                                    {
                                        // Error code 2013 clears activateResp and 2014 sets
                                        // mustRotateKey. Any other code, or a missing one, is
                                        // ignored.
                                        if (response.code == 2013)
                                        {
                                            Program.wuMFR.activateResp = null;
                                        }

                                        if (response.code == 2014)
                                        {
                                            Program.mustRotateKey = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException) { }
                catch (ThreadInterruptedException) { }
                catch (Exception ex)
                {
                    // Any other exception ends only the current pass. It is logged with its
                    // message, the inner message if present and the stack trace, and the loop goes
                    // on while running is true.
                    System.Diagnostics.Debug.Print("Async Error");
                    string errorMsg = "";
                    if (ex.InnerException != null)
                    {
                        errorMsg = string.Format("[{0}]Async Error Exception ({1} - {2}).", System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, ex.Message, ex.InnerException.Message);
                    }
                    else
                    {
                        errorMsg = string.Format("[{0}]Async Error Exception ({1}).", System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, ex.Message);
                    }

                    Pilot.Utilities.LogUtility.LogEntry(System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, errorMsg, "Error");
                    Pilot.Utilities.LogUtility.LogEntry(System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName, ex.StackTrace.ToString(), "Error");
                }

                // This pause also runs after passes with no token, a null response or an
                // exception, so the loop never spins without waiting.
                Thread.Sleep(100);
            }
            // Reached only after running has been set to false.
            System.Diagnostics.Debug.Print("Exiting async thread");
        }
    }
}
