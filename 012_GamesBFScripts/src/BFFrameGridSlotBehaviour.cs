/*
 * Places a frame sprite at a grid slot: Setup stores the slot, moves to its position and activates
 * the object with the sprite hidden until SetVisible(true).
 */
using UnityEngine;

namespace Games.BF._Scripts
{
    public class BFFrameGridSlotBehaviour : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer frameSpriteRenderer;
        
        public BFGridSlotBase slotRef { get; private set; }

        public void Setup(BFGridSlotBase slotRef)
        {
            // A null slot keeps the previous reference and position.
            if (slotRef != null)
            {
                this.slotRef = slotRef;
                transform.position = slotRef.transform.position;
            }

            SetVisible(false);
            gameObject.SetActive(true);
        }

        public void SetVisible(bool visible)
        {
            // forceRenderingOff hides the sprite while the object stays active.
            frameSpriteRenderer.forceRenderingOff = !visible;
        }
    }
}
