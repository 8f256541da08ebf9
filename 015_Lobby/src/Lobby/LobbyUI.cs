/*
 * Runs the lobby screen. ResetLobbyUI filters the configured games by version, server list and
 * allowed titles, then hands them to the games handler. It also keeps the credit display tied to
 * the player's cash event and picks which demo-video loop to run. Cabinet control events are
 * routed to the paginator, cashout, the operator menu or the exit from the idle carousel. There
 * are two parallel loop sets: the first plays per-game lobby videos in interactive mode, and the
 * second plays idle videos while the auto carousel is on. Each set loads clips through
 * Addressables and keeps the handles, and OnDisable stops both loops and releases the handles.
 * LoadGame passes the chosen game to the scene loader and raises OnSelectGameEvent.
 */
using System.Collections;
using _Core._Scripts.Utility;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet;
using com.telbeno.cabinet.network;
using com.telbeno.common.log;
using com.telbeno.common.model;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening;
using com.telbeno.cabinet.events;
using Spine.Unity;
using QuavoVia.Easing;


namespace Lobby
{

	public class LobbyUI : MonoBehaviour
	{
		/// <summary>
		/// Receives the filtered game array in SetupIconGrid and an empty array in
		/// RemoveAllGameIcons.
		/// </summary>
		[SerializeField][Header("New pagination system")]
		private LobbyGamesHandler lobbyGamesHandler;
		/// <summary>
		/// Only cycles, confirms and resets selection here; its interaction is switched off from
		/// cabinet state in OnControlEvent.
		/// </summary>
		[field: SerializeField] public LobbyPaginatorV2 lobbyPaginator { get; private set; }
		#region Required Fields
		/// <summary>
		/// May be left unassigned; OnCashUpdate checks it for null before writing.
		/// </summary>
		[SerializeField][Header("Data Output")] private Text creditsOutput;
		[SerializeField] private ImageButton cashoutButton;
		#endregion
		#region Demo Video
		/// <summary>
		/// Gates OnDemoVideoClicked; when false, clicks on the first demo video never start a game.
		/// </summary>
		[SerializeField][Header("Demo Video")] private bool clickableDemoVideo = false;
		[SerializeField] private CanvasGroup videoFadeCanvasGroup;
		[SerializeField] private LobbyDemoVideo demoVideo;
		[SerializeField] private LobbySettings settings;
		/// <summary>
		/// A fresh Instantiate copy of settings made on every ResetLobbyUI, so filtering its Games
		/// array never changes the serialized asset.
		/// </summary>
		private LobbySettings settingsFiltered;
		[SerializeField] private float transitionDuration;
		[SerializeField] private float logoStayTime = 1f;
		/// <summary>
		/// Scratch list reused on each load pass; entries are collected here because the dictionary
		/// cannot be changed while it is being enumerated.
		/// </summary>
		private readonly List<KeyValuePair<string, VideoClip[]>> videosToRemove = new List<KeyValuePair<string, VideoClip[]>>();
		/// <summary>
		/// Clips per game title, each array from one Addressables load; flattened in insertion
		/// order to build the playlist.
		/// </summary>
		private Dictionary<string, VideoClip[]> gameVideoClipDictionary = new Dictionary<string, VideoClip[]>();
		/// <summary>
		/// Load handles under the same titles as the clip dictionary, kept so releaseVideoclips can
		/// pass them to Addressables.Release.
		/// </summary>
		private Dictionary<string, AsyncOperationHandle<IList<VideoClip>>> handleDictionary = new Dictionary<string, AsyncOperationHandle<IList<VideoClip>>>();
		/// <summary>
		/// Index into the flattened clip list; it persists between loop passes and is reset to 0
		/// when the list shrinks below it.
		/// </summary>
		private int gameVideoCycler = 0;
		/// <summary>
		/// Set after the first load pass, even if nothing loaded; OnDemoVideoClicked does nothing
		/// until then.
		/// </summary>
		private bool videosInitialized = false;
		
		
		/// <summary>
		/// Mirrors the first video fields for the idle carousel, which loads each game's
		/// LobbyIdleVideoPath instead.
		/// </summary>
		[SerializeField][Header("Demo Video 2")] private bool clickableDemoVideoSecond = false;
		[SerializeField] private CanvasGroup videoFadeCanvasGroupSecond;
		[SerializeField] private LobbyDemoVideo demoVideoSecond;
		[SerializeField] private float transitionDurationSecond;
		[SerializeField] private float logoStayTimeSecond = 1f;
		private readonly List<KeyValuePair<string, VideoClip[]>> videosToRemoveSecond = new List<KeyValuePair<string, VideoClip[]>>();
		private Dictionary<string, VideoClip[]> gameVideoClipDictionarySecond = new Dictionary<string, VideoClip[]>();
		private Dictionary<string, AsyncOperationHandle<IList<VideoClip>>> handleDictionarySecond = new Dictionary<string, AsyncOperationHandle<IList<VideoClip>>>();
		private int gameVideoCyclerSecond = 0;
		private bool videosInitializedSecond = false;
		
