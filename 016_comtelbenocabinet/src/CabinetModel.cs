/*
 * Holds the cabinet's shared runtime state: server answers, session tokens, the credit meter,
 * flags, ticket holders and many persisted values. Other code reaches it through Cabinet.model,
 * and several members here read through that static instance rather than this, so they assume this
 * object is the one Cabinet.model points to. Credit changes go through updateCredits, which sets
 * the clamped credit_meter, dispatches CREDITS_UPDATED to the game state machine and writes a
 * historical log line. The setters for pixToken, jackpotLocked and ExecuteAutoCarrousel have side
 * effects: they turn on Pix keep-alive, mirror the lock to persisted storage and hardware context,
 * or fire a callback.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.io.Persistence;
using com.telbeno.cabinet.network;
using com.telbeno.common.clock;
using com.telbeno.common.log;
using com.telbeno.common.meters;
using com.telbeno.common.model;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using com.telbeno.hardware;
using UnityEngine;
using LogCategory = com.telbeno.common.log.LogCategory;

#endregion

namespace com.telbeno.cabinet
{
    public class CabinetModel : Jsonable
    {
        #region Mocked data

        /// <summary>
        /// Fallback Site Director JSON that GetLastSDResponse parses when the persisted last
        /// response is null or empty. It holds a device name, a site name and a list of key/value
        /// properties.
        /// </summary>
        public string mockedLastSDResponse =
            "{\"config\":{\"devicename\":\"cab-70000001\",\"name\":\"LTLabSystem1\",\"properties\":[{\"key\":\"machine.manufacturer.host.name\",\"value\":\"lab1.example\"},{\"key\":\"expand.manufacturer.useSSL\",\"value\":\"true\"},{\"key\":\"expand.manufacturer.port\",\"value\":\"1738\"},{\"key\":\"expand.manufacturer.ssl.port\",\"value\":\"2738\"},{\"key\":\"machine.maintenance.host.name\",\"value\":\"lab1.example\"},{\"key\":\"expand.maintenance.useSSL\",\"value\":\"true\"},{\"key\":\"expand.maintenance.port\",\"value\":\"1740\"},{\"key\":\"expand.maintenance.ssl.port\",\"value\":\"2740\"},{\"key\":\"expand.bundle.url\",\"value\":\"http://assets.example/bundles/\"},{\"key\":\"bingo.enabled\",\"value\":\"false\"},{\"key\":\"checksum.file.name\",\"value\":\"checksum-lab\"},{\"key\":\"dropbox.accesstoken\",\"value\":\"<DROPBOX_ACCESS_TOKEN>\"},{\"key\":\"expand.tournament.useSSL\",\"value\":\"true\"},{\"key\":\"tournament.enabled\",\"value\":\"false\"},{\"key\":\"pulltabs.singleTap.enabled\",\"value\":\"true\"},{\"key\":\"bingo.visibleOnLobby\",\"value\":\"false\"},{\"key\":\"expand.version.url\",\"value\":\"https://versions.example/versions/in\"},{\"key\":\"expand.portal.url\",\"value\":\"https://lab1.example\"},{\"key\":\"gameagent.package.name\",\"value\":\"PelroNorRelease-%VERSION%.zip\"},{\"key\":\"cabinet.package.name\",\"value\":\"LTCabinetSimulator-%VERSION%.zip\"},{\"key\":\"cabinet.app.name\",\"value\":\"LTCabinetSimulator\"},{\"key\":\"cabinet.app.dir\",\"value\":\"LTCabinetSimulatorRelease\"},{\"key\":\"cabinet.app.exe\",\"value\":\"LTCabinetSimulator.exe\"},{\"key\":\"cabinet.upgrade.restartOS\",\"value\":\"true\"},{\"key\":\"cabinet.app.writeStartBat\",\"value\":\"true\"},{\"key\":\"client.legacyprotocol.disabled\",\"value\":\"true\"}]}}";

        #endregion

        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetModel));

        /// <summary>
        /// Set by GetLastSDResponse from either the persisted response or the fallback string
        /// above.
        /// </summary>
        public SiteDirectorResponse lastSiteDirectorResponse;

        #region Configuration Settings

        public string serverUrl;
        public string manufacturerUrl;

        /// <summary>
        /// These holder classes let callers share one mutable reference whose inner value can be
        /// swapped or set to null. resetBillState does this with currentBillState, and the holder
        /// object itself stays in place.
        /// </summary>
        public class TicketInfoHolder
        {
            public TicketInfo Value { get; set; }
        }

        public class TicketDropInfoHolder
        {
            public TicketDropInfo Value { get; set; }
        }

        public class BillStateHolder
        {
            public BillState Value { get; set; }
        }

        #endregion

        public BillState autoplayBillState;

        public com.telbeno.cabinet.network.ActivateAnswer lastActivationResponse;

        public DeviceStatusAnswer siteStatus;

        public GameDefinition[] gamesDefinitions;
        public string[] currentCachedBundles;

        public GamePlayResultsAnswer lastPlay;

        #region Global Application Settings

        public bool localServer;

        #endregion

        #region State

        public string session_token;
        public string player_session_token;
        public string comm_token { get; set; }

        // Various flags

        public bool resetGraphicsRequested;
        private const int DEFAULT_WAGER_VALUE = 100;

        /// <summary>
        /// True both before any session token is set and after it is cleared to an empty string.
        /// </summary>
        public bool isInvalidSessionToken => string.IsNullOrEmpty(session_token);

        public bool isSendingLogs;

        // credit meter in cents
        private int _credit_meter;

        // Device Configuration
        public int id_site;
        public int id_gaming_device_installation;

        public PlayTicketData currentPlay;

        // Long Timestamps
        public long startGameplayTimestamp;
        public DateTime? cashinStartTime;
        public DateTime? timestampFirstAttempConfirmBillVoucherStackedInServer;


        #endregion

        #region Enrollment

        public EnrollmentData currentEnrollmentBeingProcessed;

        #endregion

        #region Flags

        public bool performingEndOfDayCashout = false;
        public bool playLocked = false;
        public bool executeEnrollment = false;
        public bool dropRequested = false;
        public bool completeActivationSucceeded = false;
        public bool completeCashoutSoundPendingPlay = false;
        public bool isJackpotConfirmedByUser;
        public bool isJackpotProcessingAutomatically;
        private bool _jackpotLocked;


        public bool reactivateDeviceRequested;

        #endregion


        #region Tickets Variables

        public TicketInfoHolder lastTicketPrinted = new TicketInfoHolder();
        public TicketInfoHolder lastJackpotTicketPrinted = new TicketInfoHolder();
        public TicketInfoHolder lastCashoutTicketPrinted = new TicketInfoHolder();
        public TicketDropInfoHolder lastDropTicketPrinted = new TicketDropInfoHolder();
        public BillStateHolder currentBillState = new BillStateHolder();
        /// <summary>
        /// A ticket is pending when a cashout or jackpot ticket has been printed (its holder value
        /// is non-null) but the matching persisted server-confirmation flag is false. Either case
        /// alone makes this true. It reads through Cabinet.model rather than this instance.
        /// </summary>
        public bool hasPendingTicket => Cabinet.model.lastCashoutTicketPrinted.Value != null && !Cabinet.model.lastCashoutTicketPrintedConfirmedInServer.Value || Cabinet.model.lastJackpotTicketPrinted.Value != null && !Cabinet.model.lastJackpotTicketPrintedConfirmedInServer.Value;

        #endregion

        /// <summary>
        /// Nulls the shared holder's value instead of replacing the holder, so code that holds a
        /// reference to currentBillState sees the cleared state.
        /// </summary>
        public void resetBillState()
        {
            BillState old = Cabinet.model.currentBillState.Value;
            Cabinet.model.currentBillState.Value = null;
        }

        #region Pulltab Tickets Voucher Sequence Ids

        public int max_game_play_images;
        /// <summary>
        /// Site config kept under its own AES address constant. It is separate from the in-memory
        /// siteConfig field below, and nothing here syncs the two.
        /// </summary>
        public PersistedInNVRAMandRegistryObject<SiteConfigAnswer> currentSiteConfig = new PersistedInNVRAMandRegistryObject<SiteConfigAnswer>("Site Config", GlobalDefs.AES_KEY_ADRESS_SITE_CONFIG);
        
        public SiteConfigAnswer siteConfig = new SiteConfigAnswer();
        /// <summary>
        /// Starts true, so hasNextVoucherAlready reports false until some caller clears this flag.
        /// </summary>
        public bool isFirstVoucherRequest = true;

        #endregion

        public string pos_website_url;

        /// <summary>
        /// Negative assignments are clamped to zero; for example, setting -50 stores 0. The debug
        /// line formats the value passed in rather than the stored one, so it can log a negative
        /// amount.
        /// </summary>
        public int credit_meter
        {
            get => _credit_meter;
            set
            {
                _credit_meter = Math.Max(value, 0);
                logger.DEBUG(LogCategory.APPLICATION, "MODEL CREDITS ", MoneyUtils.centsToDollarString(value));
            }
        }

        #region Floats

        public PersistedInRegistryFloat alarmVolume = new PersistedInRegistryFloat("Alarm Volume", 1f);
        public string currentChecksum = "";
        #endregion

        /// <summary>
        /// Returns the wager of the first game definition whose game_id matches. An unknown id
        /// returns DEFAULT_WAGER_VALUE (100). The method never returns null, even though the return
        /// type allows it. gamesDefinitions must be non-null, because FirstOrDefault throws
        /// ArgumentNullException on a null source.
        /// </summary>
        public int? wager(string gameId)
        {
            GameDefinition match = gamesDefinitions.FirstOrDefault(gd => gd.game_id == gameId);
            if (match == null)
            {
                logger.DEBUG(LogCategory.GAME, "Game definition not found, setting wager to default value");
                return DEFAULT_WAGER_VALUE;
            }

            return match.wager;
        }

        #region Unity Application
        
        /// <summary>
        /// Registry-backed Unity settings. Each takes a registry name and, where given, a default
        /// value, such as a 100 ms clock-skew check and LED colours 0 and 2.
        /// </summary>
        public PersistedInRegistryInteger checkRTCClockSkewTimeInMillis = new PersistedInRegistryInteger("Check RTC Clock Skew Time In Millis", 100);
        public PersistedInRegistryInteger gameRecallAdapter = new PersistedInRegistryInteger("GameRecall Adapter", 0);
        public PersistedInRegistryInteger gameRecallMonitor = new PersistedInRegistryInteger("GameRecall Monitor", 0);
        public PersistedInRegistryString gameRecallMode = new PersistedInRegistryString("GameRecall Mode");
        public PersistedInRegistryBool videoDeckEnabled = new PersistedInRegistryBool("Video Deck Enabled", true);
        public PersistedInNVRAMandRegistryString harddiskManufacturerSerial = new PersistedInNVRAMandRegistryString("Harddisk Manufacturer serial", GlobalDefs.AES_ADDRESS_TPM);
        public PersistedInRegistryBool enabledHarddiskSerialCheckRemoveLater = new PersistedInRegistryBool("Temporary Flag");
        public PersistedInRegistryInteger noCashLEDLightColor = new PersistedInRegistryInteger("No Cash LED Light Color", 0);
        public PersistedInRegistryInteger withCashLEDLightColor = new PersistedInRegistryInteger("With Cash LED Light Color", 2);
        public PersistedInRegistryInteger rotateLEDLightsFrequency = new PersistedInRegistryInteger("Rotate LED Light Frequency", 0);
        #endregion
        
        #region Persistence Objects

        #region NVRAM + Registry

        /// <summary>
        /// Values of the NVRAM-and-registry types take both a name and an AES address constant,
        /// while the registry-only types in this region take just a name.
        /// </summary>
        public PersistedInNVRAMandRegistryString app_name = new PersistedInNVRAMandRegistryString("App Name", GlobalDefs.AES_ADDRESS_APP_NAME);

        public PersistedInNVRAMandRegistryString version = new PersistedInNVRAMandRegistryString("Version", GlobalDefs.AES_ADDRESS_APP_VERSION);
        public PersistedInNVRAMandRegistryString build = new PersistedInNVRAMandRegistryString("Build", GlobalDefs.AES_ADDRESS_APP_BUILD);
        public PersistedInNVRAMandRegistryString deviceId = new PersistedInNVRAMandRegistryString("Device ID", GlobalDefs.AES_ADDRESS_DEVICE_ID);
        public PersistedInNVRAMandRegistryString serial_number = new PersistedInNVRAMandRegistryString("Serial Number", GlobalDefs.AES_ADDRESS_SITE_SERIAL_NUMBER);
        public PersistedInNVRAMandRegistryString alias = new PersistedInNVRAMandRegistryString("Alias", GlobalDefs.AES_KEY_ADDRESS_ALIAS);
        public PersistedInNVRAMandRegistryString security_key = new PersistedInNVRAMandRegistryString("Security Key", GlobalDefs.AES_ADDRESS_SITE_SECURITY_KEY);
        public PersistedInNVRAMandRegistryString distributorUrl = new PersistedInNVRAMandRegistryString("DistributorUrl", GlobalDefs.AES_ADDRESS_DISTRIBUTOR_URL);

        public PersistedInNVRAMandRegistryString deploy = new PersistedInNVRAMandRegistryString("Deploy", GlobalDefs.AES_ADDRESS_DEPLOY_TIMESTAMP);

        public PersistedInRegistryString pixServerURL = new PersistedInRegistryString("Pix Server URL");

        public PersistedInRegistryString lastSDResponse = new PersistedInRegistryString("Last SD Response");

        public PersistedInRegistryBool pixForceInstall = new PersistedInRegistryBool("Pix Force Install", false);

        public PersistedInNVRAMandRegistryString pixTerminalID = new PersistedInNVRAMandRegistryString("Pix terminal ID", GlobalDefs.AES_ADDRESS_PIX_TERMINAL_ID);
        public PersistedInNVRAMandRegistryString pixHardwareID = new PersistedInNVRAMandRegistryString("Pix hardware ID", GlobalDefs.AES_ADDRESS_PIX_HARDWARE_ID);

        public PersistedInNVRAMandRegistryString bundlesURLSentByServer = new PersistedInNVRAMandRegistryString("Bundles URL Sent By Server", GlobalDefs.AES_KEY_ADDRESS_BUNDLES_URLLIST_IN_AESREGION);
        public PersistedInNVRAMandRegistryString bundlesDownloadURLs = new PersistedInNVRAMandRegistryString("Bundles Download URLs", GlobalDefs.AES_ADDRESS_BUNDLES_URLLIST);
        /// <summary>
        /// The constructor argument is the registry name, which here is the text "0".
        /// </summary>
        public PersistedInRegistryInteger currentDownloadUrlIndex = new PersistedInRegistryInteger("0");

        /// <summary>
        /// Voucher and jackpot sequence tokens. hasNextVoucherAlready treats a zero value, or one
        /// TryGetValue cannot read, as absent.
        /// </summary>
        public PersistedInNVRAMandRegistryLong nextVoucherToken = new PersistedInNVRAMandRegistryLong("Next Voucher Token", GlobalDefs.AES_ADDRESS_BILL_SEQUENCE);
        public PersistedInNVRAMandRegistryLong nextJackpotVoucherToken = new PersistedInNVRAMandRegistryLong("Next Jackpot Voucher Token", GlobalDefs.AES_ADDRESS_JACKPOT_SEQUENCE);

        public PersistedInNVRAMandRegistryString pendingSession = new PersistedInNVRAMandRegistryString("Pending Session", GlobalDefs.AES_ADDRESS_SESSION);

        public PersistedInNVRAMandRegistryObject<GamePlaySummary> lastPlaySummary = new PersistedInNVRAMandRegistryObject<GamePlaySummary>("Last Play Summary", GlobalDefs.AES_KEY_CACHED_PLAY_SUMMARY);

        public PersistedInNVRAMandRegistryString lastDropTime = new PersistedInNVRAMandRegistryString("Last Drop Time", GlobalDefs.AES_ADDRESS_LAST_DROP_ID);

        /// <summary>
        /// hasPendingTicket uses these confirmation flags together with the ticket holders above.
        /// </summary>
        public PersistedInNVRAMandRegistryBool lastTicketPrintedConfirmedInServer = new PersistedInNVRAMandRegistryBool("Last Ticket Confirmed In Server", GlobalDefs.AES_ADDRESS_TOKEN_BILLCOLLECTED_IN_SERVER);
        public PersistedInNVRAMandRegistryBool lastJackpotTicketPrintedConfirmedInServer = new PersistedInNVRAMandRegistryBool("Last Cashout Ticket Confirmed In Server", GlobalDefs.AES_ADDRESS_JACKPOT_COLLECTED_IN_SERVER);
        public PersistedInNVRAMandRegistryBool lastCashoutTicketPrintedConfirmedInServer = new PersistedInNVRAMandRegistryBool("Last Jackpot Ticket Confirmed In Server", GlobalDefs.AES_ADDRESS_CASHOUT_TICKET_COLLECTED_IN_SERVER);
        public PersistedInNVRAMandRegistryBool pendingSessionPostTicketConfirmation = new PersistedInNVRAMandRegistryBool("Pending Session After pending Ticket Confirmation", GlobalDefs.AES_ADDRESS_PENDING_SESSION_BILLCOLLECTED);

        /// <summary>
        /// The jackpotLocked setter writes this flag on every assignment.
        /// </summary>
        public PersistedInNVRAMandRegistryBool pendingJackpotTicketPrint = new PersistedInNVRAMandRegistryBool("Pending Jackpot Ticket Ticket", GlobalDefs.AES_ADDRESS_PENDING_JACKPOT_TICKET_PRINT);

        #endregion

        public PersistedInRegistryBool enrolled = new PersistedInRegistryBool("Enrolled", false);

        public PersistedInRegistryInteger currentIdLog = new PersistedInRegistryInteger("Current Log Id");

        public PersistedInRegistryBool metersInitialized = new PersistedInRegistryBool("Meters Initialized");

        public PersistedInPilotSettingsRegistryString profile = new PersistedInPilotSettingsRegistryString("Profile", true);
        public PersistedInPilotSettingsRegistryBoolean mouseVisible = new PersistedInPilotSettingsRegistryBoolean("Mouse Visible", false, true);
        public PersistedInPilotSettingsRegistryBoolean audioCheck = new PersistedInPilotSettingsRegistryBoolean("Audio Check", false, true);
        public PersistedInPilotSettingsRegistryBoolean customGameSelectionCheck = new PersistedInPilotSettingsRegistryBoolean("Custom Game Selection Check", false, true);
        public PersistedInPilotSettingsRegistryString bezelLightsSettings = new PersistedInPilotSettingsRegistryString("Bezel Ligths Settings", false);

        public PersistedInPilotSettingsRegistryBoolean persistDoorCloseTiltNotification = new PersistedInPilotSettingsRegistryBoolean("Persist Door Close Tilt Notification", false, true);
        public PersistedInRegistryBool debugStatsEnabled = new PersistedInRegistryBool("Debug Status Enabled", false);
        public PersistedInRegistryList<string> currentGamesAllowed = new PersistedInRegistryList<string>("Current Games Allowed");
        public PersistedInRegistryInteger debugStatsIntervalMilisseconds = new PersistedInRegistryInteger("Debug Status Interval between calls in milisseconds", 2000);

        /// <summary>
        /// The default and override HAL settings are stored separately under their own names in
        /// pilot hardware settings.
        /// </summary>
        public PersistedInPilotSettingsHardwareRegistryObject<SimpleCabinetHAL.HALOverride> halDefault = new PersistedInPilotSettingsHardwareRegistryObject<SimpleCabinetHAL.HALOverride>("HAL Default");
        public PersistedInPilotSettingsHardwareRegistryObject<SimpleCabinetHAL.HALOverride> halOverride = new PersistedInPilotSettingsHardwareRegistryObject<SimpleCabinetHAL.HALOverride>("HAL Override");

        public PersistedInRegistryString pinCode = new PersistedInRegistryString("Pin Code");
        public PersistedInRegistryInteger serverURLDiscoveryPort = new PersistedInRegistryInteger("Server URL Discovery Port", 1781);

        #endregion

        /// <summary>
        /// If newIndex is given, the index first jumps to it; it then always advances by one and
        /// wraps to 0 once it reaches the list count. Example: with 3 games, newIndex 2 becomes 3
        /// and wraps to 0, while with no argument index 1 becomes 2. With an empty list, every call
        /// leaves the index at 0.
        /// </summary>
        public void UpdateCurrentSelectedGameIndex(int? newIndex = null)
        {
            if (newIndex != null)
                currentSelectedGameIndex = newIndex.Value;
            currentSelectedGameIndex++;

            if (currentSelectedGameIndex >= currentAvaliableGames.Count)
                currentSelectedGameIndex = 0;
        }

        private List<string> currentAvaliableGames = new List<string>();

        /// <summary>
        /// Assigning a list resets the selection to 0 only when the new sequence differs element by
        /// element; an equal list keeps the current index. A null value makes SequenceEqual throw
        /// ArgumentNullException before the field is replaced.
        /// </summary>
        public List<string> CurrentAvaliableGames
        {
            get => currentAvaliableGames;
            set
            {
                if (!Enumerable.SequenceEqual(currentAvaliableGames, value))
                {
                    currentSelectedGameIndex = 0;
                }

                currentAvaliableGames = value;
            }
        }

        /// <summary>
        /// Counts the persisted allowed-games list rather than currentAvaliableGames, so this total
        /// can differ from the count used for index wrapping.
        /// </summary>
        public int TotalAvaiableGames => Cabinet.model.currentGamesAllowed.Value.Count;

        public int currentSelectedGameIndex { get; set; }

        /// <summary>
        /// Returns true only once the first-request flag is cleared and both tokens read
        /// successfully and are non-zero. The &amp;&amp; chain stops at the first failure, so the
        /// jackpot token is not read when the normal token fails or is missing.
        /// </summary>
        public bool hasNextVoucherAlready()
        {
            if (Cabinet.model.isFirstVoucherRequest)
                return false;
            // We want to explicitly return false if there's any issue getting the token or if it's going to be invalid
            return Cabinet.model.nextVoucherToken.TryGetValue(out var token) &&
                    Cabinet.model.nextJackpotVoucherToken.TryGetValue(out var jptoken) && 
                        token != 0L &&
                        jptoken != 0L;
        }

        #region Pix

        private string _pixToken = string.Empty;

        // Entry point for updating the pixToken
        public string pixToken
        {
            get => _pixToken;
            // Setting a non-empty token turns pixKeepAliveStatusActive on. Setting an empty or
            // null token does not turn it off, so keep-alive status stays as it was.
            set
            {
                logger.DEBUG(LogCategory.GAME, "Setting new pix token");
                _pixToken = value;
                if (!string.IsNullOrEmpty(value))
                {
                    pixKeepAliveStatusActive = true;
                }
            }
        }

        /// <summary>
        /// When the persisted Pix hardware id is empty, this fills it from the MAC address that
        /// IPManager returns, or from a new GUID string if none is found. Later reads return the
        /// stored value, so the id stays the same across calls.
        /// </summary>
        public string getPixHardwareID
        {
            get
            {
                if (string.IsNullOrEmpty(pixHardwareID.Value))
                {
                    var mac = IPManager.GetMacAddress();
                    if (string.IsNullOrEmpty(mac))
                    {
                        logger.ERROR(LogCategory.NETWORK, "Could not find mac address, generating new GUID for pixHardware");
                        mac = Guid.NewGuid().ToString();
                    }

                    pixHardwareID.Value = mac;
                }

                return pixHardwareID.Value;
            }
        }

        /// <summary>
        /// The Pix intervals and timeouts are in milliseconds, while pixTimer and the carousel
        /// timer are float seconds.
        /// </summary>
        public int pixKeepAliveInterval = 1000;
        public int pixInInterval = 1000;
        public int pixInTimeout = 120000;
        public float pixTimer = 60f;
        public string pixCurrentTicketID = string.Empty;
        public string pixConfirmBetMessage = string.Empty;
        /// <summary>
        /// Converts the Pix timeout from milliseconds to seconds; for example, 120000 gives 120f. A
        /// zero or negative timeout falls back to 120 seconds.
        /// </summary>
        public float autocashoutTimer => (pixInTimeout > 0 ? pixInTimeout / 1000f : 120);


        public float autoCarrousellTimer = 120f;

        public bool pixKeepAliveStatusActive;

        public bool executeAutoCahout;

        #endregion

        public Action onCarrousellActivated;

        private bool executeAutoCarrousel;

        public bool ExecuteAutoCarrousel
        {
            get => executeAutoCarrousel;
            // Every assignment fires onCarrousellActivated, even when the value is unchanged or
            // set to false, so subscribers must read the property to learn the new state.
            set
            {
                executeAutoCarrousel = value;
                onCarrousellActivated?.Invoke();
            }
        }

        public bool jackpotLocked
        {
            get => _jackpotLocked;
            // Each assignment writes pendingJackpotTicketPrint to match, then enters or exits the
            // JACKPOT_LOCKED hardware control context. The persisted flag is written before the
            // hardware call, so it is already updated if that call throws.
            set
            {
                _jackpotLocked = value;
                pendingJackpotTicketPrint.Value = value;
                if (value)
                {
                    Cabinet.hardwareControl.contextEnter(ControlContext.JACKPOT_LOCKED);
                }
                else
                {
                    Cabinet.hardwareControl.contextExit(ControlContext.JACKPOT_LOCKED);
                }
            }
        }

        public CabinetModel()
        {
        }

        #region Helper Methods

        /// <summary>
        /// Zeroes credits through updateCredits, so the state machine and historical log see the
        /// change. It then clears the terminal id, which makes IsPixInstalled false, and the token,
        /// which leaves keep-alive status unchanged.
        /// </summary>
        public void PixUninstall()
        {
            updateCredits(0);
            pixTerminalID.Value = string.Empty;
            pixToken = string.Empty;
        }

        public void PixClearToken()
        {
            pixToken = string.Empty;
        }

        public bool IsPixInstalled => !string.IsNullOrEmpty(pixTerminalID.Value);

        public bool IsPixAuthenticated => !string.IsNullOrEmpty(pixToken);

        /// <summary>
        /// Prefers the persisted last Site Director response and falls back to the mocked JSON when
        /// that is null or empty. Malformed JSON makes DeserializeObject throw and leaves
        /// lastSiteDirectorResponse unchanged.
        /// </summary>
        public void GetLastSDResponse()
        {
            var content = lastSDResponse.Value;
            if (string.IsNullOrEmpty(content))
            {
                content = mockedLastSDResponse;
            }

            lastSiteDirectorResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<SiteDirectorResponse>(content);
        }

        /// <summary>
        /// The cabinet counts as initialized once any DeviceStatusAnswer has been assigned to
        /// siteStatus.
        /// </summary>
        public bool siteStatusInitialized()
        {
            return siteStatus != null;
        }

        /// <summary>
        /// Joins version and build with a dot; for example, version "1.2" and build "34" give
        /// "1.2.34". An empty or null build returns the version alone.
        /// </summary>
        public string full_app_version
        {
            get
            {
                var v = Cabinet.model.version.Value;
                var b = Cabinet.model.build.Value;
                if (string.IsNullOrEmpty(b))
                {
                    return v;
                }

                return v + "." + b;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing when the amount equals the current meter, so no duplicate event or log line
        /// is produced. A negative argument still dispatches that negative value and logs it, while
        /// the meter itself stores 0 through the clamping setter.
        /// </summary>
        public void updateCredits(int credits)
        {
            if (credits != Cabinet.model.credit_meter)
            {
                Cabinet.model.credit_meter = credits;
                Cabinet.gameFSM.DispatchEventInStates(GameEventType.CREDITS_UPDATED, credits);
                LogHelper.saveHistoricalLog("CASH CHANGE TO " + MoneyUtils.centsToDollarString(credits).ToUpper());
            }
        }

        /// <summary>
        /// Records which games were downloaded, together with the GlobalClock time and the running
        /// Unity application version at the moment of construction.
        /// </summary>
        public class LastSuccessfulDownload
        {
            public DateTime timestamp;
            public string[] games = Array.Empty<string>();
            public string version;

            public LastSuccessfulDownload(string[] games)
            {
                this.games = games;
                this.timestamp = GlobalClock.Now();
                this.version = Application.version;
            }
        }
    }
}
