/*
 * Puts a frame sprite over a grid slot's position and turns its rendering on or off without
 * deactivating the object. Setup keeps the earlier slot when given null, and leaves the frame
 * hidden but active.
 */
using UnityEngine;

namespace XR
{
    public class XR_FrameGridSlotBehaviour : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer frameSpriteRenderer;
        public XR_GridSlotBase slotRef { get; private set; }

        public void Setup(XR_GridSlotBase slotRef)
        {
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
            frameSpriteRenderer.forceRenderingOff = !visible;
        }
    }
}