		/// <summary>
		/// Set to false while the carousel runs and back to true when the carousel is exited.
		/// </summary>
		[SerializeField] private PilotBanner pilotBanner;
		
		
		/// <summary>
		/// Hidden when the carousel starts and shown again in OnDemoVideo2Clicked.
		/// </summary>
		[SerializeField] private List<GameObject> objectsToDisableOnAutoCarrousel;
		#endregion
		#region Lights
		[SerializeField][Header("Lights")] private SkeletonGraphic lightSpine;
		#endregion

		/// <summary>
		/// Guards the one-time cash subscription and volume setup in ResetLobbyUI; cleared by
		/// Disable.
		/// </summary>
		private bool initialized = false;
		/// <summary>
		/// Set by LoadGame and cleared by SetupIconGrid; while true, KEY_DOWN navigation and
		/// cashout are ignored.
		/// </summary>
		private bool gameSelectionConfirmed = false;
		/// <summary>
		/// Non-null means the loop is running; ResetLobbyUI and OnDemoVideo2Clicked use this to
		/// avoid starting a second copy.
		/// </summary>
		private Coroutine videoRoutine;
		private Coroutine videoRoutineSecond;
		#region Cabinet Events

		internal void OnControlEvent(ControlEvent controlEvent)
		{
			switch (controlEvent.type)
			{
				case ControlEventType.CABINET_IMG:
					// True only when the lobby owns the hardware context; every button state below
					// is also gated on it.
					var cabinetImg = GameTerminal.Instance.hardwareControl.ContextOwner == ControlContext.LOBBY;
					var cashOutIsActive = controlEvent.state.cashoutActive && !controlEvent.state.buttonBarBlocked;
					var gameSelectionActive = (controlEvent.state.playActive || controlEvent.state.selectActive) && !controlEvent.state.buttonBarBlocked;

					// Selection stays disabled unless play or select is active, the button bar is
					// unblocked, and the lobby owns the context.
					lobbyPaginator.ForceIteractionDisable(!(gameSelectionActive && cabinetImg));
					setCashoutInteractable(cashOutIsActive && cabinetImg); 
					
					// The force flag is cleared before the installed check, so the install screen
					// is offered at most once per set flag.
					if (cabinetImg && Cabinet.model.pixForceInstall.Value)
					{
						Cabinet.model.pixForceInstall.Value = false;
						if (!Cabinet.model.IsPixInstalled)
						{
							GameTerminal.Instance.screenController.pixInstallScreen.Activate();
							return;
						}
					}
					break;
				case ControlEventType.KEY_DOWN:
					// While the carousel loop runs, any key press is consumed to leave the
					// carousel, even outside the lobby context. A successful exit clears both
					// conditions, so the matching KEY_UP falls through to normal handling.
					if(Cabinet.model.ExecuteAutoCarrousel && videoRoutineSecond != null)
					{
						OnDemoVideo2Clicked(); 
						return;
					}
					if (GameTerminal.Instance.hardwareControl.ContextOwner != ControlContext.LOBBY)
						return;

					// LEFT cycles the selection, RIGHT confirms it, and BUY opens the cashout
					// screen; other buttons do nothing here.
					if (!gameSelectionConfirmed)
					{
						if (controlEvent.action == ButtonAction.LEFT)
							lobbyPaginator.CycleSelectedGame();
						else if (controlEvent.action == ButtonAction.RIGHT)
							lobbyPaginator.ConfirmSelectedGame();
						else if (controlEvent.action == ButtonAction.BUY)
							OnCashOutClick();
					}
					break;
				case ControlEventType.KEY_UP:
					if(Cabinet.model.ExecuteAutoCarrousel && videoRoutineSecond != null)
					{
						OnDemoVideo2Clicked();
						return;
					}
					if (GameTerminal.Instance.hardwareControl.ContextOwner != ControlContext.LOBBY)
						return;
					
					// The operator menu opens on release rather than on press.
					if (controlEvent.action == ButtonAction.OPERATOR_MENU)
					{
						CabinetHelpers.goToOperatorMenu();
					}
					break;
			}
		}

