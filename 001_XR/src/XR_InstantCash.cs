using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Core._Scripts.Utility;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace XR
{
    public class XR_InstantCash : XR_BonusBase
    {
        [SerializeField] private XR_InfoPanel infoPanel;
        /// <summary>
        /// Shares its index with spinningWheels and prizeCollectingZap, so all three lists need
        /// matching order and at least the same length.
        /// </summary>
        [SerializeField] private List<TMP_Text> prizeTextFields;
        [SerializeField] private List<Animator> spinningWheels;
        [SerializeField] private List<GameObject> prizeCollectingZap;

        [SerializeField] private TMP_Text totalPrizeText;
        [SerializeField] private Transform totalPrizeShadeText;

        [SerializeField] private GameObject spinningVfx;
        [SerializeField] private GameObject boosterActivatedMsg;

        [SerializeField] private Material prizeTextMaterial;
        [SerializeField] private Material boosterTextMaterial;

        [SerializeField] private CustomAudioClip CoinSpinLandSfx;
        [SerializeField] private CustomAudioClip CashCoinWinSfx;
        [SerializeField] private CustomAudioClip CoinCollectionSfx;
        [SerializeField] private CustomAudioClip BoosterWinSfx;
        [SerializeField] private Animator FeatureAnim;


        /// <summary>
        /// Matched by position to gameController.Grid.Slots, so the grid needs at least this many
        /// slots.
        /// </summary>
        [SerializeField] private List<SpriteRenderer> dummyGridSymbols;

        /// <summary>
        /// Copies the sprites so the bonus scene shows the current grid, skipping slots that are
        /// not XR_GridSlot or have no renderer. It then blanks every text and hides the wheels,
        /// spin effect and zaps.
        /// </summary>
        public override void Setup()
        {
            MonoBehaviour.print("Instant Cash Setup");
            base.Setup();
            for (int i = 0; i < dummyGridSymbols.Count; i++)
            {
                var xrSlot = gameController.Grid.Slots[i] as XR_GridSlot;
                if (xrSlot != null && xrSlot.SpriteRenderer != null)
                {
                    dummyGridSymbols[i].sprite = xrSlot.SpriteRenderer.sprite;
                }
            }


            totalPrizeText.text = string.Empty;
            prizeTextFields.ForEach((field) => field.text = string.Empty);
            spinningWheels.ForEach((wheel) => wheel.gameObject.SetActive(false));
            spinningVfx.SetActive(false);
            prizeCollectingZap.ForEach((zap) => zap.SetActive(false));
        }

        protected override IEnumerator MainRoutine()
        {
            for (int i = 0; i < dummyGridSymbols.Count; i++)
            {
                var xrSlot = gameController.Grid.Slots[i] as XR_GridSlot;
                if (xrSlot != null && xrSlot.SpriteRenderer != null)
                {
                    dummyGridSymbols[i].sprite = xrSlot.SpriteRenderer.sprite;
                }
            }
            // Releases the hardware context taken in TransitionInRoutineInternal, before the
            // animations begin.
            GameTerminal.Instance.hardwareControl.contextExit(com.telbeno.cabinet.context.ControlContext.XR_INS_CASH);

            var prizes = m_GridData.currentTicket.play.prizes;
            // A missing multiplier counts as 1, which turns off the booster branch.
            int multiplier = m_GridData.currentTicket.play.freeplay_multiplier ?? 1;
            int totalPrize = m_GridData.currentTicket.ticket.total_prize;
            // Integer division, e.g. totalPrize 600 with multiplier 3 gives 200, the sum shown
            // before the booster is applied.
            int prizeBeforeMultiplier = totalPrize / multiplier;

            yield return WaitForSecondsCustom.Get(1);
            spinningWheels.ForEach((wheel) => wheel.gameObject.SetActive(true));
            spinningVfx.SetActive(true);
            yield return WaitForSecondsCustom.Get(2);

            // get a list of all the indicies we need to spin.
            HashSet<int> chosenIndices = new HashSet<int>();
            // One wheel per prize plus one extra for the booster, e.g. 3 prizes and multiplier 2
            // need 4 wheels.
            int totalNeeded = prizes.Length + (multiplier > 1 ? 1 : 0);
            // The set keeps only distinct indices, so the loop draws until it has totalNeeded
            // different wheels. prizeTextFields.Count must be at least totalNeeded for the loop to
            // finish.
            while (chosenIndices.Count < totalNeeded)
            {
                chosenIndices.Add(UnityEngine.Random.Range(0, prizeTextFields.Count));
            }
            List<int> indexList = chosenIndices.ToList();
            // The entries before prizes.Length go to prizes in order, and the next one, e.g.
            // indexList[3] with 3 prizes, is the booster wheel.
            int multiplierIndex = multiplier > 1 ? indexList[prizes.Length] : -1;

            // enable/disble wheels and set spin animations
            for (int i = 0; i < spinningWheels.Count; i++)
            {
                bool isNeeded = chosenIndices.Contains(i);
                // Wheels that were not chosen are hidden again, after all of them were shown
                // during the spin.
                spinningWheels[i].gameObject.SetActive(isNeeded);

                if (isNeeded)
                {
                    // set end animation. If it is the mutliplier use a different animation
                    if (multiplier > 1 && i == multiplierIndex)
                    {
                        spinningWheels[i].Play("Spin_landing_Multiplier");
                    }
                    else
                    {
                        spinningWheels[i].Play("Spin_landing");
                    }
                }
            }

            spinningVfx.SetActive(false);
            CoinSpinLandSfx.Play();

            yield return WaitForSecondsCustom.Get(1.2f);

            // loop throug all wheels that were in use and spin them to cash
            int Index = 0;
            // Walks indexList in the same order as prizes, so prize n always lands on wheel
            // indexList[n]. The next three loops rely on the same pairing.
            foreach (var prize in prizes)
            {
                // Animate spins
                int wheelIndex = indexList[Index];
                spinningWheels[wheelIndex].Play("Coin_Rotate");
                Index++;
            }

            CashCoinWinSfx.Play();

            yield return WaitForSecondsCustom.Get(1);

            // loop throug all wheels that were in use and display their text (PRIZE)
            Index = 0;
            foreach (var prize in prizes)
            {

                // Display text
                int fieldIndex = indexList[Index];
                prizeTextFields[fieldIndex].fontMaterial = prizeTextMaterial;
                // Puts each space-separated part of the formatted amount on its own line.
                prizeTextFields[fieldIndex].text = PulltabsUtility.FormatCash(prize.prize).Replace(" ", "\n");
                Index++;
            }

            // loop throug all wheels that were in use and move their respective zaps to the collector
            Index = 0;
            foreach (var prize in prizes)
            {
                int fieldIndex = indexList[Index];
                GameObject zap = prizeCollectingZap[fieldIndex];
                zap.SetActive(true);
                zap.transform.position = prizeTextFields[fieldIndex].transform.position;
                // The 0.45 s tween ends before the 0.5 s wait below, when the zaps are hidden.
                zap.transform.DOMove(totalPrizeShadeText.position, 0.45f);
                Index++;
            }


            CoinCollectionSfx.Play();

            yield return WaitForSecondsCustom.Get(0.5f);

            // loop throug all wheels that were in use and rullback their zap transforms aka hide them
            Index = 0;
            foreach (var prize in prizes)
            {
                int fieldIndex = indexList[Index];
                GameObject zap = prizeCollectingZap[fieldIndex];
                zap.SetActive(false);
                Index++;
            }

            // Shows the sum before the multiplier, so the booster step can visibly raise it.
            totalPrizeText.text = PulltabsUtility.FormatCash(prizeBeforeMultiplier).Replace(" ", "\n");

            yield return WaitForSecondsCustom.Get(0.5f);

            if (multiplier > 1)
            {
                // Show booster message
                boosterActivatedMsg.SetActive(true);
                yield return WaitForSecondsCustom.Get(0.5f);
                // multiplierIndex is only used here, where multiplier > 1 guarantees it is a real
                // index and not -1.
                spinningWheels[multiplierIndex].Play("Multiplier_Coin_Rotate");
                BoosterWinSfx.Play();
                yield return WaitForSecondsCustom.Get(0.8f);

                prizeTextFields[multiplierIndex].fontMaterial = boosterTextMaterial;
                prizeTextFields[multiplierIndex].text = multiplier.ToString() + "X";
                GameObject zapMul = prizeCollectingZap[multiplierIndex];
                zapMul.SetActive(true);
                zapMul.transform.position = prizeTextFields[multiplierIndex].transform.position;
                zapMul.transform.DOMove(totalPrizeShadeText.position, 0.5f);
                CoinCollectionSfx.Play();
                yield return WaitForSecondsCustom.Get(0.5f);

                zapMul.SetActive(false);
                boosterActivatedMsg.SetActive(false);
                // Replaces the pre-multiplier sum with the ticket's full total prize.
                totalPrizeText.text = PulltabsUtility.FormatCash(totalPrize).Replace(" ", "\n");
            }
            yield return WaitForSecondsCustom.Get(1.25f);

            // Clears the handle to this coroutine before starting EndRoutine, which then runs on
            // its own.
            bonusMainCoroutine = null;
            StartCoroutine(EndRoutine());

            yield break;
        }

        protected override IEnumerator TransitionInRoutineInternal()
        {
            SetBaseGameActiveState(false);
            SetBonusRendering(true);

            for (int i = 0; i < dummyGridSymbols.Count; i++)
            {
                var xrSlot = gameController.Grid.Slots[i] as XR_GridSlot;
                if (xrSlot != null && xrSlot.SpriteRenderer != null)
                {
                    dummyGridSymbols[i].sprite = xrSlot.SpriteRenderer.sprite;
                }
            }

            InvokeOnBonusTransitionInPointReach();
            FeatureAnim.Play("Xpress_Wheel_in"); 
            // Routes hardware input to OnHardwareControlEvent until MainRoutine calls contextExit.
            GameTerminal.Instance.hardwareControl.contextEnter(com.telbeno.cabinet.context.ControlContext.XR_INS_CASH, OnHardwareControlEvent);
            yield return null;
        }

        protected override IEnumerator TransitionOutRoutineInternal()
        {
            SetBaseGameActiveState(true);
            FeatureAnim.Play("Xpress_Wheel_Out");
            // Waits out the exit animation before the soundtrack returns and bonus rendering is
            // turned off.
            yield return new WaitForSeconds(1.2f);
            gameController.Layout.PlayDefaultSoundtrack();
            SetBonusRendering(false);
            InvokeOnBonusTransitionOutPointReach();
            yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// Blanks every prize text and the total. EndRoutine calls it last, and it is public so
        /// other code can clear the display too.
        /// </summary>
        public void ResetPrizeFields()
        {
            // Reset prize text fields
            foreach (var textField in prizeTextFields)
            {
                textField.text = string.Empty;
            }
            totalPrizeText.text = string.Empty;
        }

        /// <summary>
        /// The outro events fire in a set order: out-start, the transition, out-end, then
        /// bonus-ended with true. The popup shows only after the base game is visible again.
        /// </summary>
        protected override IEnumerator EndRoutine()
        {
            logger.PLAYER_DEBUG(GameLogCategory.BONUS, "Start OUT Transition");
            InvokeOnTransitionOutStartEvent();

            yield return TransitionOutRoutineInternal();

            InvokeOnTransitionOutEndEvent();

            InvokeOnBonusEndedEvent(true);
            gameController.GetLayout<XR_GameLayout>().HanldeBaseGameBGM(false);

            // Shows prize, a field from the base class, formatted without a space.
            yield return m_EndPopup.ShowEndPopup(MoneyFormatter.formatWithoutSpace(prize, true));

            // The base-game music stays off while the popup is up, and comes back 4 s later, 1 s
            // before the popup hides.
            yield return WaitForSecondsCustom.Get(4f);

            gameController.GetLayout<XR_GameLayout>().HanldeBaseGameBGM(true);

            yield return WaitForSecondsCustom.Get(1f);
            yield return m_EndPopup.HidePopup();

            // Clears the playing flag only after the popup has closed, so the bonus counts as
            // playing for the whole outro.
            isPlaying = false;


            MonoBehaviour.print("Instant Cash EndRoutine");
            bonusParentScene.SetActive(false);

            // Clears the texts after the scene is hidden, so the next run starts blank.
            ResetPrizeFields();
        }
    }
}
