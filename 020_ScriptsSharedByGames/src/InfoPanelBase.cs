using System;
using TMPro;
using UnityEngine;

/// <summary>
/// A bonus's info panel: the play count ("play of total" through playsDraftText), the total win
/// and the cash, each shown on its text.
/// </summary>
public class InfoPanelBase : MonoBehaviour
{
    [SerializeField] protected string playsDraftText = "{0}/{1}";
    [SerializeField] protected TMP_Text playsText;
    [SerializeField] protected TMP_Text totalWinText;
    [SerializeField] protected TMP_Text cashText;

    protected int currentPlay;
    protected int totalPlays;

    public event Action<string> OnPlaysValueChanged;

    public virtual void SetPlay(int currentPlay)
    {
        this.currentPlay = currentPlay;
        UpdatePlays();
    }

    public virtual void SetTotalPlays(int totalPlays)
    {
        this.totalPlays = totalPlays;
        UpdatePlays();
    }

    protected virtual void UpdatePlays()
    {
        playsText?.SetText(string.Format(playsDraftText, currentPlay, totalPlays));
    }

    public virtual void SetTotalWin(int totalWin)
    {
        totalWinText?.SetText(totalWin.FormatCash());
    }

    public virtual void SetCash(int cash)
    {
        cashText?.SetText(cash.FormatCash());
    }

    protected void InvokeOnPlaysValueChanged(string plays) => OnPlaysValueChanged?.Invoke(plays);
}
