/*
 * Registers named HTTP routes on a NetworkManager and sends the cabinet's requests through it.
 * configure() maps each route name to a method and a path template and sets the manufacturer
 * endpoint from site configuration. changeServerUrl and setDistributorUrl point the server and
 * distributor endpoints at their URLs. Each request method builds a path-parameter dictionary,
 * mostly from tokens held in Cabinet.model, and calls CALL<T> with an endpoint name and a route
 * name, returning the Guid that CALL gives back. Nested classes describe Pix call data and a paged
 * history of failed Pix transactions.
 */
using com.telbeno.cabinet.log;
using com.telbeno.common.log;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace com.telbeno.cabinet.network
{
    /// <summary>
    /// Request methods only work after configure() has registered routes, because each CALL names a
    /// route by the string constants below.
    /// </summary>
    public class CabinetNetwork
    {
        private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetNetwork));
        /// <summary>
        /// The en-US format info makes FormatDate2 write English day and month abbreviations
        /// whatever the machine's culture is.
        /// </summary>
        private DateTimeFormatInfo DATETIME_CULTURE = CultureInfo.CreateSpecificCulture("en-US").DateTimeFormat;
        /// <summary>
        /// Endpoint names are keys shared by configureEndpoint and CALL. The URL behind each is set
        /// by changeServerUrl, setManufacturerUrl (or configureManufacturerUrl) and
        /// setDistributorUrl.
        /// </summary>
        public static readonly string SERVER_ENDPOINT = "server";
        public static readonly string MANUFACTURER_ENDPOINT = "manufacturer";
        public static readonly string DISTRIBUTOR_ENDPOINT = "distributor";
        /// <summary>
        /// Route names are only keys. configure() binds each to its real path, so a name need not
        /// match its path, as ACTIVATE_ROUTE shows.
        /// </summary>
        public static readonly string ENROLL_ROUTE = "enroll";
        public static readonly string UNENROLL_ROUTE = "unenroll";
        public static readonly string ACTIVATE_ROUTE = "activate_5_0";
        public static readonly string KEEP_ALIVE_ROUTE = "keepalive";
        public static readonly string SET_STATUS_ROUTE = "set_status";
        public static readonly string GET_DEVICE_STATUS_ROUTE = "get_device_status";
        public static readonly string SEND_LOGS_ROUTE = "send_logs";
        public static readonly string GET_TERM_DISABLE_ROUTE = "get_term_disable";
        public static readonly string SEND_METERS_ROUTE = "send_meters";
        public static readonly string GET_SITE_CONFIG_ROUTE = "get_site_config";
        public static readonly string BILL_INSERTED_ROUTE = "bill_inserted";
        public static readonly string BILL_STACKED_ROUTE = "bill_stacked";
        public static readonly string AUTOPLAY_ADD_CASH_ROUTE = "autoplay_add_cash";
        public static readonly string AUTOPLAY_ADD_CASH_STACKED_ROUTE = "autoplay_add_cash_stacked";
        public static readonly string VOUCHER_INSERTED_ROUTE = "voucher_inserted";
        public static readonly string VOUCHER_STACKED_ROUTE = "voucher_stacked";
        public static readonly string GET_NEXT_VOUCHER_ROUTE = "get_next_voucher";
        public static readonly string PRINT_VOUCHER_ROUTE = "print_voucher";
        public static readonly string GET_CURRENT_SESSION_ROUTE = "get_current_session";
        public static readonly string LOBBY_INFORMATION_ROUTE = "lobby_information";
        public static readonly string GAME_INFORMATION_ROUTE = "game_information";
        public static readonly string CONSUME_TICKET_ROUTE = "consume_ticket";
        public static readonly string PIX_INSTALATION_ROUTE = "pix_install";
        public static readonly string PIX_AUTH_ROUTE = "pix_auth";
        public static readonly string PIX_KEEP_ALIVE_ROUTE = "pix_keep_alive";
        public static readonly string PIX_GET_BALANCE_ROUTE = "pix_get_balance";
        public static readonly string PIX_IN_ROUTE = "pix_in";
        public static readonly string PIX_WITHDRAW_ROUTE = "pix_withdraw";
        public static readonly string PIX_OUT_ROUTE = "pix_out";
        public static readonly string PIX_CONSUME_TICKET_ROUTE = "pix_consume_ticket";
        public static readonly string PIX_CONSUME_TICKET_BASE_URL_ROUTE = "pix_consume_ticket_base_url";
        public static readonly string PIX_BILL_INSERTED_BASE_URL_ROUTE = "pix_bill_insert";
        public static readonly string PIX_BILL_STACKED_BASE_URL_ROUTE = "pix_bill_stacked";
        public static readonly string PIX_PRINT_TICKET_BASE_URL_ROUTE = "pix_print_ticket";
        public static readonly string ROTATE_KEY_ROUTE = "rotate_key";
        public static readonly string HELP_REQUEST_ROUTE = "help_request";
        /// <summary>
        /// A plain holder of route strings and tokens. In this class it is only created empty, by
        /// the PixConsumeTicketCall constructor.
        /// </summary>
        public class Routes
        {
            public string cashInRoute;
            public string cashInStackedRoute;
            public string cashOutRoute;
            public string commToken;
            public string billGuid;
            public string ip;
        }

        /// <summary>
        /// Carries the data for a Pix ticket consumption. Each instance gets its own transaction id
        /// at construction.
        /// </summary>
        public class PixConsumeTicketCall
        {
            public Guid transactionId { get; set; }
            public string machineId { get; set; }
            public string routeUrl { get; set; }
            public string commToken { get; set; }
            public string currentSessionRoute { get; set; }
            public string formId { get; set; }
            public string playerSessionToken { get; set; }
            public string gameGuid { get; set; }
            public PixMakeBetWinCall makeBetWinCall { get; set; }
            public Routes routeDto { get; set; }

            public PixConsumeTicketCall(string machineId, string routeUrl, string commToken, string currentSessionRoute, string formId, string playerSessionToken, string gameGuid)
            {
                // A fresh Guid per instance, so two objects built from identical arguments still
                // carry different transaction ids.
                this.transactionId = Guid.NewGuid();
                this.machineId = machineId;
                this.routeUrl = routeUrl;
                this.commToken = commToken;
                this.currentSessionRoute = currentSessionRoute;
                this.formId = formId;
                this.playerSessionToken = playerSessionToken;
                this.gameGuid = gameGuid;
                // routeDto starts as an empty Routes, so its fields can be set without a null
                // check. makeBetWinCall stays null until assigned.
                this.routeDto = new Routes();
            }
        }

        public class PixMakeBetWinCall
        {
            public string token { get; set; }
            public int betvalue { get; set; }
            public int gamecod { get; set; }
            public int validacao { get; set; }

            /// <summary>
            /// The betValue argument is stored in the lowercase betvalue property. The other
            /// arguments are copied under their own names.
            /// </summary>
            public PixMakeBetWinCall(string token, int betValue, int gamecod, int validacao)
            {
                this.token = token;
                this.betvalue = betValue;
                this.gamecod = gamecod;
                this.validacao = validacao;
            }
        }

        /// <summary>
        /// One page of PixTransaction records plus paging data: totals, page number and size, and
        /// first, last and empty flags.
        /// </summary>
        public class PixHistoryAnswer
        {
            public List<PixTransaction> content { get; set; }
            public Pageble pageable { get; set; }
            public int totalPages { get; set; }
            public int totalElements { get; set; }
            public bool last { get; set; }
            public int size { get; set; }
            public int number { get; set; }
            public bool first { get; set; }
            public bool empty { get; set; }
        }

        /// <summary>
        /// One failed Pix operation, holding the step that failed, when it failed, whether and when
        /// it was solved, and both balances.
        /// </summary>
        public class PixTransaction
        {
            public int pilotBalance { get; set; }
            public int pixBalance { get; set; }
            public string operationName { get; set; }
            public string stepFailed { get; set; }
            public DateTime failedTime { get; set; }
            public bool solved { get; set; }
            public DateTime? solvedTime { get; set; }
            /// <summary>
            /// Prints failedTime as stored, using the current culture's default format, not the
            /// local-time view from FailedTimeLocal.
            /// </summary>
            public string GetResume()
            {
                return $"Operation: {operationName}, Step Failed: {stepFailed}, Failed Time: {failedTime}, Solved: {solved}, Pix Balance: {pixBalance}, Pilot Balance: {pilotBalance}";
            }
            /// <summary>
            /// Groups exact, case-sensitive step names into three messages. For example,
            /// "BillStacked" gives "Pilot operation failed" and "PixBet" gives "Pix operation
            /// failed", while null, "pixbet" or any other text falls to "Unknown error".
            /// </summary>
            public string GetTranslatedStepFailed()
            {
                return stepFailed switch
                {
                    "BillInsert" or "BillStacked" or "Cashout" or "ConsumeTicket" => "Pilot operation failed",
                    "PixPayWin" or "PixBet" => "Pix operation failed",
                    _ => "Unknown error",
                };
            }
            /// <summary>
            /// ToLocalTime treats a failedTime of Unspecified kind as UTC and leaves one already of
            /// Local kind unchanged.
            /// </summary>
            public DateTime FailedTimeLocal => failedTime.ToLocalTime();

        }

        /// <summary>
        /// Paging details nested in PixHistoryAnswer as its pageable property.
        /// </summary>
        public class Pageble
        {
            public int pageNumber { get; set; }
            public int pageSize { get; set; }
            public int offset { get; set; }
            public bool unpaged { get; set; }
            public bool paged { get; set; }
        }

        /// <summary>
        /// Set once by the constructor. Every route registration, endpoint change and request in
        /// this class goes through it.
        /// </summary>
        public NetworkManager networkManager;
        /// <summary>
        /// These three values become the {request} path segment in the private helpRequest, one per
        /// public overload.
        /// </summary>
        public const string HELP_REQUEST_HELP = "HELP";
        public const string HELP_REQUEST_CASHIN = "CASHIN";
        public const string HELP_REQUEST_CASHOUT = "CASHOUT";

        public CabinetNetwork(NetworkManager networkManager)
        {
            this.networkManager = networkManager;
        }

        public void configure()
        {
            // Runs before configureManufacturerUrl, which reads
            // Cabinet.model.lastSiteDirectorResponse.config. Keep this order if steps are added.
            Cabinet.model.GetLastSDResponse();
            configureManufacturerUrl();
            // Braced segments such as {comm_token} or {deviceid} match the pathParameters keys the
            // request methods below pass, so a renamed key must change in both places.
            this.networkManager.configureRoute(ENROLL_ROUTE, RequestMethod.POST, "/enroll");
            this.networkManager.configureRoute(UNENROLL_ROUTE, RequestMethod.POST, "/unenroll");
            this.networkManager.configureRoute(ACTIVATE_ROUTE, RequestMethod.POST, "/device/activate_5_0/{deviceid}/{version}/{ip}/{security_key}/{serial_number}");
            // KEEP_ALIVE_ROUTE is configured again further down with a {comm_token} template,
            // which is the key keepalive() supplies.
            this.networkManager.configureRoute(KEEP_ALIVE_ROUTE, RequestMethod.GET, "/keepalive/{session_token}");
            this.networkManager.configureRoute(SET_STATUS_ROUTE, RequestMethod.POST, "/device/set_cabinet_status/{comm_token}/{ip}");
            this.networkManager.configureRoute(SEND_LOGS_ROUTE, RequestMethod.POST, "/device/send_logs/{comm_token}/{ip}");
            this.networkManager.configureRoute(ROTATE_KEY_ROUTE, RequestMethod.GET, "/device/rotate_key/{comm_token}/{deviceid}");
            this.networkManager.configureRoute(GET_TERM_DISABLE_ROUTE, RequestMethod.GET, "/get_term_disable/{session_token}");
            this.networkManager.configureRoute(SEND_METERS_ROUTE, RequestMethod.POST, "/meter/send_meters/{comm_token}");
            this.networkManager.configureRoute(GET_SITE_CONFIG_ROUTE, RequestMethod.GET, "/get_site_config/{session_token}");
            this.networkManager.configureRoute(BILL_INSERTED_ROUTE, RequestMethod.GET, "/session/bill_inserted/{comm_token}/{value}/{guid}");
            this.networkManager.configureRoute(BILL_STACKED_ROUTE, RequestMethod.GET, "/session/bill_stacked/{comm_token}/{value}/{stacked}/{guid}");
            this.networkManager.configureRoute(VOUCHER_INSERTED_ROUTE, RequestMethod.GET, "/voucher/voucher_inserted/{comm_token}/{barcode}/{ip}");
            this.networkManager.configureRoute(VOUCHER_STACKED_ROUTE, RequestMethod.GET, "/voucher/voucher_stacked/{comm_token}/{barcode}/{stacked}/{ip}");
            // Same path templates as BILL_INSERTED_ROUTE and BILL_STACKED_ROUTE. Only the route
            // name differs, so autoplay calls hit the same server paths under their own names.
            this.networkManager.configureRoute(AUTOPLAY_ADD_CASH_ROUTE, RequestMethod.GET, "/session/bill_inserted/{comm_token}/{value}/{guid}");
            this.networkManager.configureRoute(AUTOPLAY_ADD_CASH_STACKED_ROUTE, RequestMethod.GET, "/session/bill_stacked/{comm_token}/{value}/{stacked}/{guid}");
            this.networkManager.configureRoute(GET_NEXT_VOUCHER_ROUTE, RequestMethod.GET, "/voucher/get_next_voucher/{comm_token}");
            this.networkManager.configureRoute(PRINT_VOUCHER_ROUTE, RequestMethod.POST, "/voucher/print_voucher/{comm_token}/{ip}");
            this.networkManager.configureRoute(GET_CURRENT_SESSION_ROUTE, RequestMethod.GET, "/session/cash_amount_1_0/{comm_token}");
            this.networkManager.configureRoute(LOBBY_INFORMATION_ROUTE, RequestMethod.GET, "/game/lobby_information_for_device_1_0/{comm_token}");
            this.networkManager.configureRoute(GAME_INFORMATION_ROUTE, RequestMethod.GET, "/game/game_information_for_device_1_0/{comm_token}/{gametitle}");
            this.networkManager.configureRoute(GET_DEVICE_STATUS_ROUTE, RequestMethod.GET, "/device/get_device_status/{comm_token}/{ip}");
            this.networkManager.configureRoute(CONSUME_TICKET_ROUTE, RequestMethod.GET, "/game/consumeticket_5_0/{comm_token}/{form}/{player_session_token}/{guid}");
            this.networkManager.configureRoute(PIX_INSTALATION_ROUTE, RequestMethod.GET, "/pix/install/{comm_token}/{hardware_id}");
            this.networkManager.configureRoute(PIX_AUTH_ROUTE, RequestMethod.GET, "/pix/authenticate/{comm_token}/{hardware_id}/{terminal_id}");
            this.networkManager.configureRoute(KEEP_ALIVE_ROUTE, RequestMethod.GET, "/ping/keep_alive/{comm_token}");
            this.networkManager.configureRoute(PIX_GET_BALANCE_ROUTE, RequestMethod.GET, "/pix/get_balance/{comm_token}/{pix_token}");
            this.networkManager.configureRoute(PIX_KEEP_ALIVE_ROUTE, RequestMethod.GET, "/pix/keep_alive/{comm_token}/{pix_token}");
            this.networkManager.configureRoute(PIX_IN_ROUTE, RequestMethod.GET, "/pix/pix_in/{comm_token}/{pix_token}/{amount}/{status}/{validation}");
            this.networkManager.configureRoute(PIX_OUT_ROUTE, RequestMethod.GET, "/pix/pix_out/{comm_token}/{pix_token}/{amount}/{validation}");
            this.networkManager.configureRoute(PIX_WITHDRAW_ROUTE, RequestMethod.GET, "/pix/withdraw/{comm_token}/{pix_token}/{amount}");
            // The template has seven segments, all filled by pixConsumeTicket, including a random
            // validacao and the ticket's guid as transactionId.
            this.networkManager.configureRoute(PIX_CONSUME_TICKET_ROUTE, RequestMethod.GET, "/pix/consume_ticket/{comm_token}/{pix_token}/{form}/{player_session_token}/{gamecod}/{validacao}/{transactionId}");
            this.networkManager.configureRoute(PIX_CONSUME_TICKET_BASE_URL_ROUTE, RequestMethod.GET, "/game/consumeticket_5_0");
            this.networkManager.configureRoute(PIX_BILL_INSERTED_BASE_URL_ROUTE, RequestMethod.GET, "/session/bill_inserted");
            this.networkManager.configureRoute(PIX_BILL_STACKED_BASE_URL_ROUTE, RequestMethod.GET, "/session/bill_stacked");
            this.networkManager.configureRoute(PIX_PRINT_TICKET_BASE_URL_ROUTE, RequestMethod.POST, "/voucher/print_voucher");
            // {request} takes one of the HELP_REQUEST_* constants.
            this.networkManager.configureRoute(HELP_REQUEST_ROUTE, RequestMethod.GET, "/device/help_request/{comm_token}/{ip}/{request}");
        }

        public void changeServerUrl(String serverURL)
        {
            Cabinet.model.serverUrl = serverURL;
            this.networkManager.configureEndpoint(SERVER_ENDPOINT, serverURL.Trim());
        }

        public void configureManufacturerUrl()
        {
            // Boolean.Parse accepts only "true" or "false" in any case, with surrounding
            // whitespace allowed. A missing or other value throws here before any fallback can
            // apply.
            bool useSSL = Boolean.Parse(Cabinet.model.lastSiteDirectorResponse.config.getValue("expand.manufacturer.useSSL", null));
            // The SSL flag picks both the scheme and which port key is read.
            String port = Cabinet.model.lastSiteDirectorResponse.config.getValue(useSSL ? "expand.manufacturer.ssl.port" : "expand.manufacturer.port", null);
            String hostname = Cabinet.model.lastSiteDirectorResponse.config.getValue("machine.manufacturer.host.name", null);
            String scheme = useSSL ? "https" : "http";

            String rawURL = $"{scheme}://{hostname}:{port}";

            string manufacturerUrl = rawURL;
            Uri parsedUrl;
            bool isUrlValid = Uri.TryCreate(manufacturerUrl, UriKind.Absolute, out parsedUrl);
            if (isUrlValid)
            {
                // Even an absolute URI that parses is rejected unless its scheme is http or https.
                isUrlValid = parsedUrl.Scheme == Uri.UriSchemeHttp || parsedUrl.Scheme == Uri.UriSchemeHttps;
            }
            if (!isUrlValid)
            {
                // The build-settings URL is used as is, without the same validation.
                manufacturerUrl = CabinetMain.Instance.gameBuildSettings.manufacturerURL;
            }

            // Goes through setManufacturerUrl so the model and the endpoint get the same value.
            this.setManufacturerUrl(manufacturerUrl);
        }

        /// <summary>
        /// No validation: the model field and the manufacturer endpoint both take the given string.
        /// </summary>
        public void setManufacturerUrl(string manufacturerURL) {
            Cabinet.model.manufacturerUrl = manufacturerURL;
            this.networkManager.configureEndpoint(MANUFACTURER_ENDPOINT, manufacturerURL);
        }

        /// <summary>
        /// Writes through the model's distributorUrl.Value, then points the distributor endpoint at
        /// the same string.
        /// </summary>
        public void setDistributorUrl(string distributorUrl) {
            Cabinet.model.distributorUrl.Value = distributorUrl;
            this.networkManager.configureEndpoint(DISTRIBUTOR_ENDPOINT, distributorUrl);
        }

        private string FormatDate2(DateTime dt)
        {
            // English day and month abbreviations, two-digit day, 24-hour time, a literal GMT, a
            // signed hours:minutes offset such as "-03:00", then the year. "yyy" pads to at least
            // three digits.
            return dt.ToString("ddd MMM dd HH':'mm':'ss \"GMT\" zzz yyy", DATETIME_CULTURE);
        }

        /// <summary>
        /// Sends the device description and identity to the manufacturer endpoint, with 2 transport
        /// attempts, a timeout of 2000 and an expiry of 5000 as passed to CALL.
        /// </summary>
        public Guid activate(string deviceId, string version, string securityKey, string serialNumber)
        {
            string ip_address = IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);
            if (String.IsNullOrEmpty(ip_address))
            {
                ip_address = "0.0.0.0";
            }
            ClientData clientData = new ClientData();

            DeviceInfo deviceInfo = new DeviceInfo();
            deviceInfo.deviceVersion = SystemInfo.deviceModel;
            // For example, a 1920x1080 display with targetFrameRate 60 gives "1920x1080@60fps".
            // Unity's default targetFrameRate of -1 shows up as "@-1fps".
            deviceInfo.stage = Display.displays[0].systemWidth.ToString() + "x" + Display.displays[0].systemHeight.ToString() + string.Format("@{0}fps", Application.targetFrameRate);
            // debugger, cpuArchitecture, playerType and appRunCount are fixed values, not read
            // from the device.
            deviceInfo.debugger = false;
            deviceInfo.cpuArchitecture = "x64";
            deviceInfo.playerType = "Cabinet";
            deviceInfo.display = Display.displays[0].systemWidth.ToString() + "x" + Display.displays[0].systemHeight.ToString() + "@color";
            deviceInfo.os = SystemInfo.operatingSystem;
            deviceInfo.appRunCount = 283;
            deviceInfo.unityRuntimeVersion = Application.unityVersion;
            // Both restart times are set to the current local time at the moment of the call.
            deviceInfo.lastAutoRestartTime = FormatDate2(DateTime.Now);
            deviceInfo.lastManualRestartTime = FormatDate2(DateTime.Now);

            clientData.deviceInfo = deviceInfo;
            clientData.lastSession = null;

            if (String.IsNullOrEmpty(securityKey))
            {
                // "none" stands in for a null or empty key so the {security_key} segment is never
                // empty.
                securityKey = "none";
            }

            Dictionary<string, string> body = new Dictionary<string, string>();
            // The body has a single field, client_data, holding ClientData serialized to JSON.
            body["client_data"] = JsonUtils.toJson(clientData);

            var parameters = new Dictionary<string, string> {
                { "deviceid", deviceId },
                { "version", version },
                { "security_key", securityKey },
                { "ip", ip_address },
                { "serial_number", serialNumber }
            };

            return this.networkManager.CALL<ActivateAnswer>(
                MANUFACTURER_ENDPOINT,
                ACTIVATE_ROUTE,
                pathParameters: parameters,
                body: body,
                maxTransportAttempts: 2,
                timeoutTime: 2000,
                expireTime: 5000
            );
        }

        /// <summary>
        /// Plain pass-through, so code holding a CabinetNetwork can drive the manager without
        /// reaching into networkManager.
        /// </summary>
        public void processRequests()
        {
            networkManager.processRequests();
        }

        /// <summary>
        /// Unlike the other request methods, this returns nothing, so the caller cannot match the
        /// call's Guid to a later result.
        /// </summary>
        public void keepalive()
        {
            var parameters = new Dictionary<string, string> {
                { "comm_token", Cabinet.model.comm_token }
            };
            this.networkManager.CALL<Response>(SERVER_ENDPOINT, KEEP_ALIVE_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// Uses session_token, not comm_token, matching the {session_token} template of
        /// GET_TERM_DISABLE_ROUTE.
        /// </summary>
        public Guid getTerminalDisable()
        {
            var parameters = new Dictionary<string, string> {
                { "session_token", Cabinet.model.session_token }
            };
            return this.networkManager.CALL<ResponseWithAnswer<TerminalDisableAnswer>>(SERVER_ENDPOINT, GET_TERM_DISABLE_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// Goes to the manufacturer endpoint with the comm token and the given device id.
        /// </summary>
        public Guid rotateKey(string deviceId)
        {
            var parameters = new Dictionary<string, string> {
                { "comm_token", Cabinet.model.comm_token },
                { "deviceid", deviceId }
            };
            return this.networkManager.CALL<RotateKeyAnswer>(MANUFACTURER_ENDPOINT, ROTATE_KEY_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// Asks the distributor endpoint for the cash-amount session of the current comm token.
        /// </summary>
        public Guid getCurrentSession()
        {
            var parameters = new Dictionary<string, string> {
                { "comm_token", Cabinet.model.comm_token }
            };
            return this.networkManager.CALL<CabinetSessionAnswer>(DISTRIBUTOR_ENDPOINT, GET_CURRENT_SESSION_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// billValue and guidValue go into the path as given. maxTransportAttempts 0 with timeout
        /// and expiry of 9800 is the same setting used by voucherInserted and autoplayAddCash.
        /// </summary>
        public Guid billInserted(string billValue, string guidValue)
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "value", billValue },
                { "guid", guidValue }
            };
            return this.networkManager.CALL<Response>(SERVER_ENDPOINT, BILL_INSERTED_ROUTE, pathParameters: parameters,
                maxTransportAttempts: 0, timeoutTime: 9800, expireTime: 9800);
        }

        public Guid billStacked(string billValue, string guidValue, bool stacked)
        {
            // Encoded as "1" or "0" for the {stacked} segment. voucherStacked and
            // autoplayAddCashStacked use the same encoding.
            int isStacked = stacked ? 1 : 0;
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "value", billValue },
                { "guid", guidValue },
                { "stacked", isStacked.ToString() }
            };
            return this.networkManager.CALL<CabinetSessionAnswer>(SERVER_ENDPOINT, BILL_STACKED_ROUTE, pathParameters: parameters);
        }

        public Guid voucherInserted(long barcode)
        {
            string ip_address = IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);
            if (String.IsNullOrEmpty(ip_address))
            {
                ip_address = "0.0.0.0";
            }

            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "barcode", System.Convert.ToString(barcode) },
                { "ip", ip_address }
            };
            return this.networkManager.CALL<ResponseWithAnswer<VoucherRecordAnswer>>(SERVER_ENDPOINT, VOUCHER_INSERTED_ROUTE, pathParameters: parameters,
                maxTransportAttempts: 0, timeoutTime: 9800, expireTime: 9800);
        }

        public Guid voucherStacked(bool stacked, long barcode)
        {
            string ip_address = IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);
            if (String.IsNullOrEmpty(ip_address))
            {
                ip_address = "0.0.0.0";
            }
            // Builds the "1" or "0" text directly instead of through an int, but with the same
            // result as billStacked.
            String isStacked = stacked ? "1" : "0";

            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "stacked", isStacked },
                { "barcode", System.Convert.ToString(barcode) },
                { "ip", ip_address }
            };
            return this.networkManager.CALL<CabinetSessionAnswer>(SERVER_ENDPOINT, VOUCHER_STACKED_ROUTE, pathParameters: parameters);
        }

        public Guid getNextVoucher()
        {
            var parameters = new Dictionary<string, string> {
                { "comm_token", Cabinet.model.comm_token }
            };
            return this.networkManager.CALL<CabinetGetNextVoucherAnswer>(
                DISTRIBUTOR_ENDPOINT,
                GET_NEXT_VOUCHER_ROUTE,
                pathParameters: parameters
            );
        }

        public Guid sendPrintTicketConfirmation(long barcode, int amount, DateTime printedTime)
        {
            string ip_address = IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);
            if (String.IsNullOrEmpty(ip_address))
            {
                ip_address = "0.0.0.0";
            }

            var requestData = new PrintVoucherData();
            requestData.barcode = barcode;
            requestData.amount = amount;
            // Converted to UTC first. A printedTime of Unspecified kind is treated as local time
            // by ToUniversalTime. The trailing Z marks the UTC text.
            requestData.printed = printedTime.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");

            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "ip", ip_address }
            };
            // The receipt goes in the body under jsonInput, and the path only carries comm_token
            // and ip.
            var body = new Dictionary<string, string>
            {
                { "jsonInput", requestData.AsJson() }
            };
            return this.networkManager.CALL<CabinetSessionAnswer>(
                SERVER_ENDPOINT,
                PRINT_VOUCHER_ROUTE,
                pathParameters: parameters,
                body: body
            );
        }

        public Guid lobbyInformation()
        {
            var parameters = new Dictionary<string, string> {
                { "comm_token", Cabinet.model.comm_token }
            };
            return this.networkManager.CALL<LobbyInformationAnswer>(SERVER_ENDPOINT, LOBBY_INFORMATION_ROUTE, pathParameters: parameters);
        }

        public Guid gameInformation(string title)
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "gametitle", title }
            };
            return this.networkManager.CALL<GameInformationForDeviceResponse>(DISTRIBUTOR_ENDPOINT, GAME_INFORMATION_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// form and guid come from the ticket, while player_session_token comes from the model. The
        /// expiry of 32000 is far longer than the 2000 timeout across 2 attempts.
        /// </summary>
        public Guid consumeTicket(PlayTicketData data)
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "form", data.form },
                { "player_session_token", Cabinet.model.player_session_token },
                { "guid", data.guid.ToString() }
            };
            return this.networkManager.CALL<ConsumeTicketResponse>(
                DISTRIBUTOR_ENDPOINT,
                CONSUME_TICKET_ROUTE,
                pathParameters: parameters,
                maxTransportAttempts: 2,
                timeoutTime: 2000,
                expireTime: 32000
            );
        }

        public Guid getDeviceStatus()
        {
            string ip_address = IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);
            if (String.IsNullOrEmpty(ip_address))
            {
                ip_address = "0.0.0.0";
            }

            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "ip", ip_address }
            };
            return this.networkManager.CALL<DeviceStatusAnswer>(DISTRIBUTOR_ENDPOINT, GET_DEVICE_STATUS_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// Same parameters and limits as billInserted, sent under the AUTOPLAY_ADD_CASH_ROUTE name,
        /// which shares its path template.
        /// </summary>
        public Guid autoplayAddCash(string billValue, string guidValue)
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "value", billValue },
                { "guid", guidValue }
            };
            return this.networkManager.CALL<Response>(SERVER_ENDPOINT, AUTOPLAY_ADD_CASH_ROUTE, pathParameters: parameters,
                maxTransportAttempts: 0, timeoutTime: 9800, expireTime: 9800);
        }

        /// <summary>
        /// stacked defaults to true, so callers that omit it report the cash as stacked ("1").
        /// </summary>
        public Guid autoplayAddCashStacked(string billValue, string guidValue, bool stacked=true)
        {
            int isStacked = stacked ? 1 : 0;
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "value", billValue },
                { "guid", guidValue },
                { "stacked", isStacked.ToString() }
            };
            return this.networkManager.CALL<CabinetSessionAnswer>(SERVER_ENDPOINT, AUTOPLAY_ADD_CASH_STACKED_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// Registers the Pix hardware id for the current comm token.
        /// </summary>
        public Guid pixInstall()
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "hardware_id", Cabinet.model.getPixHardwareID }
            };
            return this.networkManager.CALL<PixInstallAnswer>(SERVER_ENDPOINT, PIX_INSTALATION_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// Adds the terminal id read from pixTerminalID.Value to the install parameters.
        /// </summary>
        public Guid pixAuth()
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "hardware_id", Cabinet.model.getPixHardwareID },
                { "terminal_id", Cabinet.model.pixTerminalID.Value }
            };
            return this.networkManager.CALL<PixAuthAnswer>(SERVER_ENDPOINT, PIX_AUTH_ROUTE, pathParameters: parameters);
        }

        public Guid pixKeepAlive()
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "pix_token", Cabinet.model.pixToken }
            };
            // Tighter than most calls: 2 attempts with a timeout of 2000 and an expiry of 3000.
            return this.networkManager.CALL<PixKeepAliveAnswer>(SERVER_ENDPOINT, PIX_KEEP_ALIVE_ROUTE, pathParameters: parameters, maxTransportAttempts: 2, timeoutTime: 2000, expireTime: 3000);
        }

        public Guid pixGetBalance()
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "pix_token", Cabinet.model.pixToken }
            };
            return this.networkManager.CALL<PixGetBalanceAnswer>(SERVER_ENDPOINT, PIX_GET_BALANCE_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// The ticket's guid is sent as transactionId, so this call and consumeTicket for the same
        /// ticket carry the same id.
        /// </summary>
        public Guid pixConsumeTicket(PlayTicketData ticketData)
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "pix_token", Cabinet.model.pixToken },
                { "form", ticketData.form },
                { "player_session_token", Cabinet.model.player_session_token },
                { "gamecod", ticketData.gameCode.ToString() },
                { "validacao", UnityEngine.Random.Range(0, 100).ToString() },
                { "transactionId", ticketData.guid.ToString() }
            };
            return this.networkManager.CALL<PixConsumeTicketResultsAnswer>(
                SERVER_ENDPOINT,
                PIX_CONSUME_TICKET_ROUTE,
                pathParameters: parameters,
                maxTransportAttempts: 3,
                timeoutTime: 2000,
                expireTime: 2000
            );
        }

        /// <summary>
        /// The three public overloads differ only in the request text passed to the private helper.
        /// </summary>
        public Guid helpRequest()
        {
            return helpRequest(HELP_REQUEST_HELP);
        }
        public Guid helpRequestCashin()
        {
            return helpRequest(HELP_REQUEST_CASHIN);
        }
        public Guid helpRequestCashout()
        {
            return helpRequest(HELP_REQUEST_CASHOUT);
        }

        /// <summary>
        /// The request text becomes the last path segment, for example
        /// "/device/help_request/{comm_token}/{ip}/CASHOUT".
        /// </summary>
        private Guid helpRequest(string request)
        {
            string ip_address = IPManager.GetIP(IPManager.ADDRESSFAM.IPv4);
            if (String.IsNullOrEmpty(ip_address))
            {
                ip_address = "0.0.0.0";
            }

            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "ip", ip_address },
                { "request", request }
            };
            return this.networkManager.CALL<Response>(DISTRIBUTOR_ENDPOINT, HELP_REQUEST_ROUTE, pathParameters: parameters);
        }

        public Guid pixIn(int pixValue, int status, int validacao)
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "pix_token", Cabinet.model.pixToken },
                { "amount", Mathf.Max(pixValue, 0).ToString() },
                { "status", status.ToString() },
                { "validation", validacao.ToString() }
            };
            return this.networkManager.CALL<PixInAnswer>(SERVER_ENDPOINT, PIX_IN_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// The amount is not a parameter: it is the model's credit_meter at the moment of the call.
        /// </summary>
        public Guid pixOut(int validacao)
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "pix_token", Cabinet.model.pixToken },
                { "amount", Cabinet.model.credit_meter.ToString() },
                { "validation", validacao.ToString() }
            };
            return this.networkManager.CALL<PixOutAnswer>(SERVER_ENDPOINT, PIX_OUT_ROUTE, pathParameters: parameters);
        }

        /// <summary>
        /// Sends the whole current credit_meter as the amount, like pixOut, but with no validation
        /// segment.
        /// </summary>
        public Guid pixWithdraw()
        {
            var parameters = new Dictionary<string, string>
            {
                { "comm_token", Cabinet.model.comm_token },
                { "pix_token", Cabinet.model.pixToken },
                { "amount", Cabinet.model.credit_meter.ToString() },
            };
            return this.networkManager.CALL<PixWithdrawAnswer>(SERVER_ENDPOINT, PIX_WITHDRAW_ROUTE, pathParameters: parameters);
        }
    }
}
