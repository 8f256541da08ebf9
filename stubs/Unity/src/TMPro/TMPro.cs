// Stands in for the engine's TextMeshPro package: texts keep their string; nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public partial class TMP_Text : Graphic
    {
        public string text { get; set; }

        public void SetText(string value)
        {
            text = value;
        }
    }

    public partial class TextMeshProUGUI : TMP_Text
    {
    }

    public partial class TextMeshPro : TMP_Text
    {
    }
}
