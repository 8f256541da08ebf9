/*
 * Turns the server's replies into events for the cabinet. Each route is handled the same way. If
 * no reply arrived, an error event goes out. If the HTTP code is not 200, an HTTP-error event goes
 * out. Otherwise the data is cast to the reply type for that route, and its result status picks
 * the success or the failure event. Along the way several handlers write into the shared
 * `Cabinet.model`: security key, tokens, credits, site config and game definitions. Two pieces of
 * state live here across calls, the one-shot deadlock retry flag and the per-target audit flags.
 * `configure` must run once before any reply is handled.
 */
#region

using System;
using System.Collections.Generic;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.common.clock;
using com.telbeno.common.log;
using com.telbeno.common.network;

#endregion

namespace com.telbeno.cabinet.network
{
  /// <see cref="CabinetNetwork">
  /// </see>
  public class CabinetNetworkCallbacks
  {
    /// <summary>
    /// Writes only a few lines: the Dropbox setup failure, the bundle URL and token receipt during
    /// activation, and the deadlock retries in the two ticket-consume handlers.
    /// </summary>
    private readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetNetworkCallbacks));

    /// <summary>
    ///   The network manager.<br />
    ///   Inside the network callbacks, we have to notify the state-machine
    ///   the correct event being processed.
    /// </summary>
    private NetworkManager networkManager;
    /// <summary>
    /// Set after a ticket-consume request is resent because of a deadlock, and cleared only by a
    /// later successful consume. The normal and the Pix consume handlers share it, so one retry in
    /// either path blocks further retries in both until one of them succeeds.
    /// </summary>
    private bool retriedConsumeTicket = false;

    /// <summary>
    /// Maps an audit target ("ENROLL" or "ACTIVATE") to whether a failure has already been written
    /// to the audit log since the last success. Missing keys count as false.
    /// </summary>
    private Dictionary<string, bool> unauthorizedMap = new Dictionary<string, bool>();

    /// <summary>
    /// Only stores the manager. No route is hooked up until `configure` is called.
    /// </summary>
    public CabinetNetworkCallbacks(NetworkManager networkManager)
    {
      this.networkManager = networkManager;
    }

    /// <summary>
    ///   Configure network callbacks.
    /// </summary>
    public void configure()
    {
      // Binds each route constant to its handler. The manager then calls that handler with the
      // `RequestResponse` of a request on that route. A route that is not bound here gets no
      // state-machine event from this class.
      networkManager.configureRouteCallback(
        CabinetNetwork.ENROLL_ROUTE,
        enrollCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.UNENROLL_ROUTE,
        unenrollCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.ACTIVATE_ROUTE,
        activateCallback
      );

      networkManager.configureRouteCallback(
        CabinetNetwork.ROTATE_KEY_ROUTE,
        rotateKeyCallback
      );

      networkManager.configureRouteCallback(
        CabinetNetwork.KEEP_ALIVE_ROUTE,
        keepaliveCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.GET_TERM_DISABLE_ROUTE,
        getTermDisableCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.GET_SITE_CONFIG_ROUTE,
        getSiteConfigCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.BILL_INSERTED_ROUTE,
        billInsertedCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.BILL_STACKED_ROUTE,
        billStackedCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.VOUCHER_INSERTED_ROUTE,
        voucherInsertedCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.VOUCHER_STACKED_ROUTE,
        voucherStackedCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.GET_NEXT_VOUCHER_ROUTE,
        getNextVoucherCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PRINT_VOUCHER_ROUTE,
        printVoucherCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.LOBBY_INFORMATION_ROUTE,
        lobbyInformationCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.GAME_INFORMATION_ROUTE,
        gameInformationCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.CONSUME_TICKET_ROUTE,
        consumeTicketCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.GET_CURRENT_SESSION_ROUTE,
        getCurrentSessionCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.AUTOPLAY_ADD_CASH_ROUTE,
        autoplayAddCashCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.AUTOPLAY_ADD_CASH_STACKED_ROUTE,
        autoplayAddCashStackedCallback
      );

      // The device-status route and the Pix routes below follow the same pairing. Some Pix
      // handlers report through `Cabinet.gameEvents` instead of the state machine.
      networkManager.configureRouteCallback(
        CabinetNetwork.GET_DEVICE_STATUS_ROUTE,
        getDeviceStatusCallback
      );

      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_INSTALATION_ROUTE,
        pixInstallCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_AUTH_ROUTE,
        pixAuthCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_KEEP_ALIVE_ROUTE,
        pixKeepAliveCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_GET_BALANCE_ROUTE,
        pixGetBalanceCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_IN_ROUTE,
        pixInCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_OUT_ROUTE,
        pixOutCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_WITHDRAW_ROUTE,
        pixWithdrawCallback
      );
      networkManager.configureRouteCallback(
        CabinetNetwork.PIX_CONSUME_TICKET_ROUTE,
        pixConsumeTicketCallback
      );
    }

    /// <summary>
    ///   Verifies whether the response status is OK.
    /// </summary>
    /// <param name="response"></param>
    public bool isOK(Response response)
    {
      // Checks only the result status the server reports in the body. The HTTP code is checked
      // separately by each handler before this is reached.
      return response.resultStatus == Status.OK;
    }

    /// <summary>
    ///   Enroll callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.ENROLL_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.ENROLL_FAILED" />
    /// </summary>
    public void enrollCallback(NetworkManager.RequestResponse requestResponse)
    {
      // `wasReceived` false means no reply came at all. That case falls to `handleNetworkError` at
      // the end, which reports the failure as offline.
      if (requestResponse.wasReceived)
      {
        // Any code other than 200 is written to the audit log as unauthorized, once per run of
        // failures, and then reported as an HTTP error. Returning here skips the reset of the
        // pending enrollment at the end of the method.
        if (requestResponse.code != 200)
        {
          registerUnauthorizedAttempt(
            "ENROLL",
            $"Unauthorized by server: http code {requestResponse.code}"
          );

          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        // A direct cast, so a reply object of any other type throws here instead of reaching the
        // failure branch.
        ResponseWithAnswer<EnrollAnswer> response = (ResponseWithAnswer<EnrollAnswer>)requestResponse.data;
        if (isOK(response))
        {
          // Success re-arms the audit flag, so the next enroll failure is logged again.
          clearUnauthorizedAttempt("ENROLL");
          // Uses only the first entry of the answer list. An empty list throws here.
          EnrollAnswer data = response.answer[0];

          // Serial number and alias come from the enrollment request that was sent, not from the
          // reply. `currentEnrollmentBeingProcessed` must therefore still be set when this runs.
          Cabinet.model.serial_number.Value = Cabinet.model.currentEnrollmentBeingProcessed.serial_number;
          // Ties the enrollment to this machine's disk serial, read locally at the time of
          // success.
          Cabinet.model.harddiskManufacturerSerial.Value = SystemUtil.getHardDiskSerial();
          Cabinet.model.alias.Value = Cabinet.model.currentEnrollmentBeingProcessed.alias;
          Cabinet.model.security_key.Value = data.security_key;
          Cabinet.model.id_site = data.id_site;
          Cabinet.model.id_gaming_device_installation = data.id_gaming_device_installation;

          Cabinet.model.pos_website_url = data.pos_website_url;

          // Runs after all the model fields above are written, so the flag update sees the new key
          // and ids.
          CabinetUtils.UpdateEnrolledFlag();

          // The event carries the enroll answer itself, not the wrapper response.
          DispatchEventInStates(
            CabinetStateEventType.ENROLL_SUCCEEDED,
            data,
            requestResponse.request.id
          );
        }
        else
        {
          // A reply that arrived with status not OK is audited with the server's message as the
          // reason.
          registerUnauthorizedAttempt(
            "ENROLL",
            ((Response)response).Message
          );

          DispatchEventInStates(
            CabinetStateEventType.ENROLL_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        // Only the failure event and NETWORK_FAILED are sent here; no audit entry is written for a
        // missing reply.
        handleNetworkError(
          CabinetStateEventType.ENROLL_FAILED,
          requestResponse.request.id
        );
      }

      // Reached on every path except the non-200 early return, so a finished enrollment never
      // leaves its request data behind.
      Cabinet.model.currentEnrollmentBeingProcessed = null;
    }

    /// <summary>
    ///   Unenroll callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.UNENROLL_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.UNENROLL_FAILED" />
    /// </summary>
    private void unenrollCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Same shape as enroll, but without audit logging and without touching the model. The state
      // machine receives the whole response on both outcomes.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }
        // Unenroll replies are read as the enroll answer type, and a direct cast throws on any
        // other type.
        ResponseWithAnswer<EnrollAnswer> response = (ResponseWithAnswer<EnrollAnswer>)requestResponse.data;
        if (isOK(response))
        {
          DispatchEventInStates(
            CabinetStateEventType.UNENROLL_SUCCEEDED,
            response,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.UNENROLL_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.UNENROLL_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   Activate callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.ACTIVATE_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.ACTIVATE_FAILED" />
    /// </summary>
    public void activateCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Activation uses the same audit target and flag handling as enroll, with the target
      // "ACTIVATE".
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          registerUnauthorizedAttempt(
            "ACTIVATE",
            $"Unauthorized by server: http code {requestResponse.code}"
          );

          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        // The activate answer is a response in its own right, so it is passed straight to `isOK`
        // and to the events.
        ActivateAnswer response = (ActivateAnswer)requestResponse.data;
        ActivateAnswer activateAnswer = response;
        if (isOK(activateAnswer))
        {
          clearUnauthorizedAttempt("ACTIVATE");

          // The one comm token is stored as both the session token and the comm token.
          Cabinet.model.session_token = response.device.comm_token;
          Cabinet.model.comm_token = response.device.comm_token;
          Cabinet.model.alias.Value = response.device.device_alias;
          Cabinet.model.pinCode.Value = response.device.distributor_pin_code;
          Cabinet.model.deviceId.Value = response.device.device_id;
          // The portal URL comes from the last site director response, not from this reply. That
          // response must be present before activation succeeds, or this line throws.
          Cabinet.model.pos_website_url =
            Cabinet.model.lastSiteDirectorResponse.config.getValue("expand.portal.url");
          string distUrl =
            bool.Parse(Cabinet.model.lastSiteDirectorResponse.config.getValue("expand.manufacturer.useSSL"))
              ? "https://" + response.device.server_ssl
              : "http://" + response.device.server;

          // The same URL is stored in the model, given to the network layer as the distributor URL
          // and made the current server URL. Only after that is the poller configured.
          Cabinet.model.distributorUrl.Value = distUrl;
          Cabinet.network.setDistributorUrl(distUrl);
          Cabinet.network.changeServerUrl(distUrl);

          Cabinet.networkPoll.configure();

          // Copies location and voucher details from the device block into the site config. `tito`
          // is always forced to 1 here, whatever the server sent.
          Cabinet.model.siteConfig.site_name = response.device.location_name;
          Cabinet.model.siteConfig.site_address = response.device.location_address;
          Cabinet.model.siteConfig.site_city = response.device.location_city;
          Cabinet.model.siteConfig.site_state = response.device.location_state;
          Cabinet.model.siteConfig.site_zip = response.device.location_zip;
          Cabinet.model.siteConfig.site_phone = response.device.location_phone;
          Cabinet.model.siteConfig.voucher_line1 = response.device.voucher_line1;
          Cabinet.model.siteConfig.timezone = response.device.timezone.ToString();
          Cabinet.model.siteConfig.charity_name = response.device.organization_name;
          Cabinet.model.siteConfig.tito = 1;

          // Assigns the whole config object again so that observers of `currentSiteConfig` receive
          // the update.
          Cabinet.model.currentSiteConfig.Value = Cabinet.model.siteConfig;
          Cabinet.model.lastActivationResponse = response;

          // The Dropbox token is optional: a missing or empty value skips the setup.
          string token =
            Cabinet.model.lastSiteDirectorResponse.config.getValue("dropbox.accesstoken");
          if (!string.IsNullOrEmpty(token))
          {
            // A Dropbox failure is logged and swallowed, so activation still succeeds without it.
            // The `?.` also skips the call when no `DropboxSync.Main` exists.
            try
            {
              DropboxSync.Main?.configureAcessToken(token);
            }
            catch (Exception)
            {
              logger.ERROR(LogCategory.NETWORK, "Failed to configure Dropbox with the received access token.");
            }
          }

          string primaryUrl =
            Cabinet.model.lastSiteDirectorResponse.config.getValue("expand.bundle.url");
          if (!string.IsNullOrEmpty(primaryUrl))
          {
            if (primaryUrl[primaryUrl.Length - 1] == '/')
            {
              primaryUrl = primaryUrl.Remove(primaryUrl.Length - 1);
            }

            logger.DEBUG(LogCategory.ADDRESSABLE, "RECEIVED PRIMARY BUNDLES URL FROM SERVER: " + primaryUrl);

            // Set only when the server sends a non-empty value, so an earlier bundle URL stays in
            // place otherwise.
            Cabinet.model.bundlesURLSentByServer.Value = primaryUrl;
          }

          logger.INFO(LogCategory.NETWORK, "TOKEN RECEIVED");

          // The success event is sent last, after the URLs, the poller and the site config are in
          // place.
          DispatchEventInStates(
            CabinetStateEventType.ACTIVATE_SUCCEEDED,
            response,
            requestResponse.request.id
          );
        }
        else
        {
          // The message of a rejected activation becomes the audit reason. It is logged only if no
          // activation failure was logged since the last success.
          registerUnauthorizedAttempt(
            "ACTIVATE",
            activateAnswer.Message
          );

          DispatchEventInStates(
            CabinetStateEventType.ACTIVATE_FAILED,
            activateAnswer,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.ACTIVATE_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   rotate key callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.ROTATE_KEY_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.ROTATE_KEY_FAILED" />
    /// </summary>
    public void rotateKeyCallback(NetworkManager.RequestResponse requestResponse)
    {
      // A failed key rotation leaves the stored security key untouched, whether the code was not
      // 200 or the key was missing.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          // Shares the "ACTIVATE" audit target. A rotate failure and an activate failure set the
          // same flag, and only a successful activation clears it.
          registerUnauthorizedAttempt(
            "ACTIVATE",
            $"Unauthorized by server: http code {requestResponse.code}"
          );

          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        // A 200 reply with a new key replaces the stored security key. The old key is not
        // kept.
        RotateKeyAnswer rotateKeyAnswer = requestResponse.data as RotateKeyAnswer;
        // A reply of another type, or one with no key, is turned into a made-up error response
        // with the invalid-data message. The `as` cast yields null, so nothing throws.
        if (rotateKeyAnswer?.security_key == null)
        {
          DispatchEventInStates(
            CabinetStateEventType.ROTATE_KEY_FAILED,
            new Response { Status = "error", Message = ErrorConst.INVALID_DATA },
            requestResponse.request.id
          );
          return;
        }

        Cabinet.model.security_key.Value = rotateKeyAnswer.security_key;

        DispatchEventInStates(
          CabinetStateEventType.ROTATE_KEY_SUCCEEDED,
          rotateKeyAnswer,
          requestResponse.request.id
        );
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.ROTATE_KEY_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    /// Writes one audit line per run of failures for a target. Two ENROLL failures in a row give
    /// one line. After a success clears the flag, the next failure writes a new line.
    /// </summary>
    void registerUnauthorizedAttempt(string target, string reason)
    {
      if (!unauthorizedMap.ContainsKey(target))
      {
        unauthorizedMap.Add(target, false);
      }

      if (!unauthorizedMap[target])
      {
        unauthorizedMap[target] = true;
        // The audit line holds the target, the current time from `GlobalClock` in ISO 8601 form
        // and the reason given by the caller.
        Cabinet.ramManager.auditLogAuthError("Unauthorized " + target + " attempt at " +
                                             GlobalClock.NowISO8601() + ": " + reason);
      }
    }

    /// <summary>
    /// Adds the key if needed, so a later register call finds it, then re-arms logging for that
    /// target.
    /// </summary>
    void clearUnauthorizedAttempt(string target)
    {
      if (!unauthorizedMap.ContainsKey(target))
      {
        unauthorizedMap.Add(target, false);
      }

      unauthorizedMap[target] = false;
    }

    /// <summary>
    ///   Keep alive callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.KEEPALIVE_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.KEEPALIVE_FAILED" />
    /// </summary>
    public void keepaliveCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Keep-alive only reports the outcome to the state machine. The model is not changed.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        // Keep-alive replies are read as the plain `Response` type; any other type throws here.
        Response response = (Response)requestResponse.data;
        if (isOK(response))
        {
          DispatchEventInStates(
            CabinetStateEventType.KEEPALIVE_SUCCEEDED,
            response,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.KEEPALIVE_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.KEEPALIVE_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   Get Term Disable callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.GET_TERM_DISABLE_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.GET_TERM_DISABLE_FAILED" />
    /// </summary>
    private void getTermDisableCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Passes the first terminal-disable entry on success and the whole response on failure. An
      // empty answer list throws.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        ResponseWithAnswer<TerminalDisableAnswer> response =
          (ResponseWithAnswer<TerminalDisableAnswer>)requestResponse.data;
        if (isOK(response))
        {
          TerminalDisableAnswer data = response.answer[0];
          DispatchEventInStates(
            CabinetStateEventType.GET_TERM_DISABLE_SUCCEEDED,
            data,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.GET_TERM_DISABLE_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.GET_TERM_DISABLE_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   Get Site Config callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.SITE_CONFIG_UPDATE_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.SITE_CONFIG_UPDATE_FAILED" />
    /// </summary>
    private void getSiteConfigCallback(NetworkManager.RequestResponse requestResponse)
    {
      // A successful reply replaces `siteConfig` with the first entry of the answer list. Unlike
      // activation, this does not assign `currentSiteConfig`, so observers of that value are not
      // notified here.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        ResponseWithAnswer<SiteConfigAnswer> response = (ResponseWithAnswer<SiteConfigAnswer>)requestResponse.data;
        if (isOK(response))
        {
          // Fields copied in by activation, such as the forced `tito` value, are lost when this
          // config replaces the object.
          Cabinet.model.siteConfig = response.answer[0];
          DispatchEventInStates(
            CabinetStateEventType.SITE_CONFIG_UPDATE_SUCCEEDED,
            Cabinet.model.siteConfig,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.SITE_CONFIG_UPDATE_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.SITE_CONFIG_UPDATE_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   Bill Inserted callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.BILL_INSERTED_CONFIRMATION_FAILED" />
    ///   or a <see cref="CabinetStateEventType.BILL_INSERTED_CONFIRMATION_SUCCEEDED" />
    /// </summary>
    private void billInsertedCallback(NetworkManager.RequestResponse requestResponse)
    {
      // On success only the current credit meter is passed on; nothing in the reply changes the
      // model.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        Response response = (Response)requestResponse.data;
        if (isOK(response))
        {
          // The event data is `Cabinet.model.credit_meter` as it is now, so listeners see the
          // credits as they were before any stacking.
          DispatchEventInStates(
            CabinetStateEventType.BILL_INSERTED_CONFIRMATION_SUCCEEDED,
            Cabinet.model.credit_meter,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.BILL_INSERTED_CONFIRMATION_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        // Only an error string exactly equal to "Timeout" is reported as a timeout. Every other
        // cause falls back to the offline reason inside `handleNetworkError`.
        string reason = requestResponse.error == "Timeout" ? CabinetErrorReason.TIMEOUT : null;
        handleNetworkError(CabinetStateEventType.BILL_INSERTED_CONFIRMATION_FAILED, requestResponse.request.id, reason);
      }
    }

    /// <summary>
    ///   Bill Stacked callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.BILL_STACKED_CONFIRMATION_FAILED" />
    ///   or a <see cref="CabinetStateEventType.BILL_STACKED_CONFIRMATION_SUCCEDEED" />
    /// </summary>
    private void billStackedCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Bill and voucher stacking confirm a credit change and update the session token and
      // credits.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          // A non-200 code here goes through `handleNetworkError`, not `networkHttpError`. The
          // state machine therefore receives the failed event with the offline reason and then
          // NETWORK_FAILED, instead of NETWORK_HTTP_ERROR.
          handleNetworkError(
            CabinetStateEventType.BILL_STACKED_CONFIRMATION_FAILED,
            requestResponse.request.id
          );
          return;
        }

        CabinetSessionAnswer response = (CabinetSessionAnswer)requestResponse.data;
        if (isOK(response))
        {
          // The token is stored before the credits are updated. The success event then carries the
          // credit meter after the update.
          Cabinet.model.player_session_token = response.token;
          // Also clears the pending post-ticket confirmation flag; see the `CabinetSessionAnswer`
          // overload below.
          updateCredits(response);
          DispatchEventInStates(
            CabinetStateEventType.BILL_STACKED_CONFIRMATION_SUCCEDEED,
            Cabinet.model.credit_meter,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.BILL_STACKED_CONFIRMATION_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(CabinetStateEventType.BILL_STACKED_CONFIRMATION_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    ///   Voucher Inserted callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.VOUCHER_INSERTED_CONFIRMATION_FAILED" />
    ///   or a <see cref="CabinetStateEventType.VOUCHER_INSERTED_CONFIRMATION_SUCCEEDED" />
    /// </summary>
    private void voucherInsertedCallback(NetworkManager.RequestResponse requestResponse)
    {
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        // On success the first voucher record is passed on. An empty answer list throws.
        ResponseWithAnswer<VoucherRecordAnswer> response = (ResponseWithAnswer<VoucherRecordAnswer>)requestResponse.data;
        if (isOK(response))
        {
          DispatchEventInStates(
            CabinetStateEventType.VOUCHER_INSERTED_CONFIRMATION_SUCCEEDED,
            response.answer[0],
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.VOUCHER_INSERTED_CONFIRMATION_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        // Same timeout check as for bill inserted: only an exact "Timeout" error string keeps its
        // own reason.
        string reason = requestResponse.error == "Timeout" ? CabinetErrorReason.TIMEOUT : null;
        handleNetworkError(CabinetStateEventType.VOUCHER_INSERTED_CONFIRMATION_FAILED, requestResponse.request.id, reason);
      }
    }

    /// <summary>
    ///   Voucher Stacked callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_FAILED" />
    ///   or a <see cref="CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_SUCCEDEED" />
    /// </summary>
    private void voucherStackedCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Mirrors `billStackedCallback`: a non-200 code is treated as a network failure, and success
      // stores the token and credits.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          handleNetworkError(
            CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_FAILED,
            requestResponse.request.id
          );
          return;
        }

        CabinetSessionAnswer response = (CabinetSessionAnswer)requestResponse.data;
        if (isOK(response))
        {
          Cabinet.model.player_session_token = response.token;
          updateCredits(response);
          DispatchEventInStates(
            CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_SUCCEDEED,
            Cabinet.model.credit_meter,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(CabinetStateEventType.VOUCHER_STACKED_CONFIRMATION_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    /// Session replies set the credits from their cash field. They also clear
    /// `pendingSessionPostTicketConfirmation` through its thread-safe setter, so a caller other
    /// than the main thread may be waiting on it.
    /// </summary>
    private void updateCredits(CabinetSessionAnswer data)
    {
      Cabinet.model.updateCredits(data.cash);
      Cabinet.model.pendingSessionPostTicketConfirmation.ThreadSafeValue = false;
    }

    /// <summary>
    /// Game-play results set the credits from the third balance entry, the same value the consume
    /// handler uses as the minuend of `out_balance`. The pending confirmation flag is not touched
    /// here.
    /// </summary>
    private void updateCredits(GamePlayResultsAnswer data)
    {
      Cabinet.model.updateCredits(data.balance[2]);
    }

    /// <summary>
    ///   Get Next Voucher callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.GET_NEXT_VOUCHER_FAILED" />
    ///   or a <see cref="CabinetStateEventType.GET_NEXT_VOUCHER_SUCEEDED" />
    /// </summary>
    private void getNextVoucherCallback(NetworkManager.RequestResponse requestResponse)
    {
      // `isFirstVoucherRequest` is cleared only on an OK reply. After failures the next request
      // still counts as the first.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        CabinetGetNextVoucherAnswer response = (CabinetGetNextVoucherAnswer)requestResponse.data;
        if (isOK(response))
        {
          Cabinet.model.isFirstVoucherRequest = false;
          DispatchEventInStates(
            CabinetStateEventType.GET_NEXT_VOUCHER_SUCEEDED,
            response,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.GET_NEXT_VOUCHER_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(CabinetStateEventType.GET_NEXT_VOUCHER_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    ///   Print Voucher callback function.<br />
    ///   It will dispatch a <see cref="CabinetStateEventType.SEND_PRINT_TICKET_CONFIRMATION_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.SEND_PRINT_TICKET_CONFIRMATION_FAILED" />
    /// </summary>
    private void printVoucherCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Printing a voucher returns a session, so the token and credits are refreshed before the
      // success event, which carries the whole response.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        CabinetSessionAnswer response = (CabinetSessionAnswer)requestResponse.data;
        if (isOK(response))
        {
          Cabinet.model.player_session_token = response.token;
          updateCredits(response);
          DispatchEventInStates(
            CabinetStateEventType.SEND_PRINT_TICKET_CONFIRMATION_SUCCEEDED,
            response,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(
            CabinetStateEventType.SEND_PRINT_TICKET_CONFIRMATION_FAILED,
            response,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(CabinetStateEventType.SEND_PRINT_TICKET_CONFIRMATION_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="GameEventType.GAME_GET_LOBBY_INFORMATION_RESPONSE" />
    ///   or a <see cref="GameEventType.GAME_GET_LOBBY_INFORMATION_FAILED" />
    /// </summary>
    private void lobbyInformationCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Lobby and game information go to `Cabinet.gameEvents` rather than only to the state
      // machine. Both sides are told about a failure.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          // On a non-200 code, NETWORK_HTTP_ERROR goes to the state machine and a failed game
          // event with null data goes to the game side.
          networkHttpError(requestResponse, requestResponse.request.id);
          Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_GET_LOBBY_INFORMATION_FAILED, null,
                                              requestResponse.request.id);
          return;
        }

        LobbyInformationAnswer response = (LobbyInformationAnswer)requestResponse.data;
        if (isOK(response))
        {
          Cabinet.gameEvents.dispatch(GameEventType.GAME_GET_LOBBY_INFORMATION_RESPONSE, response,
                                      requestResponse.request.id);
        }
        else
        {
          Cabinet.gameEvents.dispatch(GameEventType.GAME_GET_LOBBY_INFORMATION_FAILED, response,
                                      requestResponse.request.id);
        }
      }
      else
      {
        // When no reply arrived, the game side is told first, with null data. Then the state
        // machine gets its own failed event and NETWORK_FAILED.
        Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_GET_LOBBY_INFORMATION_FAILED, null,
                                            requestResponse.request.id);
        handleNetworkError(CabinetStateEventType.GET_LOBBY_INFORMATION_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="GameEventType.GAME_GET_GAME_INFORMATION_RESPONSE" />
    ///   or a <see cref="GameEventType.GAME_GET_GAME_INFORMATION_FAILED" />
    /// </summary>
    private void gameInformationCallback(NetworkManager.RequestResponse requestResponse)
    {
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        // Game information is read as the device response type and converted into game
        // definitions, which are stored in the model before the game event is sent.
        GameInformationForDeviceResponse response = (GameInformationForDeviceResponse)requestResponse.data;
        if (isOK(response))
        {
          Cabinet.model.gamesDefinitions = GameInformationForDeviceResponse.ConvertToGame(response);
          // The game side receives a new answer object wrapping the same list now held in
          // `Cabinet.model.gamesDefinitions`, not the raw server response.
          GameInformationAnswer gameInformationAnswer = new GameInformationAnswer();
          gameInformationAnswer.games = Cabinet.model.gamesDefinitions;

          Cabinet.gameEvents.dispatch(GameEventType.GAME_GET_GAME_INFORMATION_RESPONSE, gameInformationAnswer,
                                      requestResponse.request.id);
        }
        else
        {
          Cabinet.gameEvents.dispatch(GameEventType.GAME_GET_GAME_INFORMATION_FAILED, response,
                                      requestResponse.request.id);
        }
      }
      else
      {
        Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_GET_GAME_INFORMATION_FAILED, null,
                                            requestResponse.request.id);
        handleNetworkError(CabinetStateEventType.GET_GAME_INFORMATION_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    /// Builds an error response stamped with the current `GlobalClock` time, with Message and
    /// ErrorDescription both set to the given reason, or to the offline reason when it is null. The
    /// caller's failed event is sent first, then NETWORK_FAILED carrying that event type as its
    /// data.
    /// </summary>
    private void handleNetworkError(CabinetStateEventType eventType, Guid id, string reason = null)
    {
      Response response = new Response();
      response.CurrentTime = GlobalClock.Now();
      response.Message = response.ErrorDescription = reason ?? CabinetErrorReason.OFFLINE;
      response.Status = "error";

      DispatchEventInStates(eventType, response, id);
      networkFailed(eventType, id);
    }

    /// <summary>
    ///   It will dispathc a  <see cref="CabinetStateEventType.CONSUME_TICKET_SUCEEDED" />
    ///   or a <see cref="CabinetStateEventType.CONSUME_TICKET_FAILED" />
    /// </summary>
    private void consumeTicketCallback(NetworkManager.RequestResponse requestResponse)
    {
      // The ticket-consume result moves money between meters, so success updates the meters, the
      // jackpot lock and the credits before the event goes out.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          // A non-200 code sends two events: NETWORK_HTTP_ERROR, then CONSUME_TICKET_FAILED with
          // null data.
          networkHttpError(requestResponse, requestResponse.request.id);
          DispatchEventInStates(CabinetStateEventType.CONSUME_TICKET_FAILED, null, requestResponse.request.id);
          return;
        }

        ResponseWithAnswer<GamePlayResultsAnswer> response =
          (ResponseWithAnswer<GamePlayResultsAnswer>)requestResponse.data;

        if (isOK(response))
        {
          // Success re-arms the one-time deadlock retry for both consume handlers.
          retriedConsumeTicket = false;
          GamePlayResultsAnswer data = response.answer[0];
          // Both values are differences from the second balance entry. For balance [500, 200,
          // 800], `out_local` is 300 and `out_balance` is 600. These two numbers are what the
          // meters are incremented by.
          int out_local = data.balance[0] - data.balance[1];
          int out_balance = data.balance[2] - data.balance[1];

          MetersHelper.incrementConsumeTicket(out_local, out_balance);

          // Any positive `print_jackpot_ticket` locks the jackpot, and zero unlocks it, so each
          // successful consume resets the lock state.
          Cabinet.model.jackpotLocked = data.print_jackpot_ticket > 0;

          updateCredits(data);
          DispatchEventInStates(CabinetStateEventType.CONSUME_TICKET_SUCEEDED, data, requestResponse.request.id);
        }
        else
        {
          // The message is matched in lower case, so "Deadlock" and "DEADLOCK" both count. The
          // original request is sent again once through the same manager, and its reply comes back
          // to this handler. If the retry fails too, the flag is already set and the failure event
          // is sent.
          if (response.Message != null && response.Message.ToLower().Contains("deadlock") && !retriedConsumeTicket)
          {
            logger.ERROR(LogCategory.NETWORK, "Deadlock detected, will retry ONCE.");
            networkManager.CALL(requestResponse.request);
            // The flag is set after `CALL` returns. If the retried reply were delivered inside
            // that call, the flag would still be false when it is checked.
            retriedConsumeTicket = true;
          }
          else
          {
            DispatchEventInStates(
              CabinetStateEventType.CONSUME_TICKET_FAILED,
              response,
              requestResponse.request.id
            );
          }
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.CONSUME_TICKET_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    /// The Pix version of ticket consume. It uses the same success and failure events and the same
    /// retry flag as `consumeTicketCallback`, but it sends no network-error events.
    /// </summary>
    private void pixConsumeTicketCallback(NetworkManager.RequestResponse requestResponse)
    {
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          // A non-200 code and a missing reply both send only CONSUME_TICKET_FAILED with null
          // data. There is no NETWORK_HTTP_ERROR or NETWORK_FAILED on this route.
          DispatchEventInStates(CabinetStateEventType.CONSUME_TICKET_FAILED, null, requestResponse.request.id);
          return;
        }

        PixConsumeTicketResultsAnswer response = requestResponse.data as PixConsumeTicketResultsAnswer;
        if (response != null && isOK(response))
        {
          retriedConsumeTicket = false;
          // Same arithmetic as the normal consume, using the reply's top-level `Balance` list
          // instead of the game-play answer.
          int out_local = response.Balance[0] - response.Balance[1];
          int out_balance = response.Balance[2] - response.Balance[1];

          MetersHelper.incrementConsumeTicket(out_local, out_balance);

          Cabinet.model.jackpotLocked = response.GamePlayResultsAnswer.print_jackpot_ticket > 0;
          // Keeps the Pix ticket id and the server message in the model for later steps of the Pix
          // flow.
          Cabinet.model.pixCurrentTicketID = response.PixResponseAnswer.Body.TicketID;
          Cabinet.model.pixConfirmBetMessage = response.Message;
          // Wraps the third balance entry and the current token in a session answer. This lets it
          // use the session overload of `updateCredits`, which also clears the pending
          // confirmation flag, and leaves the token unchanged.
          updateCredits(new CabinetSessionAnswer { token =  Cabinet.model.player_session_token, cash = response.Balance[2] });
          // The event carries only the embedded game-play answer, so listeners get the same data
          // type as on the normal consume route.
          DispatchEventInStates(CabinetStateEventType.CONSUME_TICKET_SUCEEDED, response.GamePlayResultsAnswer, requestResponse.request.id);
        }
        else
        {
          // The `?.` covers a reply of another type. In that case the `as` cast gave null, no
          // retry happens, and the failure event below is sent with null data.
          if (response?.Message != null && response.Message.ToLower().Contains("deadlock") && !retriedConsumeTicket)
          {
            logger.ERROR(LogCategory.NETWORK, "Deadlock detected, will retry ONCE.");
            networkManager.CALL(requestResponse.request);
            retriedConsumeTicket = true;
          }
          else
          {
            DispatchEventInStates(
              CabinetStateEventType.CONSUME_TICKET_FAILED,
              response,
              requestResponse.request.id
            );
          }
        }
      }
      else
      {
        DispatchEventInStates(CabinetStateEventType.CONSUME_TICKET_FAILED, null, requestResponse.request.id);
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="CabinetStateEventType.GET_DEVICE_STATUS_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.GET_DEVICE_STATUS_FAILED" />
    /// </summary>
    private void getDeviceStatusCallback(NetworkManager.RequestResponse requestResponse)
    {
      // A device status reply that is OK is stored whole in `Cabinet.model.siteStatus` before the
      // success event.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        DeviceStatusAnswer response = (DeviceStatusAnswer)requestResponse.data;
        if (isOK(response))
        {
          SiteStatusMsgAnswer siteStatus = new SiteStatusMsgAnswer();
          siteStatus.siteStatus = new SiteStatusAnswer();
          Cabinet.model.siteStatus = response;

          DispatchEventInStates(CabinetStateEventType.GET_DEVICE_STATUS_SUCCEEDED, response,
                                requestResponse.request.id);
        }
        else
        {
          DispatchEventInStates(CabinetStateEventType.GET_DEVICE_STATUS_FAILED, response,
                                requestResponse.request.id);
        }
      }
      else
      {
        handleNetworkError(CabinetStateEventType.GET_DEVICE_STATUS_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="CabinetStateEventType.GET_CURRENT_SESSION_SUCEEDED" />
    ///   or a <see cref="CabinetStateEventType.GET_CURRENT_SESSION_FAILED" />
    /// </summary>
    private void getCurrentSessionCallback(NetworkManager.RequestResponse requestResponse)
    {
      // The current session reply refreshes the session token and credits, just like the stacking
      // handlers. It also clears the pending confirmation flag.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        CabinetSessionAnswer response = (CabinetSessionAnswer)requestResponse.data;
        if (isOK(response))
        {
          Cabinet.model.player_session_token = response.token;
          updateCredits(response);
          DispatchEventInStates(CabinetStateEventType.GET_CURRENT_SESSION_SUCEEDED, response,
                                requestResponse.request.id);
        }
        else
        {
          DispatchEventInStates(CabinetStateEventType.GET_CURRENT_SESSION_FAILED, response,
                                requestResponse.request.id);
        }
      }
      else
      {
        handleNetworkError(CabinetStateEventType.GET_CURRENT_SESSION_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="CabinetStateEventType.AUTOPLAY_ADD_CASH_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.AUTOPLAY_ADD_CASH_FAILED" />
    /// </summary>
    private void autoplayAddCashCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Adding cash in autoplay changes no model state here. Success just passes on the current
      // credit meter.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        Response response = (Response)requestResponse.data;
        if (isOK(response))
        {
          DispatchEventInStates(
            CabinetStateEventType.AUTOPLAY_ADD_CASH_SUCCEEDED,
            Cabinet.model.credit_meter,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(CabinetStateEventType.AUTOPLAY_ADD_CASH_FAILED, response,
                                requestResponse.request.id);
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.AUTOPLAY_ADD_CASH_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="CabinetStateEventType.AUTOPLAY_ADD_CASH_STACKED_SUCCEEDED" />
    ///   or a <see cref="CabinetStateEventType.AUTOPLAY_ADD_CASH_STACKED_FAILED" />
    /// </summary>
    private void autoplayAddCashStackedCallback(NetworkManager.RequestResponse requestResponse)
    {
      // The stacked step of autoplay cash updates the credits from the session reply. No session
      // token is stored.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        CabinetSessionAnswer response = (CabinetSessionAnswer)requestResponse.data;
        if (isOK(response))
        {
          updateCredits(response);
          DispatchEventInStates(
            CabinetStateEventType.AUTOPLAY_ADD_CASH_STACKED_SUCCEEDED,
            Cabinet.model.credit_meter,
            requestResponse.request.id
          );
        }
        else
        {
          DispatchEventInStates(CabinetStateEventType.AUTOPLAY_ADD_CASH_STACKED_FAILED, response,
                                requestResponse.request.id);
        }
      }
      else
      {
        // When no reply arrived, the failed event sent is AUTOPLAY_ADD_CASH_FAILED, the one used
        // by the add-cash step, not the stacked one. NETWORK_FAILED follows it.
        handleNetworkError(
          CabinetStateEventType.AUTOPLAY_ADD_CASH_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   Dispatches the event to all active states.
    /// </summary>
    private void DispatchEventInStates(CabinetStateEventType eventType, object data, Guid id)
    {
      // Wraps the type, the data and the request id in one state event. The id lets states match
      // the event to the request they sent.
      Cabinet.FSM.DispatchInAllStates(new CabinetStateEvent(eventType, data, id));
    }

    private void networkFailed(
      CabinetStateEventType typeOfFail,
      Guid id
    )
    {
      // The event data is the type of the failure that came before, so states can tell which
      // operation lost the network.
      DispatchEventInStates(CabinetStateEventType.NETWORK_FAILED, typeOfFail, id);
    }

    /// <summary>
    ///   Handle Network HTTP Errors
    /// </summary>
    private void networkHttpError(
      NetworkManager.RequestResponse requestResponse,
      Guid id
    )
    {
      // Passes the whole request and response, including the HTTP code, so a state can inspect the
      // failure itself.
      DispatchEventInStates(CabinetStateEventType.NETWORK_HTTP_ERROR, requestResponse, id);
    }

    /// <summary>
    ///   It will dispathc a  <see cref="GameEventType.GAME_PIX_INSTALATION_RESPONSE_SUCCEDED" />
    ///   or a <see cref="GameEventType.GAME_PIX_INSTALATION_RESPONSE_FAILED" />
    /// </summary>
    private void pixInstallCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Pix installation results go to the game side only. When no reply arrived, the state
      // machine instead gets the failed event and NETWORK_FAILED.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        PixInstallAnswer response = requestResponse.data as PixInstallAnswer;
        // Compares `resultStatus` directly, which is the same test `isOK` makes, after checking
        // that the `as` cast worked.
        if (response != null && response.resultStatus == Status.OK)
        {
          Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_INSTALATION_RESPONSE_SUCCEDED, response,
                                      requestResponse.request.id);
        }
        else
        {
          // An OK code with a reply of another type, or with a status that is not OK, gives a
          // failed game event with null data.
          Cabinet.gameEvents.dispatch<object>(GameEventType.GAME_PIX_INSTALATION_RESPONSE_FAILED, null,
                                              requestResponse.request.id);
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.SEND_GAME_PIX_INSTALATION_RESPONSE_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="CabinetStateEventType.GET_PIX_AUTHENTICATION_SUCEEDED" />
    ///   or a <see cref="CabinetStateEventType.GET_PIX_AUTHENTICATION_FAILED" />
    /// </summary>
    private void pixAuthCallback(NetworkManager.RequestResponse requestResponse)
    {
      // A reply that arrived with status not OK is still routed through `handleNetworkError`.
      // States then see the offline reason and NETWORK_FAILED, not the server's message.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        PixAuthAnswer response = requestResponse.data as PixAuthAnswer;
        if (response != null && isOK(response))
        {
          DispatchEventInStates(
            CabinetStateEventType.GET_PIX_AUTHENTICATION_SUCEEDED,
            response,
            requestResponse.request.id
          );
        }
        else
        {
          handleNetworkError(
            CabinetStateEventType.GET_PIX_AUTHENTICATION_FAILED,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.GET_PIX_AUTHENTICATION_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   It will dispathc a <see cref="CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_SUCCEDED" />
    ///   or a <see cref="CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_FAILED" />
    /// </summary>
    private void pixKeepAliveCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Every failure path sends the failed event with null data and nothing else. On success,
      // only the inner body of the Pix response is passed on, not the whole answer.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_FAILED, null,
                                requestResponse.request.id);
          return;
        }

        PixKeepAliveAnswer response = requestResponse.data as PixKeepAliveAnswer;
        if (response != null && isOK(response))
        {
          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_SUCCEDED, response.PixResponse.Body,
                                requestResponse.request.id);
        }
        else
        {
          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_FAILED, null,
                                requestResponse.request.id);
        }
      }
      else
      {
        DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_FAILED, null,
                              requestResponse.request.id);
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="CabinetStateEventType.GET_PIX_GETBALANCE_SUCEEDED" />
    ///   or a <see cref="CabinetStateEventType.GET_PIX_GETBALANCE_FAILED" />
    /// </summary>
    private void pixGetBalanceCallback(NetworkManager.RequestResponse requestResponse)
    {
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          networkHttpError(requestResponse, requestResponse.request.id);
          return;
        }

        // Credits are updated only when the balance reply carries a session. A reply without a
        // session still counts as a success and leaves the credits as they are.
        PixGetBalanceAnswer response = requestResponse.data as PixGetBalanceAnswer;
        if (response != null && isOK(response))
        {
          if (response.Session != null)
          {
            Cabinet.model.updateCredits(response.Session.Cash);
          }

          DispatchEventInStates(
            CabinetStateEventType.GET_PIX_GETBALANCE_SUCEEDED,
            response,
            requestResponse.request.id
          );
        }
        else
        {
          // As with Pix authentication, a status that is not OK is reported as an offline network
          // failure.
          handleNetworkError(
            CabinetStateEventType.GET_PIX_GETBALANCE_FAILED,
            requestResponse.request.id
          );
        }
      }
      else
      {
        handleNetworkError(
          CabinetStateEventType.GET_PIX_GETBALANCE_FAILED,
          requestResponse.request.id
        );
      }
    }

    /// <summary>
    ///   It will dispathc a <see cref="CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_SUCCEDED" />
    ///   or a <see cref="CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_FAILED" />
    /// </summary>
    private void pixInCallback(NetworkManager.RequestResponse requestResponse)
    {
      // All three failure paths send the same generic Pix error response, stamped with the current
      // time. The HTTP code or the server's message is not passed on.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          Response errorResponse = new Response();
          errorResponse.CurrentTime = GlobalClock.Now();
          errorResponse.ErrorDescription = errorResponse.Message = "Pix operation failed.";
          errorResponse.Status = "error";

          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_FAILED, errorResponse,
                                requestResponse.request.id);
          return;
        }

        PixInAnswer response = requestResponse.data as PixInAnswer;
        if (response != null && isOK(response))
        {
          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_SUCCEDED, response,
                                requestResponse.request.id);
        }
        else
        {
          Response res = new Response();
          res.CurrentTime = GlobalClock.Now();
          res.ErrorDescription = res.Message = "Pix operation failed.";
          res.Status = "error";

          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_FAILED, res,
                                requestResponse.request.id);
        }
      }
      else
      {
        Response response = new Response();
        response.CurrentTime = GlobalClock.Now();
        response.ErrorDescription = response.Message = "Pix operation failed.";
        response.Status = "error";

        DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_FAILED, response,
                              requestResponse.request.id);
      }
    }

    /// <summary>
    ///   It will dispathc a  <see cref="GameEventType.GAME_PIX_WITHDRAW_RESPONSE_SUCCEDED" />
    /// </summary>
    private void pixWithdrawCallback(NetworkManager.RequestResponse requestResponse)
    {
      // Withdraw results go to the game side only. On the failure paths without a reply object,
      // only the request id is given to `dispatch`.
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_WITHDRAW_RESPONSE_FAILED, requestResponse.request.id);
          return;
        }

        PixWithdrawAnswer response = requestResponse.data as PixWithdrawAnswer;
        // Success also needs at least one entry in the body's answer list, and only the first
        // entry is passed on. An OK reply with an empty list is reported as failed, with the whole
        // response as data.
        if (response != null && isOK(response) && response.Body.Answer.Count > 0)
        {
          Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_WITHDRAW_RESPONSE_SUCCEDED, response.Body.Answer[0],
                                      requestResponse.request.id);
        }
        else
        {
          Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_WITHDRAW_RESPONSE_FAILED, response,
                                      requestResponse.request.id);
        }
      }
      else
      {
        Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_WITHDRAW_RESPONSE_FAILED, requestResponse.request.id);
      }
    }

    /// <summary>
    /// Pix out has the same structure as Pix in. Each failure path builds the same generic error
    /// response, and on success the reply itself goes to the state machine.
    /// </summary>
    private void pixOutCallback(NetworkManager.RequestResponse requestResponse)
    {
      if (requestResponse.wasReceived)
      {
        if (requestResponse.code != 200)
        {
          Response errorResponse = new Response();
          errorResponse.CurrentTime = GlobalClock.Now();
          errorResponse.ErrorDescription = errorResponse.Message = "Pix operation failed.";
          errorResponse.Status = "error";
          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_OUT_RESPONSE_FAILED, errorResponse,
                                requestResponse.request.id);
          return;
        }

        PixOutAnswer response = requestResponse.data as PixOutAnswer;
        if (response != null && isOK(response))
        {
          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_OUT_RESPONSE_SUCCEDED, response,
                                requestResponse.request.id);
        }
        else
        {
          Response res = new Response();
          res.CurrentTime = GlobalClock.Now();
          res.ErrorDescription = res.Message = "Pix operation failed.";
          res.Status = "error";
          DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_OUT_RESPONSE_FAILED, res,
                                requestResponse.request.id);
        }
      }
      else
      {
        Response response = new Response();
        response.CurrentTime = GlobalClock.Now();
        response.ErrorDescription = response.Message = "Pix operation failed.";
        response.Status = "error";
        DispatchEventInStates(CabinetStateEventType.SEND_GAME_PIX_OUT_RESPONSE_FAILED, response,
                              requestResponse.request.id);
      }
    }
  }
}
