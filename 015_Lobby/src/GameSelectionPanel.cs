/*
 * Lets the operator choose which games from GameTerminal's server list are allowed, storing the
 * choice in Cabinet.model.currentGamesAllowed. Each time the panel is enabled it builds one
 * GameLabelOnOff per server game, marks those already allowed and records each label's state in
 * savedGameLabelState, kept index-for-index with currentInstantiated; disabling destroys the
 * labels. The custom-selection toggle sets the mode: on makes the grid interactable and restores
 * the saved per-game states, off marks every server game allowed and writes that list to the
 * model. Clicking a game toggles it and writes the updated list back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.telbeno.cabinet;

public class GameSelectionPanel : OperatorPanel
{
    [SerializeField] private Transform grid;
    [SerializeField] private GameLabelOnOff prefab;
    [SerializeField] private CustomGameSelectionOnOff customGameSelection;
    [SerializeField] private CanvasGroup gridCanvasGroup;

    private List<GameLabelOnOff> currentInstantiated = new List<GameLabelOnOff>();
    /// <summary>
    /// Rebuilt in OnEnable and updated on each game click and when custom selection is turned off;
    /// turning custom selection on copies these states back onto the labels.
    /// </summary>
    private List<bool> savedGameLabelState = new List<bool>();
    private List<string> currentGames = new List<string>();

    private void Awake()
    {
        customGameSelection.Button.onClick.AddListener(OnCustomGameSelectionButtonClicked);
    }

    private void OnCustomGameSelectionButtonClicked()
    {
        SetCustomGameSelection(!customGameSelection.isON);
    }
    
    private void SetCustomGameSelection(bool state)
    {
        // Set Grid Interactable
        var _state = state;
        customGameSelection.isON = _state;
        // The toggle state is stored in the model and also decides whether the grid accepts
        // clicks.
        Cabinet.model.customGameSelectionCheck.Value = _state;
        gridCanvasGroup.interactable = _state;

        // Set game names from currentGamesAllowed save state or from GameTerminal.serverGameList
        if ( _state )
        {
            for (int i = 0; i < currentInstantiated.Count; i++)
            {
                currentInstantiated[i].isON = savedGameLabelState[i];
            }
        }
        else
        {
            var serverGameList = GameTerminal.Instance.serverGameList;
            
            if ( serverGameList == null || serverGameList.Count == 0 )
            {
                // With no server list, turning custom selection off stops here, leaving the labels
                // and the allowed list unchanged.
                return;
            }
            
            // Clear game state (since grid is not interactable, simulate empty game list)
            foreach (var game in currentInstantiated)
            {                
                game.isON = false;
            }
            
            // Highlight server game list games
            foreach (var serverGame in serverGameList)
            {
                // Matches by exact title; server names with no label are skipped.
                var findGame = currentInstantiated.Find(x => x.GameTitle == serverGame);
                if ( findGame != null )
                {
                    findGame.isON = true;
                }
            }
            
            // Update Current Games
            currentGames.Clear();
            currentGames.AddRange(serverGameList);
            for (int i = 0; i < currentInstantiated.Count; i++)
            {
                savedGameLabelState[i] = currentInstantiated[i].isON;
            }
            // In this mode the full server list is stored as the allowed games.
            Cabinet.model.currentGamesAllowed.Value = currentGames;
        }
    }
    
    public void OnGameButtonClick(GameLabelOnOff target)
    {
        // Invert State
        var gameName = target.GameTitle;
        target.isON = !target.isON;

        // Update currentGames List
        if (target.isON && !currentGames.Contains(gameName))
        {
            currentGames.Add(gameName);
        }

        if (!target.isON && currentGames.Contains(gameName))
        {
            currentGames.Remove(gameName);
        }

        // Update State
        var targetIndex = currentInstantiated.IndexOf(target);
        // IndexOf relies on target being a label from this panel's grid, since savedGameLabelState
        // shares its indices.
        savedGameLabelState[targetIndex] = target.isON;
        Cabinet.model.currentGamesAllowed.Value = currentGames;
    }

    private void OnEnable()
    {
        var serverList = GameTerminal.Instance.serverGameList;

        if ( serverList == null || serverList.Count == 0 )
        {
            // With no server list, no labels are built and the stored toggle state is not applied.
            return;
        }
        
        // Set Grid Interactable
        var _state = customGameSelection.isON;
        // A provisional value: SetCustomGameSelection at the end of this method sets interactable
        // again from the stored toggle.
        gridCanvasGroup.interactable = !_state;
        
        // Set Grid Elements
        foreach (var gameName in serverList)
        {
            var game = Instantiate(prefab, grid);
            game.GameTitle = gameName;
            game.Button.onClick.AddListener(() => { OnGameButtonClick(game); });
            currentInstantiated.Add(game);
        }

        // Set Grid Save State
        savedGameLabelState.Clear();
        // The allowed list comes from the model, so a label is marked on only when its exact title
        // is in that list.
        currentGames = Cabinet.model.currentGamesAllowed.Value;
        foreach (var game in currentInstantiated)
        {
            if (currentGames.Contains(game.GameTitle))
            {
                game.isON = true;
            }
            else
            {
                game.isON = false;
            }

            savedGameLabelState.Add(game.isON);
        }
        
        SetCustomGameSelection(Cabinet.model.customGameSelectionCheck.Value);
    }

    private void OnDisable()
    {
        foreach (var game in currentInstantiated)
        {
            Destroy(game.gameObject);
        }

        // A fresh list is needed because OnEnable appends to it; savedGameLabelState is cleared in
        // OnEnable instead.
        currentInstantiated = new List<GameLabelOnOff>();
    }
}
