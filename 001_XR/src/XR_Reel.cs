/*
 * Scrolls a strip of sprite renderers downward to make a reel look as if it spins. While canLoop
 * is true, the strip moves down at speed units per second. Each time it passes minY it wraps back
 * near resetPosition.y and its sprites are picked again at random. After SetLoopStatus(false), it
 * keeps moving at a frame-rate-based speed until it reaches maxY and snaps there. If
 * SetLoopStatus(true) was not called first, the spin skips straight to that settling phase.
 */
using System;
using System.Collections;
using UnityEngine;

namespace XR
{
    public class XR_Reel : MonoBehaviour
    {
        [SerializeField]
        private Vector2 resetPosition;
        [SerializeField]
        private float minY;
        [SerializeField]
        private float maxY;
        [SerializeField]
        private SpriteRenderer[] symbols;
        [SerializeField]
        private Sprite[] sprites;

        private Vector2 defaultPosition;
        Coroutine reelSpinCoroutine;

        /// <summary>
        /// Polled every frame inside SpinCO, so flipping it to false ends the looping phase on the
        /// next frame.
        /// </summary>
        bool canLoop = false;
        public void SetLoopStatus(bool value)
        {
            canLoop = value;
        }
        private void Start()
        {
            ChangeSymbolSprites();
            defaultPosition = transform.localPosition;
            // Only the y of resetPosition is used when wrapping; x is copied so the stored
            // position matches the reel's column.
            resetPosition.x = transform.localPosition.x;
        }

        public void StartSpining(float speed, float delay, Action onComplete = null)
        {
            if (reelSpinCoroutine != null)
            {
                // A restart stops the earlier spin so two coroutines don't move the same
                // transform. The stopped spin's onComplete never runs.
                StopCoroutine(reelSpinCoroutine);
            }
            reelSpinCoroutine = StartCoroutine(SpinCO(speed, delay, () =>
            {
                // Snaps to maxY in the start column, using defaultPosition.x, before the caller's
                // callback runs.
                transform.localPosition = new Vector3(defaultPosition.x, maxY);
                onComplete?.Invoke();
            }));
        }

        private IEnumerator SpinCO(float speed, float delay, Action onComplete = null)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            transform.localPosition = defaultPosition;
            Vector2 pos = transform.localPosition;
            while (canLoop)
            {
                pos.y -= speed * Time.deltaTime;
                if (pos.y <= minY)
                {
                    // The overshoot below minY is carried over. For example, with minY -10, pos
                    // -12 and resetPosition.y 20, pos becomes 18.
                    pos.y = resetPosition.y + (pos.y - minY);

                    ChangeSymbolSprites();
                }
                transform.localPosition = pos;

                yield return waitForEndOfFrame;
            }

            // If the strip is already at or below maxY when looping stops, this phase is skipped
            // and it snaps straight to maxY.
            while (transform.localPosition.y > maxY)
            {
                // Uses unscaled time times 60, so at 60 fps it moves speed units per frame,
                // whatever Time.timeScale is.
                float distanceOffset = speed * Time.unscaledDeltaTime * 60f;
                pos = transform.localPosition;
                pos.y -= distanceOffset;

                transform.localPosition = pos;
                yield return waitForEndOfFrame;
            }

            transform.localPosition = new Vector2(transform.localPosition.x, maxY);
            onComplete?.Invoke();
        }

        void ChangeSymbolSprites()
        {
            for (int i = 0; i < symbols.Length; i++)
            {
                // The int overload excludes the upper bound, so any sprite index from 0 to
                // sprites.Length - 1 can be picked.
                int rand = UnityEngine.Random.Range(0, sprites.Length);
                symbols[i].sprite = sprites[rand];
            }
        }
        private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
    }
}
