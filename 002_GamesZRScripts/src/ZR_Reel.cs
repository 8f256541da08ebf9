/*
 * Moves a reel strip to give a spin effect. StartSpining (re)starts a coroutine that, after an
 * optional delay, scrolls the strip downward, wrapping it back above minY and randomizing its
 * sprites while looping is enabled. Once SetLoopStatus(false) is called, the strip runs down until
 * it reaches maxY and stops there.
 */
using System.Collections;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZR_Reel : MonoBehaviour
    {
        [SerializeField, Tooltip("Last Set of Symbols Visible")]
        private Vector2 resetPosition;

        [SerializeField, Tooltip("First Set of Symbols Visible")]
        private float minY;

        [SerializeField, Tooltip("All Symbols Invisible and Below")]
        private float maxY;

        [Header("Sprites")] [SerializeField] protected SpriteRenderer[] symbolSpriteRends;
        [SerializeField] protected Sprite[] sprites;

        public ZRGridSlot[] gridSlots;
        private Vector2 defaultPosition;
        private Coroutine reelSpinCoroutine;
        
        private readonly WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
        private bool canLoop;

        private void Start()
        {
            // Captured once at Start, so each spin restarts from the strip's scene position. Only
            // the y of resetPosition is used when wrapping, so its x is simply aligned to the
            // strip.
            defaultPosition = transform.localPosition;
            resetPosition.x = transform.localPosition.x;
        }

        public void SetLoopStatus(bool value)
        {
            canLoop = value;
        }

        public void StartSpining(float speed, float delay)
        {
            // Stopping the old routine first keeps exactly one spin routine per reel.
            if (reelSpinCoroutine != null)
            {
                StopCoroutine(reelSpinCoroutine);
            }

            reelSpinCoroutine = StartCoroutine(SpinCO(speed, delay));
        }

        private IEnumerator SpinCO(float speed, float delay)
        {
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }

            transform.localPosition = defaultPosition;

            var pos = (Vector2)transform.localPosition;

            while (canLoop)
            {
                // Moves by scaled frame time while looping. Example: speed 10 at a 0.02 s frame
                // moves 0.2 units.
                pos.y -= speed * Time.deltaTime;
                if (pos.y <= minY)
                {
                    // The overshoot is carried over so the motion stays smooth. Example: minY -5,
                    // resetPosition.y 0 and pos.y -5.3 give -0.3.
                    pos.y = resetPosition.y + (pos.y - minY);
                    ChangeSymbolSprites();
                }

                transform.localPosition = pos;

                yield return waitForEndOfFrame;
            }

            while (transform.localPosition.y > maxY)
            {
                // The run-out uses unscaled time multiplied by 60, so Time.timeScale does not slow
                // it.
                float step = (speed * Time.unscaledDeltaTime) * 60.0f;
                pos = transform.localPosition;
                pos.y -= step;
                
                transform.localPosition = pos;

                yield return waitForEndOfFrame;
            }

            // Snaps exactly to maxY, because the last step can overshoot it.
            transform.localPosition = new Vector2(transform.localPosition.x, maxY);
        }

        /// <summary>
        /// Also runnable from the component's context menu in the editor. Each renderer gets an
        /// independent random sprite, and Random.Range with int arguments excludes sprites.Length.
        /// </summary>
        [ContextMenu("Randomize Symbols")]
        private void ChangeSymbolSprites()
        {
            for (int i = 0; i < symbolSpriteRends.Length; i++)
            {
                int randomIndex = Random.Range(0, sprites.Length);
                symbolSpriteRends[i].sprite = sprites[randomIndex];
            }
        }
    }
}
