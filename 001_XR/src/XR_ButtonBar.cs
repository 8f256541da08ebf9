/*
 * Extends the main button bar with a collector play button and a background overlay. The menu and
 * pix buttons both flip the one isMenuActive flag, and the overlay follows that flag.
 */
using UnityEngine;
using UnityEngine.UI;
using _Core._Scripts.Utility;

namespace XR
{
    public class XR_ButtonBar : MainButtonBar
    {
        [Header("Game Mode")]
        [SerializeField] private GenericButton collectorPlayButton;
        private bool isMenuActive=false;
        [Header("Overlay BG")]
        [SerializeField] private GameObject bgOverlayGO;
        protected override void Awake()
        {
            base.Awake();
            
            // Added to the base buttons list, so the base bar's handling of its buttons covers it
            // too.
            buttons.Add(collectorPlayButton);

        }

        protected override void OnMenuButtonClick()
        {
            isMenuActive=!isMenuActive;
            
            bgOverlayGO?.SetActive(isMenuActive);
            
            base.OnMenuButtonClick();
        }
        
        protected override void Start()
        {
            base.Start();

            collectorPlayButton?.onClick.AddListener(OnCollectorPlayAction);
            
        }
        
        /// <summary>
        /// Only logs and plays the button's sound; no play is started here.
        /// </summary>
        protected virtual void OnCollectorPlayAction()
        {
            logger.PLAYER_DEBUG(GameLogCategory.Buttons, "Processing OnPlayAction");
            collectorPlayButton?.GetComponent<WorldButtonBase>().PlaySfx();
        }
        
        public override void OnPixButtonClick()
        {
            isMenuActive=!isMenuActive;
            
            bgOverlayGO?.SetActive(isMenuActive);
            
            base.OnPixButtonClick();
        }
    }
}
