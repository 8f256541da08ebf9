/*
 * A button whose hit area is its Collider2D rather than its image: Awake turns off the image's
 * raycast target and makes the collider a trigger. Interactable combines the interactable flag,
 * the autoplay rule and the collider's enabled state. Setting it drives the flag and the collider
 * together and forwards the value to slaveButton.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Games.BF._Scripts
{
    [RequireComponent(typeof(Collider2D))]
    public sealed class ImageButtonCustomCollider : ImageButton
    {
        private Collider2D coliller2D;
        protected override void Awake()
        {
            coliller2D = GetComponent<Collider2D>();
            base.Awake();
            img.raycastTarget = false;
            coliller2D.isTrigger = true;
        }

        public override bool Interactable
        {
            get
            {
                var isInteractable = interactable;
                if (disabledInAutoPlayMode)
                {
                    // With disabledInAutoPlayMode set and an AutoplayTerminal instance present, an
                    // active autoplay makes the button non-interactable; without an instance, the
                    // flag alone decides.
                    Singleton<AutoplayTerminal>.IfInstanceNotNull(autoplayTerminal => isInteractable = interactable && !autoplayTerminal.Active);
                }

                // Also check if the collider is enabled
                return isInteractable && coliller2D.enabled;
            }
            set
            {
                interactable = coliller2D.enabled = value;

                if (slaveButton != null)
                {
                    slaveButton.Interactable = value;
                }
            }
        }
    }
}
