/*
 * Writes status lines for the win display into one TextMeshPro text: a good-luck message, a single
 * line's win, a total win given as text or as an integer, and an empty text to clear it.
 */
using TMPro;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZR_LineInfo : MonoBehaviour
    {
        [SerializeField] private TextMeshPro lineInfoText;
        private const string GOOD_LUCK = "Boa Sorte!";
        private const string LINE = "Linha: ";
        private const string WIN = " Ganhos: ";
        private const string TOTAL_WIN = "Ganho Total : ";
        private const string WAYS_WIN= "Ganhos por Combinação : ";

        public void ShowGoodLuck()
        {
            lineInfoText.text = GOOD_LUCK;
        }

        public void ShowSingleLineText(int lineId, int lineWin)
        {
             // Example: lineId 3 gives "Linha: 3 Ganhos: " followed by the cash string that
             // PulltabsUtility.FormatCash makes from lineWin.
             lineInfoText.text = LINE + lineId + WIN + PulltabsUtility.FormatCash(lineWin);

        }

        public void ShowTotalWin(int wayscount, string totalWin)
        {
            // totalWin arrives already formatted; ShowWayWin formats its integer itself.
            lineInfoText.text = TOTAL_WIN+ totalWin;
        }
        
        public void ShowWayWin(int totalWayWin)
        {
            lineInfoText.text = TOTAL_WIN + PulltabsUtility.FormatCash(totalWayWin);
        }

        public void ClearLineText()
        {
            lineInfoText.text = string.Empty;
        }
    }
}
