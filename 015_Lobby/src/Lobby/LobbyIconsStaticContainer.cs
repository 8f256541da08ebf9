/*
 * Shows a list of games in one of two fixed icon panels and hides the other. Lists of one or two
 * games go to the center panel and longer lists go to the general panel. SetGamesList stores the
 * game count, switches the two canvas groups and raises each panel's callback with its new state.
 * GetVisibleIcons uses that stored count to choose which panel to query, so it reflects the most
 * recent SetGamesList call. SetIconsIteractable changes both icon lists, whichever panel is shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lobby {
public sealed class LobbyIconsStaticContainer : LobbyIconsContainerBase
{
    /// <summary>
    /// Raised with the center panel's new enabled state on every SetGamesList call, including the
    /// empty-list case.
    /// </summary>
    public System.Action<bool> onCenterIconsGroupEnabled;
    public System.Action<bool> onGeneralIconsGroupsEnabled;

    /// <summary>
    /// A list of 1 or 2 games uses the center panel; 3 or more use the general panel.
    /// </summary>
    const int MAX_CENTER_PANEL_ICONS = 2;

    [SerializeField]
    List<LobbyGameIcon> centerIcons = new List<LobbyGameIcon>();

    public List<LobbyGameIcon> CenterIcons => centerIcons;

    [SerializeField]
    List<LobbyGameIcon> generalIcons = new List<LobbyGameIcon>();

    public List<LobbyGameIcon> GeneralIcons => generalIcons;

    [Header("Centralized panel references")]
    [SerializeField]
    CanvasGroup centerIconsGroup;
    [Header("General panel references")]
    [SerializeField]
    CanvasGroup generalIconsGroup;

    /// <summary>
    /// Count from the last SetGamesList call; GetVisibleIcons reads it to choose a panel, so it
    /// must match the panel actually shown.
    /// </summary>
    private int gameCount = 0;

    /// <summary>
    /// Alpha, interactable and blocksRaycasts change together, so a panel at alpha 0 also stops
    /// taking clicks.
    /// </summary>
    private void SetCanvasGroupEnabled(bool enabled, CanvasGroup target)
    {
        target.alpha = enabled ? 1 : 0;
        target.interactable = enabled;
        target.blocksRaycasts = enabled;
    }

    #region Game Management
    public override void SetGamesList(List<LobbyGameData> gameData)
    {
        // A null or empty list hides both panels and resets the count to 0.
        if (gameData is null || gameData.Count == 0)
        {
            SetCanvasGroupEnabled(false, centerIconsGroup);
            onCenterIconsGroupEnabled?.Invoke(false);
            SetCanvasGroupEnabled(false, generalIconsGroup);
            onGeneralIconsGroupsEnabled?.Invoke(false);
            gameCount = 0;
            return;
        }

        gameCount = gameData.Count;

        // Example: 2 games and 3 center icons fill icons 0 and 1 and deactivate icon 2.
        if (gameData.Count <= MAX_CENTER_PANEL_ICONS)
        {
            SetCanvasGroupEnabled(true, centerIconsGroup);
            onCenterIconsGroupEnabled?.Invoke(true);
            SetCanvasGroupEnabled(false, generalIconsGroup);
            onGeneralIconsGroupsEnabled?.Invoke(false);

            // Icons past the game count are deactivated, so games from an earlier, longer list do
            // not stay on screen.
            for (int i = 0; i < centerIcons.Count; i++)
            {
                if (i < gameData.Count)
                {
                    centerIcons[i].Setup(gameData[i]);
                    centerIcons[i].SetGameObjectActive(true);
                }
                else
                {
                    centerIcons[i].SetGameObjectActive(false);
                }
            }
        }
        else
        {
            SetCanvasGroupEnabled(false, centerIconsGroup);
            onCenterIconsGroupEnabled?.Invoke(false);
            SetCanvasGroupEnabled(true, generalIconsGroup);
            onGeneralIconsGroupsEnabled?.Invoke(true);

            // Example: 5 games and 8 general icons fill icons 0–4 and hide icons 5–7. With only 3
            // icons, games 3 and 4 get no icon.
            for (int i = 0; i < generalIcons.Count; i++)
            {
                if (i < gameData.Count)
                {
                    generalIcons[i].Setup(gameData[i]);
                    generalIcons[i].SetGameObjectActive(true);
                }
                else
                {
                    generalIcons[i].SetGameObjectActive(false);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Affects the icons of the hidden panel as well as the shown one.
    /// </summary>
    public override void SetIconsIteractable(bool value, bool affectAlpha = true)
    {
        for (int i = 0; i < centerIcons.Count; i++)
        {
            centerIcons[i].setInteractable(value, affectAlpha);
        }

        for (int i = 0; i < generalIcons.Count; i++)
        {
            generalIcons[i].setInteractable(value, affectAlpha);
        }
    }

    /// <summary>
    /// Returns the active, enabled icons whose IsVisible is true, or an empty list when the chosen
    /// panel's alpha is 0. With a count of 0 it checks the center panel, which SetGamesList has
    /// hidden, so the result is empty.
    /// </summary>
    public List<LobbyGameIcon> GetVisibleIcons()
    {
        if (gameCount <= MAX_CENTER_PANEL_ICONS)
        {
            if (centerIconsGroup.alpha == 0)
                return new List<LobbyGameIcon>();
            return centerIcons.Where(i => i.isActiveAndEnabled && i.IsVisible).ToList();
        }
        else
        {
            if (generalIconsGroup.alpha == 0)
                return new List<LobbyGameIcon>();
            return generalIcons.Where(i => i.isActiveAndEnabled && i.IsVisible).ToList();
        }
    }
}
}
