/*
 * Lists game recall records from Cabinet.eventLogs, 23 per page, and switches between the listing
 * view and the GameRecallDetails view. Activate subscribes to the details view's load failure so a
 * failed load returns to the listing, counts pages, loads page 1 and builds one entry row per
 * record; Disable removes that subscription. All page buttons go through changePage, which reloads
 * the records for the new page and rebuilds the rows.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using com.telbeno.cabinet;
using com.telbeno.cabinet.log;

public class GameRecallPanel : OperatorPanel
{
    [Header("References")]
    [SerializeField] private GameObject listingMode;
    [SerializeField] private Transform listHolder;

    public GameRecallDetails detailsMode;

    [Header("Prefabs")]
    [SerializeField] private GameObject headerPrefab;
    [SerializeField] private GameObject entryPrefab;

    [Header("Pagination")]
    [SerializeField] private TextMeshProUGUI pagesLabel;

    /// <summary>
    /// Set once InitGameRecall has run; changePage ignores every request before that.
    /// </summary>
    private bool loaded;
    private List<GameRecallLog> entries;

    private int maxPages = 1;
    /// <summary>
    /// One-based, unlike the record offset LoadCurrentPageEntries derives from it.
    /// </summary>
    private int currentPage = 1;

    private int LINES_PER_PAGE
    {
        get
        {
            return 23;
        }
    }

    public void EnableListing()
    {
        listingMode.gameObject.SetActive(true);
        DisableDetails();
    }

    private void DisableListing()
    {
        listingMode.gameObject.SetActive(false);
    }

    public void EnableDetails()
    {
        detailsMode.gameObject.SetActive(true);
        DisableListing();
    }

    private void DisableDetails()
    {
        detailsMode.gameObject.SetActive(false);
    }

    public override void Activate()
    {
        base.Activate();
        // Subscribed on every Activate and removed in Disable, so repeated activations leave a
        // single handler.
        detailsMode.onLoadFailedEvent += OnGameRecallDetailsLoadFailed;
        InitGameRecall();
        EnableListing();
        DisplayCurrentPage();
    }

    public override void Disable()
    {
        base.Disable();
        detailsMode.onLoadFailedEvent -= OnGameRecallDetailsLoadFailed;
    }

    private void OnGameRecallDetailsLoadFailed()
    {
        EnableListing();
    }

    private void ClearHolder()
    {
        foreach (Transform t in listHolder)
        {
            Destroy(t.gameObject);
        }
    }

    private void InitGameRecall()
    {
        currentPage = 1;
        // A floored division plus one: 50 records give floor(50 / 23) + 1 = 3 pages.
        maxPages = Mathf.FloorToInt((float)Cabinet.eventLogs.gameRecallLogCount() / (float)LINES_PER_PAGE) + 1;
        LoadCurrentPageEntries();
        loaded = true;
    }

    private void LoadCurrentPageEntries()
    {
        // Page 2 reads up to 23 records starting at offset (2 - 1) * 23 = 23.
        entries = new List<GameRecallLog>(Cabinet.eventLogs.getGameRecallLogs(LINES_PER_PAGE, (currentPage - 1) * LINES_PER_PAGE));
    }

    private void DisplayCurrentPage()
    {
        ClearHolder();

        Instantiate(headerPrefab, listHolder);

        for (var i = 0; i < entries.Count; i++)
        {
            var log = entries[i];

            var go = Instantiate(entryPrefab, listHolder);
            var entry = go.GetComponent<GameRecallEntry>();
            // Each entry gets the record, this panel and its row index on the page.
            entry.Load(log, this, i);
        }

        UpdatePagesLabel();
    }

    private void UpdatePagesLabel()
    {
        pagesLabel.text = currentPage.ToString() + "/" + maxPages.ToString();
    }

    public void changePage(int page)
    {
        // Out-of-range pages are dropped without the button sound, so Previous on page 1 and Next
        // on the last page do nothing.
        if (loaded && page >= 1 && page <= maxPages)
        {
            OperatorMenuScreen.playBtnSound();
            currentPage = page;
            LoadCurrentPageEntries();
            DisplayCurrentPage();
        }
    }

    public void OnPreviousClick()
    {
        changePage(currentPage - 1);
    }

    public void OnNextClick()
    {
        changePage(currentPage + 1);
    }

    public void OnFirstPageClick()
    {
        changePage(1);
    }

    public void OnLastPageClick()
    {
        changePage(maxPages);
    }
}