		#endregion

		private static readonly ILog logger = LoggerFactory.getLogger(typeof(LobbyUI));
		
		private GameTerminal gameTerminal
		{
			get
			{
				return GameTerminal.Instance;
			}
		}

		#region Unity Standard Methods

		private void Start()
		{
			gameTerminal.ClearMultipleEventSystems();
		}

		/// <summary>
		/// Fade alpha is set back to 1 and the dictionaries are replaced, so a re-enabled lobby
		/// starts both loops from an unloaded, covered state. Each loop fades out first and only
		/// fades out again once alpha is back at 1.
		/// </summary>
		private void OnEnable()
		{
			if(videoFadeCanvasGroup != null)
				videoFadeCanvasGroup.alpha = 1f;
			gameVideoClipDictionary = new Dictionary<string, VideoClip[]>();
			handleDictionary = new Dictionary<string, AsyncOperationHandle<IList<VideoClip>>>();
			videosInitialized = false;
			
			if(videoFadeCanvasGroupSecond != null)
				videoFadeCanvasGroupSecond.alpha = 1f;
			gameVideoClipDictionarySecond = new Dictionary<string, VideoClip[]>();
			handleDictionarySecond = new Dictionary<string, AsyncOperationHandle<IList<VideoClip>>>();
			videosInitializedSecond = false;
		}

		private void OnDisable()
		{
			// Stops both video loops and any load pass in progress. It does not stop the game-load
			// coroutine, which LoadGame starts on GameTerminal.
			this.StopAllCoroutines();
			videoRoutine = null;
			if(videoFadeCanvasGroup != null)
				videoFadeCanvasGroup.alpha = 1f;
			// Releases only titles whose load succeeded, because those are the only keys in the
			// handle dictionary.
			foreach (var kvp in gameVideoClipDictionary)
				releaseVideoclips(kvp.Key);

			gameVideoClipDictionary.Clear();
			handleDictionary.Clear();
			videosInitialized = false;
			
			videoRoutineSecond = null;
			if(videoFadeCanvasGroupSecond != null)
				videoFadeCanvasGroupSecond.alpha = 1f;
			foreach (var kvp in gameVideoClipDictionarySecond)
				releaseVideoclipsSecond(kvp.Key);

			gameVideoClipDictionarySecond.Clear();
			handleDictionarySecond.Clear();
			videosInitializedSecond = false;
		}

		private void OnDestroy()
		{
			// The handler is removed again here because Disable may not have run before
			// destruction.
			PulltabsPlayer.Instance.OnCashUpdated -= OnCashUpdate;
		}

		#endregion

