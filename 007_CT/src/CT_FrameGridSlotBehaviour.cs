/*
 * Frame sprite placed on a grid slot, hidden or shown through forceRenderingOff while its object
 * stays active.
 */
using UnityEngine;

namespace CT
{
    public class CT_FrameGridSlotBehaviour : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer frameSpriteRenderer;
        
        public CT_GridSlotBase slotRef { get; private set; }

        public void Setup(CT_GridSlotBase slotRef)
        {
            // A null slot keeps the previous slot reference and position.
            if (slotRef != null)
            {
                this.slotRef = slotRef;
                this.transform.position = slotRef.transform.position;
            }
            
            SetVisible(false);
            gameObject.SetActive(true);
        }

        public void SetVisible(bool visible)
        {
            frameSpriteRenderer.forceRenderingOff = !visible;
        }
    }
}
