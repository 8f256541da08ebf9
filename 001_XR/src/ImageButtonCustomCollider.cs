/*
 * Sends an image button's hits through a required trigger Collider2D instead of the image. It also
 * makes the button's interactable state depend on whether that collider is enabled.
 */
using UnityEngine;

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
            bool isInteractable = interactable;
            if (disabledInAutoPlayMode)
            {
                Singleton<AutoplayTerminal>.IfInstanceNotNull((AutoplayTerminal autoplayTerminal) => 
                {
                    // When disabledInAutoPlayMode is set, an active autoplay terminal makes the
                    // button report that it is not interactable.
                    isInteractable = interactable && !autoplayTerminal.Active;
                });
            }

            return isInteractable && coliller2D.enabled;
        }

        set
        {
            // One assignment sets both the flag and the collider, so the getter's collider check
            // stays in step with it.
            interactable = coliller2D.enabled = value;
            if (slaveButton != null)
            {
                slaveButton.Interactable = value;
            }
        }
    }
}
