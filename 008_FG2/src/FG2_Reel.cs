/*
 * Scrolls a reel downward while canLoop is true, wrapping it back up and reshuffling its symbol
 * sprites. Once canLoop is false, it keeps descending until it settles at maxY and then calls the
 * completion callback. SetLoopStatus(true) must come before StartSpining, or the reel goes
 * straight to settling.
 */
using System.Collections;
using UnityEngine;

namespace FG2
{
	public class FG2_Reel : MonoBehaviour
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

		private Coroutine reelSpinCoroutine;

		private WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();

		private bool canLoop;

		public void SetLoopStatus(bool value)
		{
			canLoop = value;
		}

		private void Start()
		{
			ChangeSymbolSprites();
			defaultPosition = base.transform.localPosition;
			// Only the y of resetPosition is used for wrapping, and x follows the placed reel.
			resetPosition.x = base.transform.localPosition.x;
		}

		public void StartSpining(float speed, float delay, System.Action onComplete = null)
		{
			// A new spin cancels the previous one, and the previous callback is dropped.
			if (reelSpinCoroutine != null)
			{
				StopCoroutine(reelSpinCoroutine);
			}
			reelSpinCoroutine = StartCoroutine(SpinCO(speed, delay, delegate
			{
				// Snaps to the final position before the caller's callback runs.
				base.transform.localPosition = new Vector3(defaultPosition.x, maxY);
				onComplete?.Invoke();
			}));
		}

		private IEnumerator SpinCO(float speed, float delay, System.Action onComplete = null)
		{
			if (delay > 0f)
			{
				yield return new WaitForSeconds(delay);
			}
			base.transform.localPosition = defaultPosition;
			Vector2 target = base.transform.localPosition;
			while (canLoop)
			{
				target.y -= speed * Time.deltaTime;
				if (target.y <= minY)
				{
					// Carries the overshoot past minY. With minY -5, reset y 5 and y at -5.2, the
					// reel wraps to 4.8.
					target.y = resetPosition.y + (target.y - minY);
					ChangeSymbolSprites();
				}
				base.transform.localPosition = target;
				yield return waitForEndOfFrame;
			}
			// If the reel is already at or below maxY, this loop does not run and the reel snaps
			// to maxY.
			while (base.transform.localPosition.y > maxY)
			{
				// This step uses unscaled time times 60, unlike the scaled step in the loop above.
				float num = speed * Time.unscaledDeltaTime * 60f;
				target = base.transform.localPosition;
				target.y -= num;
				base.transform.localPosition = target;
				yield return waitForEndOfFrame;
			}
			base.transform.localPosition = new Vector2(base.transform.localPosition.x, maxY);
			onComplete?.Invoke();
		}

		private void ChangeSymbolSprites()
		{
			for (int i = 0; i < symbols.Length; i++)
			{
				// Each symbol picks a random sprite; repeats are possible.
				int idx = Random.Range(0, sprites.Length);
				symbols[i].sprite = sprites[idx];
			}
		}
	}
}
