using System;
using com.telbeno.cabinet.log;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One event log's row in the operator menu's events panel: its date, code and message; a click
/// hands the whole line on to be shown in detail.
/// </summary>
public class LogLine : MonoBehaviour
{
    public event Action<string> onButtonClickEvent;

    [SerializeField] private TextMeshProUGUI dateText;
    [SerializeField] private TextMeshProUGUI codeText;
    [SerializeField] private TextMeshProUGUI messageText;
    [SerializeField] private Image background;
    [SerializeField] private Button button;
    [SerializeField] private Color[] lineColors = { new Color(1f, 1f, 1f, 0.1f), new Color(1f, 1f, 1f, 0f) };

    public EventLog eventLog;

    private void Awake()
    {
        if (button != null)
            button.onClick.AddListener(OnClick);
    }

    public void LoadWithEventLog(EventLog log)
    {
        eventLog = log;
        if (dateText != null) dateText.text = log.loggedDate.ToString("yyyy-MM-dd HH:mm:ss");
        // Historical lines carry only a message.
        if (codeText != null) codeText.text = log.type == (EventLog.LogType)0x10000 ? "" : log.code.ToString();
        if (messageText != null) messageText.text = log.message;
    }

    public void SetLineColorType(int type)
    {
        if (background != null && lineColors.Length > 0)
            background.color = lineColors[type % lineColors.Length];
    }

    public void OnClick()
    {
        onButtonClickEvent?.Invoke(eventLog.getSimpleLineLog());
    }
}
