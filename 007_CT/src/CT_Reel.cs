/*
 * Animates one reel strip. SpinCO scrolls it down while canLoop is true, wrapping back and
 * swapping in random blurred sprites each time it passes minY. It then drops the strip below maxY
 * and calls back. Callers choose the sprite set with SetBlurSprites and end the loop by passing
 * false to SetLoopStatus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CT
{
    public class CT_Reel : MonoBehaviour
    {
        [Header("General")]
        [SerializeField] private SpriteRenderer[] symbols;
        [SerializeField] private CT_Grid baseGrid;
        [SerializeField] private CT_FreeSpinGridController freeSpinGrid;
        
        [Header("Base Game Spin Setting")]
        [SerializeField, Tooltip("Last Set of Symbols Visible")] private Vector2 resetPosition;
        [SerializeField, Tooltip("First Set of Symbols Visible")] private float minY;
        [SerializeField, Tooltip("All Symbols Invisible and Below")] private float maxY;

        private Vector2 defaultPosition;
        private Coroutine reelSpinCoroutine;
        private bool canLoop;
        private Sprite[] blurSprites;
        private readonly WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

        void Start()
        {
            blurSprites = baseGrid.BlurSymbolSprites;
            defaultPosition = transform.localPosition;
            resetPosition.x = transform.localPosition.x;
            ChangeSymbolSprites();
        }
        
        /// <summary>
        /// Takes effect at the next wrap or ChangeSymbolSprites call.
        /// </summary>
        public void SetBlurSprites(bool isFreeSpin)
        {
            blurSprites = null;
            blurSprites = isFreeSpin ? freeSpinGrid.BlurSymbolSprites : baseGrid.BlurSymbolSprites;
        }

        public void SetLoopStatus(bool value)
        {
            canLoop = value;
        }

        public void StartSpining(float speed, float delay, System.Action onComplete = null)
        {
            // Only one spin runs per reel; a restart cancels the old spin without running its
            // callback.
            if (reelSpinCoroutine != null)
            {
                StopCoroutine(reelSpinCoroutine);
            }
            reelSpinCoroutine = StartCoroutine(SpinCO(speed, delay, () =>
            {
                transform.localPosition = new Vector3(defaultPosition.x, maxY);
                onComplete?.Invoke();
            }));
        }

        private IEnumerator SpinCO(float speed, float delay, System.Action onComplete = null)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            transform.localPosition = defaultPosition;
            Vector2 pos = transform.localPosition;
            
            // If canLoop is already false here, the strip skips looping and only drops out.
            while (canLoop)
            {
                pos.y -= speed * Time.deltaTime;

                if (pos.y <= minY)
                {
                    // The wrap keeps the overshoot: with minY -5, resetPosition.y 0 and pos.y
                    // -5.3, the strip lands at -0.3.
                    pos.y = resetPosition.y + (pos.y - minY);
                    ChangeSymbolSprites();
                }

                transform.localPosition = pos;
                yield return waitForEndOfFrame;
            }

            // Each drop-out step moves speed × 60 per unscaled second, so it ignores
            // Time.timeScale and treats speed as a per-1/60 s value, unlike the loop phase.
            while (transform.localPosition.y > maxY)
            {
                //FIX FOR LOGIC DEPENDENT ON FRAMERATE - X factor
                float val = speed * Time.unscaledDeltaTime * 60f;
                
                pos = transform.localPosition;
                pos.y -= val;
                transform.localPosition = pos;
                yield return waitForEndOfFrame;
            }

            // Snaps to maxY because the last step can overshoot it.
            transform.localPosition = new Vector2(transform.localPosition.x, maxY);
            onComplete?.Invoke();
        }


        private void ChangeSymbolSprites()
        {
            for (int i = 0; i < symbols.Length; i++)
            {
                // Integer Random.Range excludes its upper bound, so every index is valid for a
                // non-empty array.
                int index = UnityEngine.Random.Range(0, blurSprites.Length);
                symbols[i].sprite = blurSprites[index];
            }
        }
    }
}
