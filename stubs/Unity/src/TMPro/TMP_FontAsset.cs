// Stands in for the engine's TextMeshPro package: font assets and the text members the slot games call; nothing is drawn, the values are kept.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }

    public partial class TMP_Text
    {
        public TMP_FontAsset font { get; set; }

        public float fontSizeMax { get; set; }

        /// <summary>
        /// The text's own material, made on first use.
        /// </summary>
        public Material fontMaterial
        {
            get => ownMaterial ?? (ownMaterial = new Material());
            set => ownMaterial = value;
        }

        private Material ownMaterial;

        public RectTransform rectTransform => GetComponent<RectTransform>();

        public void ForceMeshUpdate()
        {
        }
    }

    public partial class TextMeshPro
    {
        public int sortingOrder { get; set; }
    }
}
