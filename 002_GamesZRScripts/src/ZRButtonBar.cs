/*
 * Extends the main button bar with a collector play button, a win text readout and a background
 * overlay. Awake adds the collector button to the shared buttons list, and Start then wires its
 * click to a sound effect. The menu and Pix handlers share one toggle flag that shows or hides the
 * overlay before the base handling runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Games.ZR._Scripts
{
    public class ZRButtonBar : MainButtonBar
    {

        [SerializeField] private GenericButton collectorPlayButton;
        [SerializeField] private TextMeshProUGUI winText;

        [Header("Overlay BG")]
        [SerializeField] private GameObject bgOverlayGO;

        private bool isMenuActive;

        protected override void Awake()
        {
            base.Awake();
            buttons.Add(collectorPlayButton);
        }

        protected override void Start()
        {
            base.Start();
            collectorPlayButton?.onClick.AddListener(OnCollectorPlayAction);
        }

        protected virtual void OnCollectorPlayAction()
        {
            logger.PLAYER_DEBUG(GameLogCategory.SOUND, "Processing OnPlayAction");
            collectorPlayButton?.GetComponent<WorldButtonBase>().PlaySfx();
        }

        public void SetWinTextOnBangUp(int value)
        {
            if (!winText.gameObject.activeInHierarchy || !winText.gameObject.activeSelf)
            {
                winText.gameObject.SetActive(true);
            }

            winText.text = PulltabsUtility.FormatCash(value, false);
        }

        protected override void OnMenuButtonClick()
        {
            // The menu and Pix handlers flip the same flag, so the overlay is shown after an odd
            // number of presses across both and hidden after an even number.
            isMenuActive = !isMenuActive;

            if (bgOverlayGO != null)
            {
                bgOverlayGO.SetActive(isMenuActive);
            }
            base.OnMenuButtonClick();
        }

        public override void OnPixButtonClick()
        {
            isMenuActive = !isMenuActive;

            if (bgOverlayGO != null)
            {
                bgOverlayGO.SetActive(isMenuActive);
            }
            base.OnPixButtonClick();
        }

        
    }
}