		/// <summary>
		/// Steps run in order: filter games, rebuild the grid, auto-load a lone game, refresh
		/// credits, one-time init, then choose the video loop. Any exception is logged and
		/// swallowed, so later steps are skipped and the lobby stays partly set up.
		/// </summary>
		public void ResetLobbyUI()
		{
			logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Resetting LOBBY UI");
			try
			{
				gameTerminal.auxiliarCamera.SetActive(true);
				
				InitGameSettings();
				SetupIconGrid();
				// With exactly one available game, it is loaded at once using
				// currentSelectedGameIndex into the filtered array; LoadGame may still refuse
				// outside the lobby context.
				if (Cabinet.model.TotalAvaiableGames == 1)
				{
					LoadGame(settingsFiltered.Games[Cabinet.model.currentSelectedGameIndex]);
					Cabinet.model.UpdateCurrentSelectedGameIndex();
				}

				if (gameTerminal.cabinetIntegration)
				{
					gameTerminal.UpdateCurrentCredits();
				}
				
				if (!initialized)
				{
					logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Initializing LOBBY");
					OnCashUpdate();

					// Removing before adding keeps a single subscription when initialized was
					// cleared without OnDestroy.
					PulltabsPlayer.Instance.OnCashUpdated -= OnCashUpdate;
					PulltabsPlayer.Instance.OnCashUpdated += OnCashUpdate;

					AudioListener.volume = Cabinet.gameModel.masterVolume.Value;
					logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Lobby Initialized");
					initialized = true;
				}
				// This is the count of expected video slots from checkVideosToPlay, not a count of
				// loaded clips.
				var videosToPlay = checkVideosToPlay();
				
				// In interactive mode only the first loop is touched: it starts when slots exist
				// and stops when none remain.
				if (!Cabinet.model.ExecuteAutoCarrousel)
				{
					if (videoRoutine == null && videosToPlay > 0)
					{
						videoRoutine = StartCoroutine(VideoLoop_Routine());
					}
					else if (videosToPlay == 0 && videoRoutine != null)
					{
						StopCoroutine(videoRoutine);
						videoRoutine = null;
					}
				}
				
				// In carousel mode the first loop is stopped and its video cleared before the idle
				// loop starts, so only one player runs.
				if(Cabinet.model.ExecuteAutoCarrousel)
				{
					if(videoRoutine != null)
					{
						StopCoroutine(videoRoutine);
						demoVideo.StopAndRemoveVideo();
						videoRoutine = null;
					}
					
					if (videoRoutineSecond == null && videosToPlay > 0)
					{
						
						pilotBanner.currentState = false;
						demoVideoSecond.gameObject.SetActive(true);
						objectsToDisableOnAutoCarrousel.ForEach(obj => obj.SetActive(false));
						
						videoRoutineSecond = StartCoroutine(VideoLoop_Routine2());
					}
					else if (videosToPlay == 0 && videoRoutineSecond != null)
					{
						StopCoroutine(videoRoutineSecond);
						videoRoutineSecond = null;
						if (videoRoutine == null && videosToPlay > 0)
						{
							videoRoutine = StartCoroutine(VideoLoop_Routine());
						}
						else if (videosToPlay == 0 && videoRoutine != null)
						{
							StopCoroutine(videoRoutine);
							videoRoutine = null;
						}
					}
				}
			}
			catch (Exception ex)
			{
				logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Failed to initialize LOBBY");
				logger.PLAYER_ERROR(GameLogCategory.LOBBY, ex.Message);
				logger.PLAYER_ERROR(GameLogCategory.LOBBY, ex.StackTrace);
			}
		}

		/// <summary>
		/// Counts two slots for a BOTH entry and one otherwise, for filtered games found in
		/// lobby_ordering. For example, games with entries BOTH and PIX plus one without an entry
		/// give 3. Without cabinet integration, or with a null lobby_ordering, the result is 0.
		/// </summary>
		private int checkVideosToPlay()
		{
			var amount = 0;
			for (var i = 0; i < settingsFiltered.Games.Length; i++)
			{
				var gameTitle = settingsFiltered.Games[i].gameTitle;
				if (GameTerminal.Instance.cabinetIntegration)
				{
					var gameEntry = GameTerminal.Instance.lobbyInfo.lobby_ordering?.FirstOrDefault(g => g.title == gameTitle);
					if (gameEntry != null)
					{
						if(gameEntry.iconMode == LobbyEntry.Mode.BOTH)
						{
							amount = amount + 2;
						}
						else
						{
							amount = amount + 1;
						}
					}
				}
			}
			return amount;
		}

		#region Lobby Grid Icons

		/// <summary>
		/// An empty array makes the handler show no icons.
		/// </summary>
		public void RemoveAllGameIcons()
		{
			lobbyGamesHandler.SetupNewGameData(new LobbyGameData[0]);
		}
		
		public void ResetLobbyCycler()
		{
			lobbyPaginator.ResetCycler();
		}

		#endregion
		
		/// <summary>
		/// Clearing initialized makes the next ResetLobbyUI subscribe again and reapply the master
		/// volume.
		/// </summary>
		public void Disable()
		{
			initialized = false;
			PulltabsPlayer.Instance.OnCashUpdated -= OnCashUpdate;
		}

		private void OnCashUpdate()
		{
			int cash = PulltabsPlayer.Instance.CashAmount;
			string credits = FormatCash(cash);

			if (creditsOutput != null)
				creditsOutput.text = credits;
		}

		#region Cashout

		public void OnCashOutClick()
		{
			GameTerminal.Instance.screenController.cashOutScreen.Activate();
		}

		#endregion

		#region Values Formatting

		private string FormatCash(int value)
		{
			// Inserts a space after the first two characters of the formatted amount.
			return PulltabsUtility.FormatCash(value, false).Insert(2, " ");
		}

		#endregion

		private void setCashoutInteractable(bool value)
		{
			cashoutButton.Interactable = value;
		}

		#region Coroutines

