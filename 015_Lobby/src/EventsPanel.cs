/*
 * Shows the cabinet's event logs in an operator panel, one log category at a time and at most 44
 * rows per page. Each side-menu button is paired by index with a filter action and a filter
 * subpanel. A click highlights the button, activates its subpanel and then runs the filter, which
 * sets selectedType and the page count. DisplayCurrentPage fetches rows for selectedType and
 * currentPage, and InnerDisplayCurrentPage rebuilds the row objects under holder and refreshes the
 * page label. Clicking a row writes its text into infoDisplay, while Activate and OnBackClick swap
 * this panel's side menu with the main one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using com.telbeno.cabinet;
using com.telbeno.cabinet.log;

public class EventsPanel : OperatorPanel {

    [SerializeField] private OperatorSideMenu mainSideMenu;
    [SerializeField] private OperatorSideMenu thisSideMenu;

    [Header("Vertical Side Menu Buttons - Assign in order")]
    public List<Button> buttons;
    /// <summary>
    /// Filter callbacks built in AddButtonsListeners in the same order as buttons; the button at
    /// index i runs the action at index i, so reordering either list changes which filter a button
    /// applies.
    /// </summary>
    private List<Action> buttonActions;
    [Header("Filter Subpanels - Assign in order")]
    public List<OperatorPanel> panels;

    [Header("Events:")]
    [SerializeField] private Transform holder;
    [SerializeField] private TextMeshProUGUI loading;
    private EventLog[] displayingEvents;

    /// <summary>
    /// Drives what DisplayCurrentPage fetches: it holds the LogType passed by a filter, BAH for the
    /// voucher audit view, or the cast value 0x10000 for the historical view.
    /// </summary>
    private EventLog.LogType selectedType;
    private EventLog[][] events = new EventLog[6][];

    [Header("Pagination")]
    [SerializeField] private Button pageLeft;
    [SerializeField] private Button pageRight;
    [SerializeField] private TextMeshProUGUI paginationLabel;
    private int LINES_PER_PAGE
    {
        get
        {
            return 44;
        }
    }

    /// <summary>
    /// Zero-based index of the page shown, while totalPages is a count, so the label shows
    /// currentPage + 1.
    /// </summary>
    private int currentPage;
    private int totalPages;

    [Header("Content display")]
    [SerializeField] private TextMeshProUGUI infoDisplay;
    private const string DEFAULT_DISPLAY_MESSAGE = "Click on any line to show detailed content";

    [Header("Prefabs")]
    [SerializeField] private GameObject logHeader;
    [SerializeField] private GameObject logLine;

    [Header("Prefabs (One Column)")]
    [SerializeField] private GameObject logHeaderOneColumn;
    [SerializeField] private GameObject logLineOneColumn;

    private void Awake()
    {
        AddButtonsListeners();
    }

    private void AddButtonsListeners()
    {
        buttonActions = new List<Action>() { OnSecurityFilter, OnCashFilter, OnBillValidatorFilter,
            OnTicketPrinterFilter, OnLogVoucherFilter, OnHardwareFilter, OnHistoricalFilter };
        for (var i = 0; i < buttons.Count; i++)
        {
            int iLambda = i;
            // iLambda copies the loop variable so each listener keeps its own index; the click
            // first highlights the button and opens its subpanel, then runs the matching filter.
            buttons[iLambda].onClick.AddListener(() => { OnMenuButtonClick(buttons[iLambda]); buttonActions[iLambda]?.Invoke(); });
        }
        pageLeft.onClick.AddListener(OnPageLeft);
        pageRight.onClick.AddListener(OnPageRight);
    }

    public void OnMenuButtonClick(Button btn)
    {
        OperatorMenuScreen.playBtnSound();
        SelectButton(btn);
        DisableAllPanels();
        infoDisplay.text = DEFAULT_DISPLAY_MESSAGE;

        var index = buttons.IndexOf(btn);
        // panels is looked up by the button's index, so it must be assigned in the same order as
        // buttons.
        panels[index].Activate();
    }

    private void SelectButton(Button btn)
    {
        UnselectAllButtons();
        btn.image.color = new Color(1f, 1f, 1f, 1f);
    }

    private void UnselectAllButtons()
    {
        foreach (var b in buttons)
        {
            b.image.color = new Color(1f, 1f, 1f, 0f);
        }
    }

    public void DisableAllPanels()
    {
        foreach (var p in panels)
        {
            p.Disable();
        }
    }

    private void ShowEventsMenu()
    {
        thisSideMenu.gameObject.SetActive(true);
        mainSideMenu.gameObject.SetActive(false);
    }

    public void OnBackClick()
    {
        OperatorMenuScreen.playBtnSound();
        thisSideMenu.Hide();
        // Hide is started first and the active-state swap is handed to InvokeAlternatives.Invoke
        // with 0.2f rather than done in the same step.
        InvokeAlternatives.Invoke(this, 0.2f, () =>
        {
            ShowMainMenu();
        }, true);
    }

    private void ShowMainMenu()
    {
        thisSideMenu.gameObject.SetActive(false);
        mainSideMenu.gameObject.SetActive(true);
    }

    public override void Activate()
    {
        base.Activate();
        // OnMenuButtonClick only highlights the first button and opens its subpanel without
        // running buttonActions, so the security filter is applied explicitly below.
        OnMenuButtonClick(buttons[0]);
        mainSideMenu.Hide();
        InvokeAlternatives.Invoke(this, 0.2f, () =>
        {
            ShowEventsMenu();
        }, true);
        OnSecurityFilter();
    }

    public override void Disable()
    {
        // Restores the main side menu and hides this one at once, with no Hide call or delayed
        // swap.
        mainSideMenu.gameObject.SetActive(true);
        thisSideMenu.gameObject.SetActive(false);
        base.Disable();
    }

    public void OnSecurityFilter()
    {
        SelectLogType(EventLog.LogType.SECURITY);
    }

    public void OnCashFilter()
    {
        SelectLogType(EventLog.LogType.DROPDOOR);
    }

    public void OnBillValidatorFilter()
    {
        SelectLogType(EventLog.LogType.GBA);
    }

    public void OnTicketPrinterFilter()
    {
        SelectLogType(EventLog.LogType.VOUCHER);
    }

    public void OnLogVoucherFilter()
    {
        SelectVoucherLog();
    }

    public void OnHardwareFilter()
    {
        SelectLogType(EventLog.LogType.HARDWARE);
    }

    public void OnHistoricalFilter()
    {
        SelectHistoricalLog();
    }

    private void SelectLogType(EventLog.LogType type)
    {
        loading.gameObject.SetActive(true);

        selectedType = type;
        int selectedTypeCount = Cabinet.eventLogs.eventLogsCountForType(selectedType);

        // A floored division plus one: 100 security entries give floor(100 / 44) + 1 = 3 pages.
        totalPages = Mathf.FloorToInt((float)selectedTypeCount / (float)LINES_PER_PAGE) + 1;
        currentPage = 0;

        DisplayCurrentPage();
    }

    private void SelectVoucherLog()
    {
        loading.gameObject.SetActive(true);

        selectedType = EventLog.LogType.BAH;

        // The voucher audit list is shown whole on one page, with no slicing by LINES_PER_PAGE.
        totalPages = 1;
        currentPage = 0;


        var logs = Cabinet.eventLogs.listVoucherAuditLogs();
        InnerDisplayCurrentPage(logs);
    }

    EventLog[] historicalLogs;
    private void SelectHistoricalLog()
    {
        loading.gameObject.SetActive(true);

        // This value marks the historical view; DisplayCurrentPage and InnerDisplayCurrentPage
        // both compare against it.
        selectedType = (EventLog.LogType)0x10000;
        
        var lines = LogHelper.readHistoricalLog();

        historicalLogs = new EventLog[lines.Count];
        
        for (var i = 0; i < lines.Count; i++)
        {
            // Reverses the order: lines a, b, c are stored as c, b, a, so the last line read is
            // shown first.
            var idx = (lines.Count - 1) - i;
            historicalLogs[idx] = new EventLog();
            historicalLogs[idx].message = lines[i];
            historicalLogs[idx].type = selectedType;
        }

        // The text now lives in historicalLogs, so the list read from LogHelper is emptied.
        lines.Clear();

        totalPages = Mathf.FloorToInt((float)historicalLogs.Length / (float)LINES_PER_PAGE) + 1;
        currentPage = 0;

        DisplayCurrentPage();
    }

    private void ClearHolder()
    {
        foreach (Transform t in holder)
        {
            Destroy(t.gameObject);
        }
    }

    private void DisplayCurrentPage()
    {
        // Historical pages are sliced from the in-memory historicalLogs array, the voucher view
        // re-reads its whole list whatever currentPage is, and other types are read with a
        // page-sized offset, so page index 2 starts at 88.
        var logs = selectedType == (EventLog.LogType)0x10000 ?
            Cabinet.eventLogs.getEventLogs(historicalLogs, LINES_PER_PAGE, currentPage * LINES_PER_PAGE, false) :
            selectedType == EventLog.LogType.BAH ?
            Cabinet.eventLogs.listVoucherAuditLogs() :
            Cabinet.eventLogs.getEventLogs(selectedType, LINES_PER_PAGE, currentPage * LINES_PER_PAGE, false);
        InnerDisplayCurrentPage(logs);
    }

    private void InnerDisplayCurrentPage(EventLog[] logs)
    {
        displayingEvents = logs;

        ClearHolder();
        // idx is 1 for every view except the historical one, which selects the one-column header
        // and line prefabs.
        int idx = (int)selectedType != 0x10000 ? 1 : 0;
        
        var logHeaderPrefab = idx > 0 ? logHeader : logHeaderOneColumn;
        var logLinePrefab = idx > 0 ? logLine : logLineOneColumn;
        Instantiate(logHeaderPrefab, holder);

        for (var i = 0; i < displayingEvents.Length; i++)
        {
            var evt = displayingEvents[i];

            var gameObj = Instantiate(logLinePrefab, holder);
            var lineScript = gameObj.GetComponent<LogLine>();
            // Each row forwards the text from its click to UpdateInfoDisplay.
            lineScript.onButtonClickEvent += UpdateInfoDisplay;
            lineScript.LoadWithEventLog(evt);
            // i % 2 alternates 0 and 1, striping consecutive rows.
            lineScript.SetLineColorType(i % 2);
        }

        loading.gameObject.SetActive(false);
        UpdatePaginationLabel();
    }

    private void UpdateInfoDisplay(string message)
    {
        infoDisplay.text = message;
    }

    public void OnFirstPage()
    {
        OperatorMenuScreen.playBtnSound();
        currentPage = 0;
        DisplayCurrentPage();
    }

    public void OnLastPage()
    {
        OperatorMenuScreen.playBtnSound();
        // Mathf.Max keeps the index at 0 if totalPages is still 0, as it is before any filter has
        // run.
        currentPage = Mathf.Max(0, totalPages - 1);
        DisplayCurrentPage();
    }

    public void OnPageLeft()
    {
        OperatorMenuScreen.playBtnSound();
        // At page 0 the index stays put, but the page is still reloaded.
        if (currentPage - 1 >= 0) currentPage--;
        DisplayCurrentPage();
    }

    public void OnPageRight()
    {
        OperatorMenuScreen.playBtnSound();
        // Advances only while a next page exists: with 3 pages, index 1 moves to 2 since 3 <= 3,
        // while index 2 stays because 4 > 3.
        if (currentPage + 2 <= totalPages) currentPage++;
        DisplayCurrentPage();
    }

    public void UpdatePaginationLabel()
    {
        paginationLabel.text = (currentPage + 1).ToString() + " / " + totalPages.ToString();
    }
}
