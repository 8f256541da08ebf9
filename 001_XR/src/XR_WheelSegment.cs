/*
 * Shows one wheel segment, storing its prize text and prize kind and showing or hiding its sprite.
 * GetValue reads back the current sprite and the displayed text.
 */
using TMPro;
using UnityEngine;
using static XR.XRWheelBonus;

namespace XR
{
	[System.Serializable]
	public enum WHEEL_SEGMENT_COLOUR
	{
		YELLOW,
		GREEN,
		BLUE,
		PURPLE,
		ORANGE,
		RED
	};

	public class XR_WheelSegment : MonoBehaviour
	{
		[SerializeField] private SpriteRenderer spriteRenderer;
		[SerializeField] private TextMeshPro valueText;
		private string prizeValue;

		public PRIZE_KIND Kind {get; private set;}

		public void SetValue(string value)
		{
			prizeValue = value;
			valueText.text = value;
		}

		public void SetKind(PRIZE_KIND value)
		{
			Kind = value;
		}

		public void SetVisual(Sprite visualSp)
		{
			spriteRenderer.enabled = true;
			spriteRenderer.sprite = visualSp;
		}

		public void DisableSpriteRenderer()
		{
			// The sprite is also cleared, so GetValue then returns a null sprite.
			spriteRenderer.enabled = false;
			spriteRenderer.sprite = null;
		}

		public (Sprite, string) GetValue()
		{
			return (spriteRenderer.sprite, valueText.text);
		}
	}
}
