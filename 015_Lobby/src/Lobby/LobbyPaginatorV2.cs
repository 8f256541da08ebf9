/*
 * Connects the lobby's game lists to their icon containers. In Awake it subscribes to
 * LobbyGamesHandler: hot and top updates go through handlers that show a container only when its
 * list has games, and the full list goes straight to the static container. Start empties and hides
 * the hot and top containers and locks their icons until the first update arrives. forcedDisable
 * is shared state: while it is set, later updates leave icons locked, and OnEnable clears it. Only
 * the hot and top containers' interactability is managed here; the cycler container's icons are
 * never touched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lobby {
/// <summary>
/// Passes hot and top genre lists from LobbyGamesHandler to their containers, and all its games to
/// the container whose icons the button cycler steps through, and controls whether their icons
/// accept input.
/// </summary>
public class LobbyPaginatorV2 : MonoBehaviour
{
    public enum GenreTarget { All, Hot, Top }
    public System.Action<bool> OnButtonsEnabled;

    [Header("Genre Configuration")]
    [SerializeField] private GenreTarget genreTarget = GenreTarget.All;

    [Header("External references")]
    [SerializeField] private LobbyIconsButtonCycler buttonCycler;
    [SerializeField] private LobbyGamesHandler lobbyGamesHandler;

    [Header("Genre containers")]
    [SerializeField] private LobbyHotGamesContainer hotGamesContainer;
    [SerializeField] private LobbyTopGamesContainer topGamesContainer;
    [SerializeField] private LobbyIconsStaticContainer cyclerGamesContainer;

    /// <summary>
    /// While true, hot and top updates leave their icons' interactability unchanged; cleared each
    /// time the component is enabled.
    /// </summary>
    private bool forcedDisable = false;

    public LobbyHotGamesContainer HotGamesContainer => hotGamesContainer;
    public LobbyTopGamesContainer TopGamesContainer => topGamesContainer;

    /// <summary>
    /// Subscribing in Awake, before any Start runs, lets updates raised from another component's
    /// Start reach these handlers.
    /// </summary>
    void Awake()
    {
        if (lobbyGamesHandler != null)
        {
            lobbyGamesHandler.onHotGamesListUpdated  += OnHotGamesUpdated;
            lobbyGamesHandler.onTopGamesListUpdated  += OnTopGamesUpdated;
            lobbyGamesHandler.onGamesListUpdated     += cyclerGamesContainer.SetGamesList;
        }
        else
            Debug.LogWarning("[LobbyPaginatorV2] lobbyGamesHandler is not assigned. Genre updates will be ignored.");
    }

    void Start()
    {
        // Passing null runs the containers' own empty-list path before they are hidden.
        if (hotGamesContainer != null)
        {
            hotGamesContainer.SetGamesList(null);
            hotGamesContainer.SetContainerEnabled(false);
        }
        if (topGamesContainer != null)
        {
            topGamesContainer.SetGamesList(null);
            topGamesContainer.SetContainerEnabled(false);
        }

        SetIconsIteractable(false);

        // Subscribed only if the terminal singleton already exists at Start; otherwise lobby exit
        // will not lock the icons.
        if (GameTerminal.Instance != null)
            GameTerminal.Instance.OnLobbyExitEvent += OnLobbyExit;
    }

    private void OnEnable()
    {
        // Clears only the flag and does not unlock the icons; they unlock on the next hot or top
        // update.
        forcedDisable = false;
    }

    private void OnHotGamesUpdated(List<LobbyGameData> gameData)
    {
        if (hotGamesContainer == null) return;

        // The container is shown only for a non-null, non-empty list, but the list is passed even
        // when empty so the container can clear its icons.
        bool hasGames = gameData != null && gameData.Count > 0;
        hotGamesContainer.SetContainerEnabled(hasGames);
        hotGamesContainer.SetGamesList(gameData);
        // Even an empty update unlocks the icons unless a forced disable is active.
        if (!forcedDisable)
            hotGamesContainer.SetIconsIteractable(true);
    }

    private void OnTopGamesUpdated(List<LobbyGameData> gameData)
    {
        if (topGamesContainer == null) return;

        bool hasGames = gameData != null && gameData.Count > 0;
        topGamesContainer.SetContainerEnabled(hasGames);
        topGamesContainer.SetGamesList(gameData);
        if (!forcedDisable)
            topGamesContainer.SetIconsIteractable(true);
    }


    /// <summary>
    /// This method and the next two forward to the button cycler and do nothing when it is
    /// unassigned.
    /// </summary>
    public void CycleSelectedGame()
    {
        if (buttonCycler != null ) buttonCycler.AdvanceCyclerSelection();
    }

    public void ConfirmSelectedGame()
    {
        if (buttonCycler != null) buttonCycler.ConfirmSelection();
    }

    public void ResetCycler()
    {
        if (buttonCycler != null) buttonCycler.ResetCycler();
    }

    public void ForceIteractionDisable(bool value)
    {
        // The flag is stored before locking or unlocking, so updates that arrive later respect it.
        forcedDisable = value;
        SetIconsIteractable(!forcedDisable);
    }

    private void SetIconsIteractable(bool value, bool affectAlpha = true)
    {
        if (hotGamesContainer != null) hotGamesContainer.SetIconsIteractable(value, affectAlpha);
        if (topGamesContainer != null) topGamesContainer.SetIconsIteractable(value, affectAlpha);
    }

    /// <summary>
    /// Locks hot and top icons on leaving the lobby; the next update unlocks them again unless a
    /// forced disable is active.
    /// </summary>
    private void OnLobbyExit()
    {
        SetIconsIteractable(false);
    }
}
/// <summary>
/// Empty sealed subclass; all its behaviour comes from LobbyGenreScrollContainer.
/// </summary>
public sealed class LobbyTopGamesContainer : LobbyGenreScrollContainer { }
}
