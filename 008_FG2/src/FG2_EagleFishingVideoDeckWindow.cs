/*
 * Mirrors the fish-spot pick bonus on the video deck. Each pick and clover button is slaved by
 * index to the bonus's own buttons when the window finishes opening. The bonus's events then drive
 * the window: waiting for a pick turns look-up off, shows the game sprite and enables volume,
 * while a skip or the move to the wheel turns look-up on and hides both. The prompt text and
 * header follow the bonus's prompt events, and EnablePicks and EnableClovers let other code gate
 * input.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace FG2
{
    public class FG2_EagleFishingVideoDeckWindow : GameVideoDeckWindowBase<FG2GameController, FG2_GameLayout, MainButtonBar>
    {
        [Header("Eagle Fishing")]
        [SerializeField] private ImageButton skipButton;
        [SerializeField] private ImageButton volumeButton;

        [SerializeField] private SpriteRenderer gameToSprite;

        [SerializeField] private List<ImageButton> picks;
        [SerializeField] private List<ImageButton> clovers;

        [SerializeField] private GameObject cloverHolder; 

        [SerializeField] private TMP_Text promptText;
        [SerializeField] private GameObject header;

        [SerializeField] FG2_PickPotBonus eagleFishing;

        public System.Action OnRequestTurnOnLookUp;
        public System.Action OnRequestTurnOffLookUp;

        protected override void Start()
        {
            base.Start();
            Initialize();
        }

        void Initialize()
        {
            // Subscribed once in Start, so the bonus must already be assigned in the inspector by
            // then.
            eagleFishing.OnWaitingPickEvent += WaitingForPick;
            eagleFishing.OnPickEvent += LookUpOnPick;
            eagleFishing.OnSkipEvent += LookUpAndHideVolume;
            eagleFishing.OnTransistionToWheel += LookUpAndHideVolume;
            eagleFishing.OnPromptUpdated += updatePrompt;
            eagleFishing.OnShowPrompt += ShowPrompt;
        }

        private void ShowPrompt(bool value)
        {
            header.gameObject.SetActive(value);
        }

        protected override void CloseImmediateInternal()
        {
            base.CloseImmediateInternal();
            // The sprite is hidden on both the immediate and the animated close so it never shows
            // over the next window.
            gameToSprite.enabled = false;
        }

        protected override void OnWindowCloseStart()
        {
            base.OnWindowCloseStart();
            gameToSprite.enabled = false;
        }

        protected override void OnWindowOpenEnd()
        {
            base.OnWindowOpenEnd();
            // Slaving happens on every opening, after the base open completes, so the buttons
            // always track the bonus's current buttons.
            SetupPicks();
            SetupClovers();

            // Clovers stay hidden until EnableClovers(true) shows the holder.
            cloverHolder.SetActive(false);
        }

        private void updatePrompt(string txt)
        {
            promptText.text = txt;
        }

        private void SetupPicks()
        {
            // Indexes FishSpots by position, so picks must not hold more entries than the bonus
            // has fish spots.
            for (int i = 0; i < picks.Count; i++)
            {
                var slaved = picks[i];
                var target = eagleFishing.FishSpots[i].SpriteButton;

                // Clearing listeners first stops repeated openings from stacking duplicate click
                // handlers on the same button.
                slaved.onClick.RemoveAllListeners();
                slaved.SetSlaveMode(target);
            }
        }

        private void SetupClovers()
        {
            for (int i = 0; i < clovers.Count; i++)
            {
                var slaved = clovers[i];
                var target = eagleFishing.CloverButtons[i];

                slaved.onClick.RemoveAllListeners();
                slaved.SetSlaveMode(target);
                // Clovers start interactable on each opening, even though their holder stays
                // hidden.
                slaved.Interactable = true;
            }
        }

        public void EnablePicks(bool state)
        {
            foreach (var pick in picks)
            {
                pick.Interactable = state;
            }
        }

        public void EnableClovers(bool state)
        {
            foreach (var pick in clovers)
            {
                pick.Interactable = state;
            }

            // Only showing is handled here; passing false disables the clovers but leaves the
            // holder as it is.
            if (state)
            {
                cloverHolder.SetActive(true);
            }
        }

        protected override void OnWindowOpenStart()
        {
            base.OnWindowOpenStart();
            volumeButton.Disabled = false;
        }

        /// <summary>
        /// Runs on skip and on the wheel transition, and is public so it can be called directly as
        /// well.
        /// </summary>
        public void LookUpAndHideVolume()
        {
            OnRequestTurnOnLookUp?.Invoke();
            volumeButton.Disabled = true;
            gameToSprite.enabled = false;
        }

        void WaitingForPick()
        {
            HideLookUp();
        }

        /// <summary>
        /// Reverses LookUpAndHideVolume, and it is the only path shown that makes the game sprite
        /// visible.
        /// </summary>
        public void HideLookUp()
        {
            OnRequestTurnOffLookUp?.Invoke();
            volumeButton.Disabled = false;
            gameToSprite.enabled = true;
        }

        void LookUpOnPick(FG2_PickPot spot)
        {
            
        }

        private void OnPlayCounterChanges(string plays)
        {
        }
    }
}