		/// <summary>
		/// Without cabinet integration only the AvailableAtVersion filter applies, and
		/// CurrentAvaliableGames is left as it was. With it, games follow serverGameList order and
		/// are then cut to the allowed titles. For example, server [B, A, X], local A and B, and
		/// allowed {A} give [A]. An empty allowed list or server result leaves no games.
		/// </summary>
		private void InitGameSettings()
		{
			settingsFiltered = Instantiate(settings);
			settingsFiltered.Games = settingsFiltered.Games.Where(g => g.AvailableAtVersion).ToArray();

			if (GameTerminal.Instance.cabinetIntegration)
			{
				var newSettingsGames = new List<LobbyGameData>();

				// A null server list leaves the list empty, which then takes the else branch
				// below.
				if (GameTerminal.Instance.serverGameList != null)
				{
					foreach (var gameTitle in GameTerminal.Instance.serverGameList)
					{
						foreach (var gameSetting in settingsFiltered.Games)
						{
							if (gameSetting.gameTitle == gameTitle)
							{
								newSettingsGames.Add(gameSetting);
								break;
							}
						}
					}	
				}
				
				var allowedGames = Cabinet.model.currentGamesAllowed.Value;
				if (allowedGames.Count > 0 && newSettingsGames.Count > 0)
				{
					// Runs backwards so RemoveAt does not shift entries that have not been checked
					// yet.
					for (var i = newSettingsGames.Count - 1; i >= 0; i--)
					{
						if (!allowedGames.Contains(newSettingsGames[i].gameTitle))
						{
							newSettingsGames.RemoveAt(i);
						}
					}
				}
				else
				{
					newSettingsGames = new List<LobbyGameData>();
				}
				var avaliableGames = new List<string>();
				foreach (var item in newSettingsGames)
				{
					avaliableGames.Add(item.gameTitle);
				}
				settingsFiltered.Games = newSettingsGames.ToArray();
				// LoadGame uses positions in this list as the selected game index.
				Cabinet.model.CurrentAvaliableGames = avaliableGames;
			}
		}

		#region Lobby New Pagination
		
		/// <summary>
		/// Clears the confirmation so navigation keys work again on the rebuilt grid.
		/// </summary>
		private void SetupIconGrid()
		{
			gameSelectionConfirmed = false;
			lobbyGamesHandler.SetupNewGameData(settingsFiltered.Games);
		}

		#endregion
		
		private IEnumerator VideoLoop_Routine()
		{
			// Fades the cover out once at start; each pass then reloads, flattens clips, plays one
			// to its end and pauses 0.25 seconds.
			yield return videoFadeCanvasGroup.FadeOutCanvas(this, transitionDuration, Interpolator.Get(EaseStyle.CubicEaseInOut), null);

			while (true)
			{
				yield return LoadAndUnloadVideos_Routine();

				var availableVideoclips = new List<VideoClip>();

				foreach (var videoClips in gameVideoClipDictionary.Values)
					availableVideoclips.AddRange(videoClips);

				if (availableVideoclips.Count == 0)
				{
					// With nothing to play, the cover fades back in and the pass retries after
					// twice transitionDuration.
					if (videoFadeCanvasGroup.alpha < 1)
						yield return videoFadeCanvasGroup.FadeInCanvas(this, transitionDuration, Interpolator.Get(EaseStyle.CubicEaseInOut), null);

					yield return WaitForSecondsCustom.Get(transitionDuration * 2);
					continue;
				}

				// Not yielded, so the fade runs while the next clip is being prepared.
				if (videoFadeCanvasGroup.alpha >= 1f)
					videoFadeCanvasGroup.FadeOutCanvas(this, transitionDuration, Interpolator.Get(EaseStyle.CubicEaseInOut), null);

				// Clamped because removals in the load pass can shrink the list below the saved
				// index.
				if (gameVideoCycler >= availableVideoclips.Count)
				{
					gameVideoCycler = 0;
				}

				var videoToPlay = availableVideoclips[gameVideoCycler];
				gameVideoCycler = GetNextVideoCycler(availableVideoclips);

				yield return StartCoroutine(demoVideo.PrepareVideo(videoToPlay));

				demoVideo.PlayVideo();

				// Waits until the player stops on its own before stopping it explicitly and moving
				// on.
				yield return new WaitWhile(() => demoVideo.videoPlayer.isPlaying);

				demoVideo.videoPlayer.Stop();
				yield return WaitForSecondsCustom.Get(0.25f);
			}
		}

