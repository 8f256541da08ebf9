/*
 * Game FSM state for the lobby. On entry it resets the idle timers, subscribes to game and IO
 * events, hands the controls to the lobby UI and may start a PIX cashout. Each update it polls
 * lobby information on an adaptive interval, refreshes credits and periodically forces a bundle
 * check. It also runs inactivity timers that depend on which control context owns the hardware: a
 * carousel with zero credit, an auto-cashout with credit left, and a PIX screen timeout. Lobby
 * answers that bring new titles, a missing cache or a graphics reset lead to GAME_PREPARE_BUNDLES.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.context;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.cabinet.network;
using UnityEngine.AddressableAssets;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using com.telbeno.common.utils;

namespace com.telbeno.cabinet.gamefsm {

  public class GameLobbyBehavior : BaseGameBehavior {
    /// <summary>
    /// Current polling interval in seconds. It starts at the 60 s maximum, drops to 5 s after
    /// FORCE_LOBBY_UPDATE or a failed call, and goes back to 60 s whenever a poll fires.
    /// </summary>
    private float lobbyResponseWaitTime = MAXIMUM_LOBBY_CALL_WAIT_TIME;
    
    private static readonly ILog logger = LoggerFactory.getLogger(typeof(GameLobbyBehavior));

    private static readonly float MINIMUM_LOBBY_CALL_WAIT_TIME = 5;
    private static readonly float MAXIMUM_LOBBY_CALL_WAIT_TIME = 60;
    /// <summary>
    /// Seconds since the last credit refresh, compared with the terminal's creditUpdateCooldown.
    /// </summary>
    private float creditUpdateTimer = 0;
    /// <summary>
    /// Idle seconds in the lobby while credit remains; when this exceeds autocashoutTimer, a PIX
    /// cashout starts.
    /// </summary>
    protected float accumulatedTime;
    /// <summary>
    /// Idle seconds in the lobby with zero credit; when this reaches autoCarrousellTimer, the
    /// carousel starts.
    /// </summary>
    protected float accumulatedCarrouselTime;
    /// <summary>
    /// Idle seconds while a PIX context owns the controls; when this reaches pixTimer, the PIX
    /// screens close.
    /// </summary>
    protected float accumulatedPixTime;
    
    /// <summary>
    /// Seconds since the last lobby answer or reuse. Setting it to the maximum makes the next
    /// update poll at once.
    /// </summary>
    private float timeElapsedFromLastLobbyResponse = 0;
    private const int DEFAULT_GAME_CHECK_INTERVAL_IN_SECONDS = 300;
    private const int PENDING_GAME_CHECK_INTERVAL_IN_SECONDS = 60;
    
    private Guid _lobbyInformationCallId;
    private bool resetGraphicsInProgress;
    /// <summary>
    /// Holds an absolute deadline, not a count of seconds: once DateTime.Now passes it, the update
    /// loop forces bundle preparation.
    /// </summary>
    DateTime newGameCheckIntervalInSeconds;

    protected GameTerminal gameTerminal => GameTerminal.Instance;

    public override GameState getState() {
      return GameState.GAME_LOBBY;
    }

    public override void onStateEnter() {
      logger.PLAYER_DEBUG(LogCategory.NULL, "Entering LOBBY state.");
      Cabinet.gameModel.lobbyRequested = false;
      // The timers restart on entry, so idle time spent in earlier states never counts toward
      // cashout or carousel.
      accumulatedTime = 0;
      accumulatedPixTime = 0;
      accumulatedCarrouselTime = 0;
      base.onStateEnter();
      Cabinet.gameEvents.registerCallback(OnGameEvent);
      Cabinet.ioEvents.registerCallback(OnIOEvent);
      
      OnLobbyLoaded();
      LogHelper.saveHistoricalLog("ENTERED LOBBY");
      // The first forced bundle check comes 300 s after entry, unless
      // UpdateLobbyInformationAndIcons moves the deadline first.
      newGameCheckIntervalInSeconds = DateTime.Now.AddSeconds(DEFAULT_GAME_CHECK_INTERVAL_IN_SECONDS);
      SystemInfoLogger.instance.updateInfo();
    }

    private void OnLobbyLoaded() {
      Cabinet.status.isGameLoading = false;
      GameTerminal.Instance.hardwareControl.contextExit(ControlContext.GAME_PLAYING);
      
      GameTerminal.Instance.EnteredLobby();
      Resources.UnloadUnusedAssets();
      this.screenController.enrollmentScreen.Disable();
      this.timeElapsedFromLastLobbyResponse = MAXIMUM_LOBBY_CALL_WAIT_TIME; // force a lobby call
      
      if (Cabinet.model.jackpotLocked) {
        Cabinet.FSM.Go(CabinetState.JACKPOT_LOCKED);
      }
      
      GameTerminal.Instance.lobbyUI?.ResetLobbyUI();
      
      // The controls go to the lobby UI only when no LOBBY context is registered, so re-entering
      // never stacks a second handler. The GAME_OVER context is dropped at the same time.
      if (!GameTerminal.Instance.hardwareControl.containsAny(ControlContext.LOBBY)) {
        this.hardwareControl.contextEnter(ControlContext.LOBBY,
            GameTerminal.Instance.lobbyUI.OnControlEvent);
        Cabinet.hardwareControl.contextExit(ControlContext.GAME_OVER);
      }

      // A pending auto-cashout flag starts a PIX cashout only when credit remains. The flag is
      // cleared either way, so it acts at most once per entry.
      if (Cabinet.model.executeAutoCahout && Cabinet.model.credit_meter > 0) {
        logger.PLAYER_DEBUG(LogCategory.PIX, "Trigger autocashout");
        GameTerminal.Instance.screenController.pixQRCodeScreen.SetModePixOut();
        Cabinet.FSM.Go(CabinetState.PIX_OUT_STARTED);
      }
      Cabinet.model.executeAutoCahout = false;
    }

    /// <summary>
    /// Blocks the carousel when any of the four doors is open or the server is offline. Each block
    /// is logged.
    /// </summary>
    private bool CanExecuteAutoCarousel()
    {
      TiltStatus tilts = Cabinet.status.tilts;

      if (tilts.openDoorBelly || tilts.openDoorCashbox || tilts.openDoorLogic || tilts.openDoorMain)
      {
        logger.PLAYER_DEBUG(LogCategory.NULL, "Auto carousel blocked: At least one door is open");
        return false;
      }
      
      if (!Cabinet.status.online)
      {
        logger.PLAYER_DEBUG(LogCategory.NULL, "Auto carousel blocked: Server is offline");
        return false;
      }
      
      return true;
    }

    public override void onStateUpdate(float deltaTime) {
      // Checks to see if there's a new game available and forces a side check
      if (DateTime.Now > newGameCheckIntervalInSeconds) {
        // The deadline is pushed forward before the transition, so the check cannot fire again on
        // the next frame.
        newGameCheckIntervalInSeconds = DateTime.Now.AddSeconds(DEFAULT_GAME_CHECK_INTERVAL_IN_SECONDS);
        Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
      }
      
      timeElapsedFromLastLobbyResponse += deltaTime;
      // Example: after FORCE_LOBBY_UPDATE the wait is 5 s. About 5 s of frames later, a poll or
      // reuse happens and the wait returns to 60 s.
      if (timeElapsedFromLastLobbyResponse >= this.lobbyResponseWaitTime)
      {
        this.lobbyResponseWaitTime = MAXIMUM_LOBBY_CALL_WAIT_TIME;
        this.timeElapsedFromLastLobbyResponse = 0;
        TimeSpan lastInfoUpdateTime = DateTime.Now - GameTerminal.Instance.lobbyInfoUpdateTime;
        // reuse the number from allowed games if the call was happening to frequently (below 1 second)
        if (Cabinet.status.session_active)
        {
          if (lastInfoUpdateTime > TimeSpan.FromSeconds(1))
          {
            _lobbyInformationCallId = Cabinet.network.lobbyInformation();
          }
          else
          {
            logger.PLAYER_DEBUG(LogCategory.NULL, "Lobby information recently received, will reuse it");
            UpdateLobbyInformationAndIcons();
          }
        } else {
          logger.PLAYER_DEBUG(LogCategory.NULL, "No session to get lobby information, will reuse it");
          UpdateLobbyInformationAndIcons();
        }
      }

      creditUpdateTimer += deltaTime;
      // Credits are refreshed once per creditUpdateCooldown, not every frame.
      if (creditUpdateTimer > gameTerminal.creditUpdateCooldown) {
        gameTerminal.UpdateCurrentCredits();
        creditUpdateTimer = 0;
      }

      // The lobby inactivity timers run only while the lobby owns the controls. Under any owner
      // other than the four PIX contexts, all three timers are zeroed.
      if (hardwareControl.ContextOwner == ControlContext.LOBBY) {
        // A postponed graphics reset takes priority: while it is requested, the lobby timers are
        // skipped every frame. The reset event is dispatched only while no reset coroutine is
        // running.
        if (Cabinet.model.resetGraphicsRequested) {
          logger.PLAYER_DEBUG(LogCategory.NULL, "Processing postponed RESET_BUNDLE_GRAPHICS command.");
          if (!resetGraphicsInProgress) {
            Cabinet.gameEvents.dispatch(GameEventType.RESET_BUNDLE_GRAPHICS, null);
          }
          return;
        }
        
        accumulatedTime += deltaTime;
        
        // A press or release of the primary mouse button counts as activity and restarts both
        // lobby timers.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) {
          this.accumulatedCarrouselTime = 0;
          this.accumulatedTime = 0;
          logger.PLAYER_DEBUG(LogCategory.NULL, "Game Lobby Screen - user interaction detected, timer reset");
        }

        // With zero credit there is nothing to cash out, so the cashout count stays at zero and
        // the carousel count runs instead. E.g. with autoCarrousellTimer 30, the carousel starts
        // after 30 idle seconds; if a door or the server blocks it, the count just restarts.
        if (Cabinet.model.credit_meter == 0)
        {
          accumulatedTime = 0;
          this.screenController.autoCahoutScreen.SetCashoutTime(this.accumulatedTime);
          accumulatedCarrouselTime += deltaTime;
          
          if (accumulatedCarrouselTime >= Cabinet.model.autoCarrousellTimer)
          {
            if (CanExecuteAutoCarousel())
            {
              accumulatedCarrouselTime = 0;
              Cabinet.model.ExecuteAutoCarrousel = true;
              GameTerminal.Instance.lobbyUI?.ResetLobbyUI();
            }
            else
            {
              accumulatedCarrouselTime = 0;
            }
          }
          // If credit isn't 0, run, if timer is greater than autocashout timer, perform autocashout
          return;
        }
        else if (accumulatedTime > Cabinet.model.autocashoutTimer)
        {
          // Reached only with credit left. Once idle time exceeds autocashoutTimer, a PIX cashout
          // starts and the count restarts.
          logger.PLAYER_DEBUG(LogCategory.PIX, "Trigger autocashout");
          accumulatedTime = 0;
          GameTerminal.Instance.screenController.pixQRCodeScreen.SetModePixOut();
          Cabinet.FSM.Go(CabinetState.PIX_OUT_STARTED);
        }
        // The countdown screen gets the current idle seconds on every frame that reaches here.
        this.screenController.autoCahoutScreen.SetCashoutTime(this.accumulatedTime);
      } else if(hardwareControl.ContextOwner == ControlContext.PIX_OUT ||
                hardwareControl.ContextOwner == ControlContext.PIX_ERROR ||
                hardwareControl.ContextOwner == ControlContext.PIX_SCAN_QR_CODE ||
                hardwareControl.ContextOwner == ControlContext.PIX_IDLE_PIX_IN) {
        
        // Any interaction on a PIX screen restarts all three timers and skips the rest of the
        // frame.
        if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0)) {
          this.accumulatedCarrouselTime = 0;
          this.accumulatedPixTime = 0;
          this.accumulatedTime = 0;
          logger.PLAYER_DEBUG(LogCategory.PIX, "PIX screen - user interaction detected, timer reset");
          return;
        }

        accumulatedPixTime += deltaTime;
        
        // After pixTimer idle seconds all PIX screens close, and the count restarts.
        if (accumulatedPixTime >= Cabinet.model.pixTimer) {
          logger.PLAYER_DEBUG(LogCategory.PIX, "PIX screens closed due to inactivity");
          accumulatedPixTime = 0;
          screenController.DisableAllPixScreens();
        }

        // The lobby timers are held at zero while PIX owns the controls, so returning to the lobby
        // starts a fresh idle count.
        accumulatedCarrouselTime = 0;
        accumulatedTime = 0;
      } else {
        accumulatedTime = 0;
        accumulatedCarrouselTime = 0;
        accumulatedPixTime = 0;
      }
    }

    private void OnGameEvent(GameEvent gameEvent) {
      switch (gameEvent.EventType) {
        case GameEventType.CONFIG_CHANGE:
          // A configuration change restarts all idle counts, so new timer settings apply from
          // zero.
          accumulatedTime = 0;
          accumulatedPixTime = 0;
          accumulatedCarrouselTime = 0;
          break;
        
        case GameEventType.ENABLE_CABINET: {
          logger.PLAYER_DEBUG(LogCategory.NULL,
                              "Cabinet reactivated, probably after a server failure");
          Cabinet.gameEvents.dispatch(GameEventType.TILT_UNLOCK);
          // Only a true payload keeps the lobby after the tilt unlock. Without one (the cabinet's
          // enable sends none) or with false it goes to bundle preparation, as the other states do.
          if (gameEvent.Data == null || !(bool)gameEvent.Data) {
            Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
          }
          break;
        }

        case GameEventType.ENGAGEMENT_CHECK_OK: {
          // An engagement success makes the next update poll at once and restarts the carousel
          // count.
          this.timeElapsedFromLastLobbyResponse = MAXIMUM_LOBBY_CALL_WAIT_TIME;
          this.accumulatedCarrouselTime = 0;
          break;
        }

        case GameEventType.FORCE_LOBBY_UPDATE: {
          // Only the wait is shortened; the elapsed time is kept, so the poll fires once the
          // elapsed time reaches 5 s, or at once if it already has.
          this.lobbyResponseWaitTime = MINIMUM_LOBBY_CALL_WAIT_TIME;
          break;
        }

        case GameEventType.LOBBY_INFORMATION: {
          logger.PLAYER_DEBUG(LogCategory.NULL, "Received lobby information");
          // The previous answer is kept so its ordering can be compared with the new one after the
          // new answer is stored and applied.
          LobbyInformationAnswer previousLobbyInfo = GameTerminal.Instance.lobbyInfo;
          GameTerminal.Instance.lobbyInfo = (LobbyInformationAnswer)gameEvent.Data;
          this.UpdateLobbyInformationAndIcons();
          // The first ordering to arrive (none before, one now) always triggers bundle
          // preparation.
          if (previousLobbyInfo == null || previousLobbyInfo.lobby_ordering == null) {
            if (GameTerminal.Instance.lobbyInfo != null && GameTerminal.Instance.lobbyInfo.lobby_ordering != null) {
              Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
              break;
            }
          }
          // Otherwise bundle preparation runs only when the new ordering contains a title missing
          // from the old one; removals or reordering alone keep the lobby. Example: old [A,B], new
          // [B,C] gives C as new, so bundles are prepared.
          if (previousLobbyInfo != null && previousLobbyInfo.lobby_ordering != null 
            && GameTerminal.Instance.lobbyInfo != null && GameTerminal.Instance.lobbyInfo.lobby_ordering != null
            && GameTerminal.Instance.lobbyInfo.lobby_ordering
                   .Where(lobby_entry => previousLobbyInfo.lobby_ordering.All(current_entry => current_entry.title != lobby_entry.title))
                   .Count() > 0) {
            Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
          }
          break;
        }
        
        case GameEventType.LOBBY_INFORMATION_ERROR: {
          // A failed call restarts the elapsed count and shortens the wait, so the next try comes
          // after 5 s instead of 60 s.
          this.timeElapsedFromLastLobbyResponse = 0;
          this.lobbyResponseWaitTime = MINIMUM_LOBBY_CALL_WAIT_TIME;
          logger.PLAYER_DEBUG(LogCategory.NULL, "Lobby information call failed");
          break;
        }

        case GameEventType.RESET_BUNDLE_GRAPHICS:
        {
          logger.PLAYER_DEBUG(LogCategory.NULL, "Received SERVER_RESET_BUNDLE_GRAPHICS command. Clearing bundle cache and re-downloading.");
          
          // Save log before processing
          LogHelper.saveHistoricalLog("RESET BUNDLE GRAPHICS COMMAND RECEIVED");
          
          // The in-progress flag stops the update loop from dispatching another reset while the
          // coroutine runs. The coroutine is hosted on the GameTerminal instance.
          resetGraphicsInProgress = true;
          gameTerminal.StartCoroutine(ResetBundleGraphics());
          break;
        }
      }
    }

    private void OnIOEvent(IOEvent ioEvent)
    {
      // Opening or closing a door restarts the carousel count, so the carousel cannot start right
      // after a door change.
      if (ioEvent.EventType == IOEventType.DOOR_CLOSED || ioEvent.EventType == IOEventType.DOOR_OPENED)
      {
        this.accumulatedCarrouselTime = 0;
        logger.PLAYER_DEBUG(LogCategory.NULL, "Door state changed, carousel timer reset");
      }
    }

    public override void processInternalEvents(GameStateEvent eventObj) {
      // The base class handles the event first. A game configuration update then moves the machine
      // to the back office.
      base.processInternalEvents(eventObj);

      if (eventObj.EventType == GameEventType.GAME_CONFIG_UPDATED) {
        Cabinet.gameFSM.transition(GameState.GAME_BACKOFFICE);
      }
    }

    /// <summary>
    /// Filters the allowed titles down to those whose simple form is in the local bundle cache, and
    /// publishes them to the lobby. Example: allowed [X,Y] with only X cached shows X, leaves Y
    /// pending and sets the next bundle check 60 s away instead of 300 s. If no title is cached,
    /// bundle preparation starts instead.
    /// </summary>
    private void UpdateLobbyInformationAndIcons() {
      // Counts as a fresh answer whether it came from the server or was reused, so the next poll
      // waits a full interval.
      this.timeElapsedFromLastLobbyResponse = 0;
      string[] currentAllowedLobbyGameTitles = GameTerminal.Instance.GetAllowedLobbyGameTitles();
      
      List<string> cachedLabels = new List<string>();
      // A null cache list is treated as empty, so every allowed title counts as not cached and
      // bundle preparation follows.
      if (Cabinet.model.currentCachedBundles != null) {
        cachedLabels.AddRange(Cabinet.model.currentCachedBundles);
      }

      List<string> availableGames =
        currentAllowedLobbyGameTitles.Where(title => cachedLabels.Contains(title.toSimpleForm())).ToList();
      if (availableGames == null || availableGames.Count == 0) {
        logger.ERROR(LogCategory.NULL, "There're no available cached games. Going back to the bundle download stage");
        Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
        return;
      }
      List<string> pendingDownload = currentAllowedLobbyGameTitles.Where(title => !cachedLabels.Contains(title.toSimpleForm())).ToList();
      var hasPendingDownloads = pendingDownload.Count > 0;
      
      if (hasPendingDownloads) {
        logger.DEBUG(LogCategory.NULL, 
          "Some games are allowed but not cached locally. They'll be removed from the Lobby until the next bundle download sync: " + String.Join(", ", pendingDownload));
      }

      GamePrepareBundlesBehavior.CurrentDownloadMode = GamePrepareBundlesBehavior.DownloadMode.LOBBY_WITH_CACHED_BUNDLES;
      newGameCheckIntervalInSeconds = DateTime.Now.AddSeconds(hasPendingDownloads ? 
        PENDING_GAME_CHECK_INTERVAL_IN_SECONDS : DEFAULT_GAME_CHECK_INTERVAL_IN_SECONDS);
      
      DoUpdateLobbyInformationAndIcons(GameTerminal.Instance.lobbyInfo, availableGames);
      logger.PLAYER_DEBUG(LogCategory.NULL, "Updated lobby icons and information. Games available: " + String.Join(", ", availableGames));
    }

    /// <summary>
    /// Stores the answer, limits the allowed games to the given list and resets the lobby UI. As on
    /// entry, it registers the LOBBY control context if none exists, then re-evaluates which
    /// context owns the controls.
    /// </summary>
    private void DoUpdateLobbyInformationAndIcons(LobbyInformationAnswer lobbyInfo, List<string> serverGameList) {
      GameTerminal.Instance.lobbyInfo = lobbyInfo;
      GameTerminal.Instance.UpdateAllowedGames(serverGameList);
      GameTerminal.Instance.lobbyUI?.ResetLobbyUI();
      if (!GameTerminal.Instance.hardwareControl.containsAny(ControlContext.LOBBY)) {
        this.hardwareControl.contextEnter(ControlContext.LOBBY,
          GameTerminal.Instance.lobbyUI.OnControlEvent);
        Cabinet.hardwareControl.contextExit(ControlContext.GAME_OVER);
      }
      this.hardwareControl.EvaluateContexts();
    }

    public override void onStateExit() {
      // The LOBBY context is released before the base exit and unsubscribing, so the lobby UI
      // stops receiving control events first.
      this.hardwareControl.contextExit(ControlContext.LOBBY);
      base.onStateExit();
      Cabinet.gameEvents.unregisterCallback(OnGameEvent);
      Cabinet.ioEvents.unregisterCallback(OnIOEvent);
      logger.PLAYER_DEBUG(LogCategory.NULL, "Leaving LOBBY state.");
      GameTerminal.Instance.ExitLobby();
      this.screenController.lobbyScreen.Disable();
      LogHelper.saveHistoricalLog("EXITED LOBBY");
    }

    /// <summary>
    /// Waits for the Addressables bundle cache cleanup and then clears Unity's cache. It then
    /// clears the flags and the cached bundle list, and moves to bundle preparation so every bundle
    /// is downloaded again.
    /// </summary>
    private IEnumerator ResetBundleGraphics() {
      logger.INFO(LogCategory.NULL, "Starting bundle graphics reset process...");
      
      // Clear Addressables cache
      yield return Addressables.CleanBundleCache();
      logger.INFO(LogCategory.NULL, "Addressables cache cleared successfully.");
      
      // Clear Unity's cache
      Caching.ClearCache();
      logger.INFO(LogCategory.NULL, "Unity cache cleared successfully.");
      
      // Reset flags and clear cache completely to force re-download
      Cabinet.model.resetGraphicsRequested = false;
      resetGraphicsInProgress = false;
      if (Cabinet.model.currentCachedBundles != null) {
        Cabinet.model.currentCachedBundles = null;
      }
      logger.INFO(LogCategory.NULL, "Transitioning to PREPARE_BUNDLES state to re-download bundles.");
      
      // Save log after completion
      LogHelper.saveHistoricalLog("BUNDLE GRAPHICS RESET COMPLETE - RE-DOWNLOADING");
      
      // Transition to prepare bundles to re-download everything
      Cabinet.gameFSM.transition(GameState.GAME_PREPARE_BUNDLES);
    }
  }
}
