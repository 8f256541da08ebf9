/*
 * Moves a selection highlight through the lobby's visible game icons with one button and enters
 * the selected game with another. Icons come from the paginated container while it is active and
 * from the static one otherwise, and the list is fetched again on each call. Moving past the last
 * icon wraps to the first in a static lobby. In a paginated lobby it requests a page move and
 * blocks input until the container reports the page change, then selects near the end of the new
 * page.
 */
using System.Collections.Generic;
using Lobby;
using UnityEngine;

public class LobbyIconsButtonCycler : MonoBehaviour
{
    [SerializeField] LobbyIconsStaticContainer staticContainer;
    [SerializeField] LobbyIconsPaginatedContainer paginatedContainer;

    private List<LobbyGameIcon> icons;
    /// <summary>
    /// -1 means nothing is selected, and ConfirmSelection ignores input in that state.
    /// </summary>
    private int cycleIndex = -1;
    /// <summary>
    /// True from a page-move request until onPaginationEnded fires. Advancing and confirming do
    /// nothing meanwhile.
    /// </summary>
    private bool isPaginating;
    
    private bool isLobbyPaginated => paginatedContainer.isActiveAndEnabled;
    private List<LobbyGameIcon> staticIcons => staticContainer.GetVisibleIcons();
    private List<LobbyGameIcon> paginatedIcons => paginatedContainer.GetVisibleIcons();

    public System.Action OnRequestPaginationMoveLeft;

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so a destroyed cycler is no longer called
        // back.
        paginatedContainer.onPaginationEnded += OnContainerEndsPaginating;
    }

    private void OnDestroy()
    {
        paginatedContainer.onPaginationEnded -= OnContainerEndsPaginating;
    }

    public void AdvanceCyclerSelection()
    {
        if (isPaginating)
        {
            return;
        }
        
        icons = GetIconsList();
        
        if (icons.Count == 0)
        {
            return;
        }
                   
        GameTerminal.Instance.PlayBtnSound();
        cycleIndex++;

        // With 5 icons the index runs 0 to 4. The next press makes it 5, which either wraps to 0
        // or, when paginated, requests a page move and leaves the index at 5 until the page ends.
        if (cycleIndex > icons.Count - 1)
        {
            if (isLobbyPaginated)
            {
                OnRequestPaginationMoveLeft?.Invoke();
                isPaginating = true;
                return;
            }
            
            cycleIndex = 0;
        }

        SetSelectedIcon();
    }

    public void ConfirmSelection()
    {
        if (cycleIndex == -1)
        {
            return;
        }
        
        icons = GetIconsList();
        
        // Checks the index against the refreshed list, which may have shrunk since the selection
        // was made.
        if (!isPaginating && icons != null && icons.Count >= cycleIndex + 1)
        {
            icons[cycleIndex].EnterGame();
        }
    }
    
    public void ResetCycler()
    {
        icons = GetIconsList();
        
        foreach (LobbyGameIcon icon in icons)
        {
            icon.SetUnselected();
        }

        cycleIndex = -1;
    }

    private void OnContainerEndsPaginating()
    {
        icons = GetIconsList();

        // With 6 icons on the new page, this selects index 4.
        cycleIndex = icons.Count - 2; // -1 = Proper icon, -2 = Skip left arrow icon
        isPaginating = false;

        SetSelectedIcon();
    }

    private void SetSelectedIcon()
    {
        icons = GetIconsList();
        
        for (int index = 0; index < icons.Count; index++)
        {
            if (index == cycleIndex)
            {
                icons[index].SetSelected();
                continue;
            }
            
            icons[index].SetUnselected();
        }
    }

    private List<LobbyGameIcon> GetIconsList()
    {
        if (!isLobbyPaginated)
        {
            return staticIcons;
        }

        return paginatedIcons;
    }
}
