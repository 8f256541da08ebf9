/*
 * Animates a row of grid slots that slides out to the left, jumps to an offscreen point on the
 * right with new symbols, and slides back in, by tweening one shared parent with DOTween. Slots
 * whose symbol is in the controller's buffalo list are tinted white, and after a spin they move
 * under a separate parent at a higher sorting order; other slots get the dark colour. Setup and
 * SkipSpin put slots back under the main parent. The single tweener field lets SkipSpin kill
 * whichever leg of the spin is running.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ScriptsSharedByGames.Utils;
using UnityEngine;

namespace Games.BF._Scripts
{
    /// <summary>
    /// Manages the horizontal slot spin animations and symbol transitions.
    /// Handles the visual effect of slots moving off-screen and reappearing with new symbols.
    /// </summary>
    public class BFSlotsHorizontalSpin : MonoBehaviour
    {
        [SerializeField] List<BFGridSlot> m_GridSlots = new List<BFGridSlot>();
        [SerializeField] Transform m_GridSlotsParent;
        [SerializeField] float m_DisappearDuration = 0.75f;
        [SerializeField] float m_AppearDuration = 0.75f;
        [SerializeField] float m_OffscreenPosX;
        [SerializeField] float m_OffscreenPosXRight;
        [SerializeField] Transform m_StickiedBottomRowParent;
        WaitForSeconds m_WaitForSpin;
        /// <summary>
        /// Taken from the parent's starting local x in Awake, and used as the point every spin
        /// returns to.
        /// </summary>
        float m_OnscreenPosX;
        Tweener m_Tweener;

        public List<BFGridSlot> HorizontalGridSlots => m_GridSlots;

        // Layer constants for slot sorting
        const int SLOT_FRONT_LAYER = 43;
        const int SLOT_DEFAULT_LAYER = 42;

        static BFGameController GameController => Singleton<AbstractGameController>.Instance as BFGameController;

        void Awake()
        {
            m_OnscreenPosX = m_GridSlotsParent.localPosition.x;
            // Cached once, so changing the durations after Awake does not change how long
            // StartSpin waits.
            m_WaitForSpin = new WaitForSeconds(m_DisappearDuration + m_AppearDuration);
        }

        /// <summary>
        /// types must not be longer than m_GridSlots; slots past its length keep their symbol,
        /// colour and parent.
        /// </summary>
        public void Setup(SymbolType[] types)
        {
            for (var i = 0; i < types.Length; i++)
            {
                m_GridSlots[i].SetSortingOrder(SLOT_DEFAULT_LAYER);
                
                // Apply color based on whether symbol is in the Buffalo symbol list
                m_GridSlots[i].SetColor(types[i].In(GameController.BuffaloSymbols) ? Color.white : GameController.DarkColour);
                m_GridSlots[i].SetSymbol(types[i]);
                // Moves slots that a previous spin put under the stickied row back under the
                // tweened parent, so they slide with the others again.
                m_GridSlots[i].transform.parent = m_GridSlotsParent; // Return to main parent
            }
        }

        public IEnumerator StartSpin(SymbolType[] types)
        {
            // Starts the exit leg; the entry leg is started from its OnComplete, so the two legs
            // always run one after the other.
            m_Tweener = m_GridSlotsParent.DOLocalMoveX(m_OffscreenPosX, m_DisappearDuration)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    m_Tweener?.Kill();
                    m_Tweener = null;

                    // Teleport to right side
                    var pos = m_GridSlotsParent.localPosition;
                    pos.x = m_OffscreenPosXRight;
                    m_GridSlotsParent.localPosition = pos;

                    // Set new symbols with proper coloring
                    for (var i = 0; i < types.Length; i++)
                    {
                        // A slot whose current symbol is the unlock-column symbol keeps its symbol
                        // and colour through the spin.
                        if (m_GridSlots[i].Symbol != GameController.BuffaloUnlockColumnSymbol)
                        {
                            m_GridSlots[i].SetColor(types[i].In(GameController.BuffaloSymbols) ? Color.white : GameController.DarkColour);
                            m_GridSlots[i].SetSymbol(types[i]);
                        }
                    }
                    
                    // Animate back onscreen
                    m_Tweener = m_GridSlotsParent.DOLocalMoveX(m_OnscreenPosX, m_AppearDuration)
                        .SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            // Move only Buffalo symbol slots to stickied parent
                            for (var i = 0; i < types.Length; i++)
                            {
                                if (types[i].In(GameController.BuffaloSymbols))
                                {
                                    // Reparenting happens only when the entry leg completes, so
                                    // these slots are left behind on the next spin until Setup
                                    // runs.
                                    m_GridSlots[i].transform.parent = m_StickiedBottomRowParent;
                                    m_GridSlots[i].SetSortingOrder(SLOT_FRONT_LAYER); // Bring to front for visibility
                                }
                            }
                        });
                });

            // Waits the combined durations (0.75 + 0.75 = 1.5 s by default) as a timer, not until
            // the tween callbacks run.
            yield return m_WaitForSpin;
        }

        /// <summary>
        /// Kill stops the active leg without running its OnComplete, so the later steps never run.
        /// The parent is then snapped onscreen, and Setup applies the final symbols, colours and
        /// parents without the unlock-column exception.
        /// </summary>
        public void SkipSpin(SymbolType[] finalSymbols)
        {
            m_Tweener?.Kill();
            m_Tweener = null;

            var pos = m_GridSlotsParent.localPosition;
            pos.x = m_OnscreenPosX;
            m_GridSlotsParent.localPosition = pos;

            // Set final symbols without animation
            Setup(finalSymbols);
        }
    }
}