		/// <summary>
		/// First releases clips of titles no longer in the filtered games, then loads missing
		/// titles one at a time, yielding on each load. Failed loads are not stored, so they are
		/// tried again on the next pass.
		/// </summary>
		private IEnumerator LoadAndUnloadVideos_Routine()
		{
			videosToRemove.Clear();

			foreach (var gameVideo in gameVideoClipDictionary)
			{
				var found = false;

				for (var i = 0; i < settingsFiltered.Games.Length; i++)
				{
					if (settingsFiltered.Games[i].gameTitle == gameVideo.Key)
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					videosToRemove.Add(gameVideo);
					// Called for each removed title, whichever clip is playing at the time.
					demoVideo.StopAndRemoveVideo();
				}
			}

			for (var i = 0; i < videosToRemove.Count; i++)
			{
				releaseVideoclips(videosToRemove[i].Key);
				gameVideoClipDictionary.Remove(videosToRemove[i].Key);
			}

			var locations = new List<string>();

			for (var i = 0; i < settingsFiltered.Games.Length; i++)
			{
				var gameTitle = settingsFiltered.Games[i].gameTitle;
				var shouldLoad = true;

				if (GameTerminal.Instance.cabinetIntegration)
				{
					LobbyEntry gameEntry = null;
					// With a null lobby_ordering the comparison against null is false, so the loop
					// never runs and the game is not loaded.
					for (int j = 0; j < GameTerminal.Instance.lobbyInfo.lobby_ordering?.Length; j++)
					{
						var game = GameTerminal.Instance.lobbyInfo.lobby_ordering[j];
						if (game.title == gameTitle)
						{
							gameEntry = game;
							break;
						}
					}
					shouldLoad = gameEntry != null;
				}

				if (!gameVideoClipDictionary.ContainsKey(gameTitle) && shouldLoad)
				{
					locations.Clear();

					if (settingsFiltered.Games[i].videos is { Length: > 0 })
					{
						var gameEntry = GameTerminal.Instance.lobbyInfo.getGameByTitle(gameTitle);
						if (gameEntry != null)
						{
							// PIX or PULLTABS entries load one path chosen by the entry's mode;
							// any other mode loads both LOW and HIGH paths.
							if(gameEntry.iconMode == LobbyEntry.Mode.PIX || gameEntry.iconMode == LobbyEntry.Mode.PULLTABS)
							{
								locations.Add(settingsFiltered.Games[i].getVideoPath(gameEntry.mode));
							}
							else
							{
								locations.Add(settingsFiltered.Games[i].getVideoPath("LOW"));
								locations.Add(settingsFiltered.Games[i].getVideoPath("HIGH"));
							}
						}
						else
						{
							// A game with a videos array but no lobby entry is skipped and checked
							// again on the next pass.
							continue;
						}
					}
					else 
					{
						locations.Add(settingsFiltered.Games[i].LobbyVideoPath);
					}

					// Union merge returns clips matching any of the listed keys as one result.
					var videoHandle = Addressables.LoadAssetsAsync<VideoClip>(locations, a => { }, Addressables.MergeMode.Union);
					yield return videoHandle;

					if (videoHandle.Status == AsyncOperationStatus.Succeeded)
					{
						handleDictionary.Add(gameTitle, videoHandle);
						gameVideoClipDictionary.Add(gameTitle, videoHandle.Result.ToArray());
					}
				}
			}

			videosInitialized = true;
		}

		private void releaseVideoclips(string gameTitle)
		{
			if (handleDictionary.ContainsKey(gameTitle))
			{
				Addressables.Release(handleDictionary[gameTitle]);
				handleDictionary.Remove(gameTitle);
			}
		}

		/// <summary>
		/// Advances and wraps; for example, with 3 clips an index of 2 becomes 0.
		/// </summary>
		private int GetNextVideoCycler(List<VideoClip> videos)
		{
			var cycler = gameVideoCycler;
			cycler++;

			if (cycler >= videos.Count)
			{
				cycler = 0;
			}

			return cycler;
		}

		/// <summary>
		/// Maps the playing clip back to its title through the clip arrays, then to the filtered
		/// game data, and loads that game.
		/// </summary>
		public void OnDemoVideoClicked()
		{
			if (clickableDemoVideo && videosInitialized)
			{
				var gameVideoClip = gameVideoClipDictionary.First(e => e.Value.Contains(demoVideo.videoPlayer.clip));
				var currentLobbyGame = settingsFiltered.Games.First(g => g.gameTitle == gameVideoClip.Key);
				logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Clicked on Demo Video, currently playing: " + currentLobbyGame.gameTitle);
				LoadGame(currentLobbyGame);
				LogHelper.saveHistoricalLog("CONFIRMED SELECTED GAME " + currentLobbyGame.gameTitle);
			}
		}
		
