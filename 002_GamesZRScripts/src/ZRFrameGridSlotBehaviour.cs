/*
 * Frame sprite that is placed on a grid slot and shown or hidden without deactivating its object.
 * Setup keeps the old reference and position when given null, then activates the object hidden;
 * SetVisible toggles only forceRenderingOff.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRFrameGridSlotBehaviour : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer frameSpriteRenderer;
        
        public ZRGridSlotBase slotRef {get; private set;}

        public void Setup(ZRGridSlotBase slotRef)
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
