/*
 * Writes status messages to one TextMeshPro field: a fixed greeting, a single line's win or a
 * total win, and it can also clear the field.
 */
using TMPro;
using UnityEngine;

namespace XR
{
    public class XR_LineInfo : MonoBehaviour
    {
        [SerializeField] TextMeshPro lineInfoText;

        const string GOOD_LUCK = "Boa Sorte!";
        const string LINE = "Linha: ";
        const string WIN = " Ganhos: ";
        const string TOTAL_WIN = "Ganho Total : ";
        const string WAYS_WIN = "Ganhos por Combinação : ";

        public void ShowGoodLuck()
        {
            lineInfoText.text = GOOD_LUCK;
        }

        public void ShowSingleLineText(int lineId, int lineWin)
        {
            lineInfoText.text = LINE + lineId.ToString() + WIN + PulltabsUtility.FormatCash(lineWin, false);
        }

        public void ShowTotalWin(int wayscount, string totalWin)
        {
            // Takes an already formatted total, unlike ShowWayWin, which formats an integer amount
            // itself.
            lineInfoText.text = TOTAL_WIN + totalWin;
        }

        public void ShowWayWin(int totalWayWin)
        {
            lineInfoText.text = TOTAL_WIN + PulltabsUtility.FormatCash(totalWayWin, false);
        }

        public void ClearLineText()
        {
            lineInfoText.text = string.Empty;
        }
    }
}
