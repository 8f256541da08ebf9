/*
 * Main button bar that adds a collector play button to the shared buttons list and toggles a
 * background overlay when the menu or Pix button is clicked.
 */
using ScriptsSharedByGames;
using UnityEngine;
using UnityEngine.UI;

namespace CT
{
    public class CT_ButtonBar : MainButtonBar
    {
        [Header("Game Mode")]
        [SerializeField]
        private GenericButton collectorPlayButton;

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

        protected override void OnMenuButtonClick()
        {
            // Menu and Pix clicks flip the same isMenuActive flag, so clicking menu and then Pix
            // turns the overlay on and then off again.
            isMenuActive = !isMenuActive;
            bgOverlayGO?.SetActive(isMenuActive);
            base.OnMenuButtonClick();
        }
        
        protected virtual void OnCollectorPlayAction()
        {
            logger.PLAYER_DEBUG(GameLogCategory.FREE_SPINS, "Processing OnPlayAction");
            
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