		//Referente ao controle de videos da SEGUNDA TELA
		#region SECOND_VIDEO
		
		private IEnumerator VideoLoop_Routine2()
		{
			// Unlike the first loop, the fade group is optional here, and every use checks it for
			// null.
			if(videoFadeCanvasGroupSecond != null)
				yield return videoFadeCanvasGroupSecond.FadeOutCanvas(this, transitionDurationSecond, Interpolator.Get(EaseStyle.CubicEaseInOut), null);

			while (true)
			{
				yield return LoadAndUnloadVideos_Routine2();

				var availableVideoclips = new List<VideoClip>();

				foreach (var videoClips in gameVideoClipDictionarySecond.Values)
					availableVideoclips.AddRange(videoClips);

				if (availableVideoclips.Count == 0)
				{
					if (videoFadeCanvasGroupSecond != null && videoFadeCanvasGroupSecond.alpha < 1)
						yield return videoFadeCanvasGroupSecond.FadeInCanvas(this, transitionDurationSecond, Interpolator.Get(EaseStyle.CubicEaseInOut), null);

					yield return WaitForSecondsCustom.Get(transitionDurationSecond * 2);
					continue;
				}

				if (videoFadeCanvasGroupSecond != null && videoFadeCanvasGroupSecond.alpha >= 1f)
					videoFadeCanvasGroupSecond.FadeOutCanvas(this, transitionDurationSecond, Interpolator.Get(EaseStyle.CubicEaseInOut), null);

				if (gameVideoCyclerSecond >= availableVideoclips.Count)
				{
					gameVideoCyclerSecond = 0;
				}

				var videoToPlay = availableVideoclips[gameVideoCyclerSecond];
				gameVideoCyclerSecond = GetNextVideoCycler2(availableVideoclips);

				yield return StartCoroutine(demoVideoSecond.PrepareVideo(videoToPlay));

				demoVideoSecond.PlayVideo();

				yield return new WaitWhile(() => demoVideoSecond.videoPlayer.isPlaying);

				demoVideoSecond.videoPlayer.Stop();
				yield return WaitForSecondsCustom.Get(0.25f);
			}
		}

		/// <summary>
		/// Same remove-then-load pass as the first loop, but each game loads only its
		/// LobbyIdleVideoPath and has no mode selection.
		/// </summary>
		private IEnumerator LoadAndUnloadVideos_Routine2()
		{
			videosToRemoveSecond.Clear();

			foreach (var gameVideo in gameVideoClipDictionarySecond)
			{
				var found = false;

				for (var i = 0; i < settingsFiltered.Games.Length; i++)
				{
					if (settingsFiltered.Games[i].gameTitle == gameVideo.Key)
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					videosToRemoveSecond.Add(gameVideo);
					demoVideoSecond.StopAndRemoveVideo();
				}
			}

			for (var i = 0; i < videosToRemoveSecond.Count; i++)
			{
				releaseVideoclipsSecond(videosToRemoveSecond[i].Key);
				gameVideoClipDictionarySecond.Remove(videosToRemoveSecond[i].Key);
			}

			var locations = new List<string>();

			for (var i = 0; i < settingsFiltered.Games.Length; i++)
			{
				var gameTitle = settingsFiltered.Games[i].gameTitle;
				var shouldLoad = true;

				if (GameTerminal.Instance.cabinetIntegration)
				{
					LobbyEntry gameEntry = null;
					for (int j = 0; j < GameTerminal.Instance.lobbyInfo.lobby_ordering?.Length; j++)
					{
						var game = GameTerminal.Instance.lobbyInfo.lobby_ordering[j];
						if (game.title == gameTitle)
						{
							gameEntry = game;
							break;
						}
					}
					shouldLoad = gameEntry != null;
				}

				if (!gameVideoClipDictionarySecond.ContainsKey(gameTitle) && shouldLoad)
				{
					locations.Clear();

					locations.Add(settingsFiltered.Games[i].LobbyIdleVideoPath);

					var videoHandle = Addressables.LoadAssetsAsync<VideoClip>(locations, a => { }, Addressables.MergeMode.Union);
					yield return videoHandle;

					if (videoHandle.Status == AsyncOperationStatus.Succeeded)
					{
						handleDictionarySecond.Add(gameTitle, videoHandle);
						gameVideoClipDictionarySecond.Add(gameTitle, videoHandle.Result.ToArray());
					}
				}
			}

			videosInitializedSecond = true;
		}

