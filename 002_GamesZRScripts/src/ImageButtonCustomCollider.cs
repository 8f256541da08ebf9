/*
 * Image button whose hits come from a trigger Collider2D instead of the image's UI raycast. Its
 * interactability requires both the button flag and the collider being enabled.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    [RequireComponent(typeof(Collider2D))]
    public sealed class ImageButtonCustomCollider : ImageButton
    {
        private Collider2D coliller2D;
        protected override void Awake()
        {
            // The collider is cached before base.Awake runs, so the Interactable property has it
            // from the start.
            coliller2D = GetComponent<Collider2D>();
            base.Awake();
            this.img.raycastTarget = false;
            coliller2D.isTrigger = true;
        }

        public override bool Interactable
        {
            get
            {
                bool isInteractable = interactable;

                if (disabledInAutoPlayMode)
                {
                    Singleton<AutoplayTerminal>.IfInstanceNotNull(autoplayTerminal =>
                        isInteractable = interactable && !(autoplayTerminal.Active));
                }
                return isInteractable && coliller2D.enabled;
            }
            set
            {
                // Setting the value also enables or disables the collider, which keeps the
                // getter's collider check in line, and a slave button mirrors the same value.
                interactable = coliller2D.enabled = value;

                if (slaveButton != null)
                {
                    slaveButton.Interactable = value;
                }
            }
        }
    }
}
