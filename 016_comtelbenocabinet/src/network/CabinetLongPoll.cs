/*
 * Receives server notifications through the base long poll on "/async_poll" and turns each one
 * into cabinet actions. pollCallback collects the data of every notification in a successful
 * response. processNotifications drops repeats via removeDuplicities, then switches on the
 * notification name, and for "data-update" also on its type, to dispatch state-machine events,
 * game events, meter changes or log actions. Network failures of the poll are forwarded to the
 * state machine as POLL_NETWORK_FAILED. AddToScene creates the component on a new GameObject, and
 * configure registers both callbacks.
 */
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.log;
using com.telbeno.common.network;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.telbeno.cabinet.network
{
    /// <summary>
    /// A Unity component, added through AddComponent, that inherits its polling from
    /// NetworkLongPoll and supplies the path and the two handlers.
    /// </summary>
    public class CabinetLongPoll : NetworkLongPoll
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetLongPoll));

        /// <summary>
        /// Registers pollCallback for answers and pollNetworkErrorCallback for HTTP errors, both on
        /// the "/async_poll" path; configure is not called by AddToScene.
        /// </summary>
        public void configure()
        {
            configurePollCallback("/async_poll", pollCallback, pollNetworkErrorCallback);
        }

        private void pollNetworkErrorCallback(HttpError error)
        {
            // The HttpError itself is the event payload, so state handlers can inspect it; every
            // dispatch in this class tags its event with a fresh Guid.
            Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.POLL_NETWORK_FAILED, error, Guid.NewGuid());
        }

        private void pollCallback(LongPollResponse response)
        {
            // Responses with any other status are dropped without logging, so a failed answer
            // produces no events.
            if (response.resultStatus == Status.SUCCESS)
            {
                List<NotificationData> notifications = new List<NotificationData>();

                // Only the data part of each Notification is kept; an empty answer yields an empty
                // array, and processNotifications then does nothing.
                foreach (Notification notification in response.answer)
                {
                    notifications.Add(notification.data);
                }

                processNotifications(notifications.ToArray());
            }
        }

        private void processNotifications(NotificationData[] newNotifications)
        {
            // Deduplication runs before any handling, so a notification repeated in one response
            // triggers its action once.
            NotificationData[] uniqueNotifications = removeDuplicities(newNotifications);

            foreach (NotificationData notification in uniqueNotifications)
            {
                // Every unique notification is logged here, including names the switch below
                // ignores.
                logger.INFO(LogCategory.CABINET_POLLING, "RECEIVED NOTIFICATION: ", notification.notification);

                // Any exception from one notification is caught below and logged, and the loop
                // goes on with the next one.
                try
                {
                    switch (notification.notification)
                    {
                        case "data-update":
                            switch (notification.type)
                            {
                                // The body is deserialized before either dispatch, so malformed
                                // JSON throws to the outer catch and neither the state event nor
                                // the exit-operator request is sent.
                                case "DEVICE_ENABLED":
                                    Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.TERMINAL_DISABLE_NOTIFICATION, JsonConvert.DeserializeObject<TerminalDisableNotification>(notification.body), Guid.NewGuid());
                                    Cabinet.gameEvents.dispatch<object>(GameEventType.CABINET_REQUEST_EXIT_OPERATOR, null);
                                    break;
                                case "SESSION_ENDED":
                                    {
                                        // The whole current credit meter is taken as the outgoing
                                        // amount and is read before getCurrentSession is
                                        // requested; e.g. a credit meter of 500 lowers the EFT
                                        // meters by 500 and logs 500 as outgoing (false).
                                        int decrement = Cabinet.model.credit_meter;
                                        MetersHelper.decrementEFTMeters(decrement);
                                        LogHelper.addEFTCashLog(decrement, false);
                                        Cabinet.network.getCurrentSession();
                                        break;
                                    }
                                case "LOCATION_CHANGE":
                                    {
                                        Cabinet.gameEvents.dispatch<object>(GameEventType.CABINET_START_ACTIVATION, null);
                                        break;
                                    }
                                case "CONFIG_CHANGE":
                                    {
                                        // Handled as a device reactivation, the same command that
                                        // "reactivate-device" and "kill-connection" produce.
                                        RequestSoftwareCommandNotification configChangeNotification = new RequestSoftwareCommandNotification();
                                        configChangeNotification.commandEnum = TerminalCommand.REACTIVATE_DEVICE;
                                        Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION, configChangeNotification, Guid.NewGuid());
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                        case "new-session":
                            {
                                try
                                {
                                    // This case has its own catch, so a bad body is logged under
                                    // CABINET_POLLING instead of reaching the outer handler.
                                    NewSessionBody newSessionNotification = JsonConvert.DeserializeObject<NewSessionBody>(notification.body);

                                    // The same amount goes to the meters and the log; e.g. cash of
                                    // 200 raises the EFT meters by 200 and logs 200 as incoming
                                    // (true), the reverse of SESSION_ENDED.
                                    int cashAmount = newSessionNotification.session.cash;

                                    MetersHelper.incrementEFTMeters(cashAmount);
                                    LogHelper.addEFTCashLog(cashAmount, true);

                                    Cabinet.network.getCurrentSession();
                                }
                                catch (Exception e)
                                {
                                    logger.EXCEPTION(LogCategory.CABINET_POLLING, e, "Failed to process NEW_SESSION notification");
                                }
                                break;
                            }
                        case "delete-all-logs":
                            // Clears the logs at once, with no check of the sending state, unlike
                            // "upload-log".
                            CabinetHelpers.clearAllLogs();
                            break;
                        case "upload-log":
                            // A further upload request that arrives while logs are still being
                            // sent is refused and only logged, not queued.
                            if (Cabinet.model.isSendingLogs == false)
                            {
                                RequestSoftwareCommandNotification uploadLogsNotification = new RequestSoftwareCommandNotification();
                                uploadLogsNotification.commandEnum = TerminalCommand.UPLOAD_DEBUG_LOGS;
                                Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION, uploadLogsNotification, Guid.NewGuid());
                            }
                            else
                            {
                                logger.INFO(LogCategory.CABINET_POLLING, "Cant handle software comammand while system is sending logs");
                            }
                            break;
                        case "reset-graphic-bundles":
                            RequestSoftwareCommandNotification resetGraphicsBundlesNotification = new RequestSoftwareCommandNotification();
                            resetGraphicsBundlesNotification.commandEnum = TerminalCommand.RESET_BUNDLE_GRAPHICS;
                            Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION, resetGraphicsBundlesNotification, Guid.NewGuid());
                            break;
                        case "reactivate-device":
                            RequestSoftwareCommandNotification reactivateDeviceNotification = new RequestSoftwareCommandNotification();
                            reactivateDeviceNotification.commandEnum = TerminalCommand.REACTIVATE_DEVICE;
                            Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION, reactivateDeviceNotification, Guid.NewGuid());
                            break;
                        case "EBD-imminent":
                            // Only a game event is raised; the state machine is not told, unlike
                            // "EBD-now".
                            Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_EBD_IMMINENT, null);
                            break;
                        case "EBD-now":
                            // Unlike the other cases, this builds the CabinetStateEvent itself and
                            // hands it to DispatchInAllStates, with the SITE_CLOSED name as its
                            // payload.
                            GenericNotification gNotification = new GenericNotification();
                            gNotification.name = GenericNotificationType.SITE_CLOSED.ToString();
                            CabinetStateEvent stateEvent = new CabinetStateEvent(CabinetStateEventType.GENERIC_NOTIFICATION, gNotification, Guid.NewGuid());
                            Cabinet.FSM.DispatchInAllStates(stateEvent);
                            break;
                        case "START_DROP":
                            // A generic notification under its own name, as "EBD-now" hands one on.
                            Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.GENERIC_NOTIFICATION, new GenericNotification { name = notification.notification }, Guid.NewGuid());
                            break;
                        case "bigwin":
                            Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_BIG_WIN, null);
                            break;
                        case "jackpot":
                            Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_JACKPOT, null);
                            break;
                        case "new-deck":
                            Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_NEW_DECK, null);
                            break;
                        case "image-of-the-day":
                            Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_IMAGE_OF_THE_DAY, null);
                            break;
                        case "screen-snapshot":
                            RequestSoftwareCommandNotification requestAppScreenShotNotification = new RequestSoftwareCommandNotification();
                            requestAppScreenShotNotification.commandEnum = TerminalCommand.SCREEN_SNAPSHOT;
                            Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION, requestAppScreenShotNotification, Guid.NewGuid());
                            break;
                        case "game-recall":
                            RequestSoftwareCommandNotification gameRecallNotification = new RequestSoftwareCommandNotification();
                            gameRecallNotification.commandEnum = TerminalCommand.GAME_PLAY_RESULTS;
                            // The raw body string is passed on unparsed as data1 for the state
                            // that handles the command.
                            gameRecallNotification.data1 = notification.body;
                            Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION, gameRecallNotification, Guid.NewGuid());
                            break;
                        case "meter-snapshot":
                            // Sends the meters straight away with reason SYSTEM, without going
                            // through the state machine.
                            MetersSender.instance.sendMeters(Cabinet.ramManager.Meters, NDConst.MeterReason.SYSTEM);
                            break;
                        case "kill-connection":
                            RequestSoftwareCommandNotification reactivateDeviceNotificationForConnectionDeath = new RequestSoftwareCommandNotification();
                            reactivateDeviceNotificationForConnectionDeath.commandEnum = TerminalCommand.REACTIVATE_DEVICE;
                            Cabinet.FSM.DispatchEventInStates(CabinetStateEventType.REQUEST_SOFTWARE_COMMAND_NOTIFICATION, reactivateDeviceNotificationForConnectionDeath, Guid.NewGuid());
                            break;
                        // Unknown notification names fall through silently after the log above.
                        default:
                            break;
                    }
                }
                catch (Exception e)
                {
                    logger.EXCEPTION(LogCategory.ERROR, e);
                    logger.ERROR(LogCategory.ERROR, "Failed to deserialize notification, will ignore it.");
                }
            }
        }

        /// <summary>
        /// Walks the array from the end, so for each key the last entry wins and the kept entries
        /// come out in reverse order; e.g. [jackpot#1, bigwin, jackpot#2] gives [jackpot#2,
        /// bigwin].
        /// </summary>
        private NotificationData[] removeDuplicities(NotificationData[] newNotifications)
        {
            List<NotificationData> filteredNotifications = new List<NotificationData>();
            HashSet<string> notificationNames = new HashSet<string>();

            for (int i = newNotifications.Length - 1; i >= 0; i--)
            {
                // Matching is by notification name, plus the type for "data-update" and the body
                // for "new-session", so two "game-recall" entries with different bodies still
                // collapse into one.
                string key = newNotifications[i].notification;
                if (key == "data-update")
                {
                    key += "|" + newNotifications[i].type;
                }
                else if (key == "new-session")
                {
                    key += "|" + newNotifications[i].body;
                }
                // The first key seen in this backward walk is kept, which is the latest matching
                // entry in the input.
                if (notificationNames.Contains(key) == false)
                {
                    notificationNames.Add(key);
                    filteredNotifications.Add(newNotifications[i]);
                }
            }

            return filteredNotifications.ToArray();
        }

        /// <summary>
        /// A null parent leaves the new GameObject at the scene root; the component is returned
        /// unconfigured, so the caller has to call configure.
        /// </summary>
        public static CabinetLongPoll AddToScene(Transform parent = null)
        {
            GameObject pollObject = new GameObject("NetworkPoll");
            pollObject.transform.SetParent(parent);
            return pollObject.AddComponent<CabinetLongPoll>();
        }
    }
}
