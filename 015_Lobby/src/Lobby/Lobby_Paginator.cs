/*
 * Slides a grid of game icons sideways one page at a time and shows the previous and next buttons
 * only when a neighbouring page exists. RecalculatePages sets the page count and jumps to page 0.
 * MoveToPage restarts the slide and raises OnMoveToPageEvent, and the buttons are updated only
 * when a slide runs to its end.
 */
using System;
using System.Collections;
using QuavoVia.Easing;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace Lobby
{
	public class Lobby_Paginator : MonoBehaviour
	{
		[field: SerializeField] public GenericButton previousButton { get; private set; }
		[field: SerializeField] public GenericButton nextButtonButton { get; private set; }

		[SerializeField] private int iconsPerPage = 8;
		[SerializeField] private GridLayoutGroup gridLayout;
		[SerializeField] private RectTransform pageTransform;
		[SerializeField] private EaseStyle animationEaseStyle = EaseStyle.CircleEaseInOut;
		[SerializeField] private float transitionDuration = 0.75f;
		[SerializeField] private float buttonFadeDuration = 0.25f;

		public event Action<int> OnMoveToPageEvent;

		CanvasGroup previousButtonCanvasGroup;
		CanvasGroup nextButtonButtonCanvasGroup;
		private float pageWidth;
		private int pages;
		private int currentPageIndex;

		private Coroutine movePageRoutine;

		private void Awake()
		{
			nextButtonButton.onClick.AddListener(GoToNextPage);
			previousButton.onClick.AddListener(GoToPreviousPage);

			previousButtonCanvasGroup = previousButton.GetComponent<CanvasGroup>();
			nextButtonButtonCanvasGroup = nextButtonButton.GetComponent<CanvasGroup>();

			// Both buttons start hidden and unclickable until RecalculatePages decides which to
			// show.
			previousButtonCanvasGroup.alpha = 0;
			previousButtonCanvasGroup.interactable = false;
			previousButtonCanvasGroup.blocksRaycasts = false;
			nextButtonButtonCanvasGroup.alpha = 0;
			nextButtonButtonCanvasGroup.blocksRaycasts = false;
			nextButtonButtonCanvasGroup.interactable = false;
		}

		public void RecalculatePages(int pages)
		{
			// One page is taken as two grid cells wide.
			pageWidth = gridLayout.cellSize.x * 2;
			this.pages = pages;
			TurnButton(pages > 1, nextButtonButtonCanvasGroup);
			TurnButton(false, previousButtonCanvasGroup);

			MoveToPage(0);
		}

		private void TurnButton(bool on, CanvasGroup buttonCanvas)
		{
			if (on)
			{
				// A button only becomes clickable once its fade-in completes.
				buttonCanvas.FadeInCanvas(this, buttonFadeDuration, Interpolator.Get(EaseStyle.QuadEaseInOut), () => 
				{
					EnableButton(true, buttonCanvas);
				});
			}
			else
			{
				// Input is cut before the fade starts, so a fading button cannot be clicked.
				EnableButton(false, buttonCanvas);
				buttonCanvas.FadeToCanvas(this, buttonFadeDuration, 0.2f, Interpolator.Get(EaseStyle.QuadEaseInOut));
			}
		}

		private void EnableButton(bool enable, CanvasGroup buttonCanvas)
		{
			buttonCanvas.interactable = enable;
			buttonCanvas.blocksRaycasts = enable;
		}

		public void MoveToPage(int pageIndex)
		{
			// A new slide starts from the current anchored position, so it can interrupt a slide
			// in progress without a jump.
			if (movePageRoutine != null) { StopCoroutine(movePageRoutine);}
			movePageRoutine = StartCoroutine(MovePageRoutine(pageIndex));

			// Raised at once, before the slide has finished.
			OnMoveToPageEvent?.Invoke(pageIndex);
		}

		public void MoveToGamePage(int gameIndex)
		{
			// E.g. with 8 icons per page, game 17 gives 17 / 8 = 2.125, floored to page 2.
			int pageIndex = Mathf.FloorToInt(gameIndex / (float)iconsPerPage);
			MoveToPage(pageIndex);
		}

		IEnumerator MovePageRoutine(int pageIndex)
		{
			currentPageIndex = pageIndex;
			var currentPagePos = pageTransform.anchoredPosition;
			// LerpUnclamped keeps eased values outside 0..1, so the page can overshoot its target
			// x of -(pageIndex * pageWidth); e.g. a cell width of 300 puts page 2 at -1200.
			yield return CoroutineUtility.FloatRoutine(0, 1, transitionDuration, animationEaseStyle, (result) =>
			{
				pageTransform.anchoredPosition = 
					Vector2.LerpUnclamped(currentPagePos, new Vector2(-(pageIndex * pageWidth), currentPagePos.y), result.value);
			});
			// Reached only if no later MoveToPage replaced this slide.
			TurnButton(pageIndex > 0, previousButtonCanvasGroup);
			if (pages > 1) { TurnButton(pageIndex != pages -1, nextButtonButtonCanvasGroup); };

			movePageRoutine = null;
		}

		public void GoToNextPage()
		{
			// No wrapping: paging stops at the first and last page.
			if (currentPageIndex >= pages - 1) { return; }
			var pageIndex = ++currentPageIndex;
			MoveToPage(pageIndex);
		}

		public void GoToPreviousPage()
		{
			if (currentPageIndex <= 0) { return; }
			var pageIndex = --currentPageIndex;
			MoveToPage(pageIndex);
		}
	}
}