		private void releaseVideoclipsSecond(string gameTitle)
		{
			if (handleDictionarySecond.ContainsKey(gameTitle))
			{
				Addressables.Release(handleDictionarySecond[gameTitle]);
				handleDictionarySecond.Remove(gameTitle);
			}
		}

		/// <summary>
		/// Same wrap rule as GetNextVideoCycler, applied to the carousel's own index.
		/// </summary>
		private int GetNextVideoCycler2(List<VideoClip> videos)
		{
			var cycler = gameVideoCyclerSecond;
			cycler++;

			if (cycler >= videos.Count)
			{
				cycler = 0;
			}

			return cycler;
		}
		
		/// <summary>
		/// Works only when clicks are enabled, the first idle load pass has finished and the
		/// carousel flag is set. It stops the idle loop, restores the hidden objects and the
		/// banner, dispatches CAROUSEL_IDLE_EXIT and clears the flag. It then starts the first loop
		/// with the cover reset to 1 if slots exist.
		/// </summary>
		public void OnDemoVideo2Clicked()
		{
			if(clickableDemoVideoSecond && videosInitializedSecond && Cabinet.model.ExecuteAutoCarrousel)
			{
				if (videoRoutineSecond != null)
				{
					StopCoroutine(videoRoutineSecond);
					videoRoutineSecond = null;
				}
				
				demoVideoSecond.StopAndRemoveVideo();
				objectsToDisableOnAutoCarrousel.ForEach(obj => obj.SetActive(true));
					
				
				demoVideoSecond.gameObject.SetActive(false);
				pilotBanner.currentState = true;
				Cabinet.gameEvents.dispatch(GameEventType.CAROUSEL_IDLE_EXIT);
				Cabinet.model.ExecuteAutoCarrousel = false;
				var videosToPlay = checkVideosToPlay();
				if (videoRoutine == null && videosToPlay > 0)
				{
					if(videoFadeCanvasGroup != null)
						videoFadeCanvasGroup.alpha = 1f;
					
					videoRoutine = StartCoroutine(VideoLoop_Routine());
				}
				logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "User clicked carousel - switched to interactive mode");
			}
		}
		
		#endregion

		/// <summary>
		/// Refuses when the lobby does not own the context or a load is already running. Outside
		/// carousel mode it records the game's position in CurrentAvaliableGames. The load
		/// coroutine runs on GameTerminal, so it continues after this component's coroutines are
		/// stopped.
		/// </summary>
		public void LoadGame(LobbyGameData gameData)
		{
			// Check if can start new game
			if (GameTerminal.Instance.hardwareControl.ContextOwner != ControlContext.LOBBY)
			{
				logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Cant start load game ", gameData.gameTitle + " because the application is not on lobby");
				return;
			}

			if (GameTerminal.Instance.hardwareControl.containsAny(ControlContext.LOADING))
			{
				logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Cant start load game ", gameData.gameTitle + " because there is another game loading");
				return;
			}
			
			logger.PLAYER_DEBUG(GameLogCategory.LOBBY, "Loading game: ", gameData.gameTitle);
			
			// Checked after the log line, so a version-blocked game is logged as loading but
			// nothing happens.
			if (!gameData.AvailableAtVersion) return;

			if (!Cabinet.model.ExecuteAutoCarrousel)
			{
				var currentGames = Cabinet.model.CurrentAvaliableGames;
				for (var i = 0; i < currentGames.Count; i++)
				{
					if(currentGames[i].Equals(gameData.gameTitle))
					{
						Cabinet.model.UpdateCurrentSelectedGameIndex(i);
						break;
					}
				}
			}

			ResetLobbyCycler();
			GameTerminal.Instance.SelectGame(gameData.gameTitle);
			GameTerminal.Instance.StartCoroutine(SceneLoader.LoadGame_Routine(gameData, true));
			// Starting a game always ends carousel mode and blocks further lobby key navigation.
			Cabinet.model.ExecuteAutoCarrousel = false;
			gameSelectionConfirmed = true;
			OnSelectGameEvent?.Invoke(gameData.gameTitle);
		}

		#endregion

		/// <summary>
		/// Raised with the game title only after LoadGame has started a load.
		/// </summary>
		public event Action<string> OnSelectGameEvent;
	}
}
