/*
 * Extends the main button bar with a collector play button and a background overlay that appears
 * while the menu or pix panel is open. The menu handler and the pix handler both flip one shared
 * flag before calling the base, so the overlay follows whichever toggle came last.
 */
using UnityEngine;

namespace Games.BF._Scripts
{
    /// <summary>
    /// Collector button bar implementation.
    /// Handles collector play functionality and Overlay background management.
    /// </summary>
    public class BFButtonBar : MainButtonBar
    {
        [SerializeField] private GenericButton collectorPlayButton; // Collector Button 
        [Header("Overlay BG")]
        [SerializeField] private GameObject bgOverlayGO; // Overlay BG 
        /// <summary>
        /// Shared by both handlers and starts false, so the first press of either one shows the
        /// overlay and a press of the other one then hides it.
        /// </summary>
        bool isMenuActive;

        protected override void Awake()
        {
            base.Awake();
            // Added after base.Awake has run, so the collector button is part of the inherited
            // buttons list.
            buttons.Add(collectorPlayButton);
        }

        protected override void Start()
        {
            base.Start();
            collectorPlayButton?.onClick.AddListener(OnCollectorPlayAction);
        }
        protected override void OnMenuButtonClick()
        {
            isMenuActive = !isMenuActive;
            bgOverlayGO?.SetActive(isMenuActive);
            base.OnMenuButtonClick();
        }
        /// <summary>
        /// Logs the input and plays the button's sound effect, and does nothing more; subclasses
        /// can override it to add play behaviour.
        /// </summary>
        protected virtual void OnCollectorPlayAction()
        {
            logger.PLAYER_DEBUG(GameLogCategory.INPUT, "Processing OnPlayAction");
            collectorPlayButton?.GetComponent<WorldButtonBase>().PlaySfx();
        }
        public override void OnPixButtonClick()
        {
            isMenuActive = !isMenuActive;
            bgOverlayGO?.SetActive(isMenuActive);
            base.OnPixButtonClick();
        }
    }
}
