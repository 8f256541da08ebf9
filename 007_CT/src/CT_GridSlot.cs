/*
 * Grid slot view that adds a prize label, a jackpot type, darkening for hold-and-respin and
 * collector states, and fades on top of the base slot. ShowPrize stores the slot's prize and shows
 * it as cash. Focus, highlight and hold-and-respin calls switch the sprite and the label between
 * white and darkenColor. Awake records the slot's starting scale, and ResetAnimation restores it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace CT
{
	public class CT_GridSlot : CT_GridSlotBase
	{
		public int    SlotPrize { get { return prize; } }
		public SymbolType JackpotType { get { return jackpotType; } }

		[SerializeField] private      TextMeshPro prizeValue;
		private      Vector3     defaultGridSlotScale;
		private      Vector3     defaultGridSlotPosition;
		/// <summary>
		/// Last value passed to ShowPrize, including zero or negative values.
		/// </summary>
		private      int         prize;
		private      SymbolType jackpotType;
		public Vector3 PrizeTextPosition {
			get {
				return prizeValue.transform.position;
			}
		}
		/// <summary>
		/// Has no setter call in this class, so it stays false unless something else assigns it.
		/// </summary>
		public bool IsSticky { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			defaultGridSlotScale = transform.localScale;
			// Captured once, so ResetAnimation can undo scale changes made by animations.
			defaultGridSlotPosition = transform.localPosition;
		}

		public void SetJackpot(SymbolType type)
		{
			jackpotType = type;
		}

		public override void Appear(bool immediate = false)
		{
			base.Appear(immediate);
			// The symbol renderer is turned on after the base appear has run.
			SlotSymbol.renderEnabled = true;
		}

		public override void AppearRaw()
		{
			base.AppearRaw();
			SlotSymbol.renderEnabled = true;
		}

		public void SetSlotColor(Color darkenedColorInCollector)
		{
			SpriteRenderer.color = darkenedColorInCollector;
		}

		public void HighlightSlot(int value)
		{
			ShowPrize(value);
			// Non-positive values hide the label but leave the sprite color unchanged.
			if (value > 0)
			{
				SetSlotColor(Color.white);
			}
		}

		public void SetPrizeTextMask(bool enabled)
		{
			// The material is changed, then assigned back so the label picks up the stencil
			// change. The two branches write different stencil reference and comparison values.
			Material fontMaterialInstance = prizeValue.fontMaterial;
			if (enabled)
			{
				fontMaterialInstance.SetInt("_Stencil", 1);
				fontMaterialInstance.SetInt("_StencilComp", 3);
			}
			else
			{
				fontMaterialInstance.SetInt("_Stencil", 8);
				fontMaterialInstance.SetInt("_StencilComp", 8);
			}
			prizeValue.fontMaterial = fontMaterialInstance;
		}

		public void ShowPrize(int value)
		{
			this.prize = value;
			// Values of zero or less hide the label instead of showing an empty prize.
			if (value > 0)
			{
				prizeValue.gameObject.SetActive(true);
				prizeValue.text = PulltabsUtility.FormatCash(value, false);
			}
			else
			{
				prizeValue.gameObject.SetActive(false);
			}
		}

		public void ShowSpinForFreeSpinBonus(int value)
		{
			// Shows a plain count rather than cash and leaves the stored prize untouched.
			if (value > 0)
			{
				prizeValue.gameObject.SetActive(true);
				prizeValue.text = value.ToString();
			}
			else
			{
				prizeValue.gameObject.SetActive(false);
			}
		}

		public override void SetSortingOrder(int sortingOrder)
		{
			base.SetSortingOrder(sortingOrder);
			// Kept two orders above the slot so the label draws over the symbol.
			prizeValue.sortingOrder = sortingOrder + 2;
		}

		public void AppearForHnR(bool setDark)
		{
			Appear(false);
			this.SetSlotColor(setDark ? darkenColor : Color.white);
		}

		public void HideForHnR()
		{
			Hide();
			SetSlotColor(this.darkenColor);
		}

		public void FadeOut(float time)
		{
			Color color = SpriteRenderer.color;
			// The tween animates a local copy of the alpha and writes the whole color back on each
			// update with cubic easing.
			DOTween.To(() => color.a, x => color.a = x, 0, time).OnUpdate(() => SpriteRenderer.color = color).SetEase(Ease.InOutCubic);
		}

		private IEnumerator StartFadeOut()
		{
			// Lowers alpha by the frame time each frame, so a fully opaque sprite fades in about
			// one second. Alpha is clamped at 0 so the loop ends.
			while (SpriteRenderer.color.a > 0)
			{
				Color color = SpriteRenderer.color;
				color.a -= Time.deltaTime;
				if (color.a < 0)
				{
					color.a = 0;
				}
				SpriteRenderer.color = color;
				yield return null;
			}
		}
		
		public override void Expect()
		{
			base.Expect();
			// The slot stays focused both while expecting and after StopExpect.
			this.SetFocused(true, true);
		}

		public void StopExpect()
		{
			this.GetSlotSymbol<CT_GridSlotSymbol>().StopExpect();
			this.SetFocused(true, true);
		}

		public void PlayIdleBreaker()
		{
			CT_GridSlotSymbol symbol = this.GetSlotSymbol<CT_GridSlotSymbol>();
			// The animation is reset first so the idle breaker starts from a clean state.
			symbol.ResetAnimation();
			symbol.PlayIdleBreaker();
		}

		public bool SymbolHasIdleAnimationBreaker()
		{
			CT_GridSlotSymbol symbol = this.GetSlotSymbol<CT_GridSlotSymbol>();
			return symbol.HasIdleBreakerAnimation();
		}

		/// <summary>
		/// An explicit cast throws if the symbol is another type; ?. skips the call when there is
		/// no symbol.
		/// </summary>
		public virtual void Collect()
		{
			((CT_GridSlotSymbol)SlotSymbol)?.Collect();
		}

		public override void ResetAnimation()
		{
			base.ResetAnimation();
			transform.localScale = defaultGridSlotScale;
		}

		public override void SetFocused(bool value, bool useTransition = true)
		{
			base.SetFocused(value, useTransition);
			prizeValue.color = value ? Color.white : darkenColor;
		}
	}
}
