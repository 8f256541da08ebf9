/*
 * Animates a row of grid slots as one strip that slides out to one offscreen x and back in from
 * another with new symbols. Awake records the strip's on-screen x and the total spin time.
 * StartSpin chains two linear tweens and waits that time, while SkipSpin kills any tween, snaps
 * the strip back and applies the final symbols through Setup. Symbols in the controller's buffalo
 * set are drawn white and the rest in the dark colour; at the end of a spin, buffalo slots move
 * under the stickied bottom row parent and are drawn in front.
 */
using DG.Tweening;
using ScriptsSharedByGames.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRSlotsHorizontalSpin : MonoBehaviour
    {
        [SerializeField] private Transform m_GridSlotsParent;
        [SerializeField] private float m_OffscreenPosX;
        [SerializeField] private float m_OffscreenPosXRight;
        [SerializeField] private List<ZRGridSlot> m_GridSlots = new List<ZRGridSlot>();
        [SerializeField] private float m_DisappearDuration = 0.75f;
        [SerializeField] private float m_AppearDuration = 0.75f;
        [SerializeField] private Transform m_StickiedBottomRowParent;
        private WaitForSeconds m_WaitForSpin;
        private float m_OnscreenPosX;
        private Tweener m_Tweener;
        private const int SLOT_FRONT_LAYER = 43;
        private const int SLOT_DEFAULT_LAYER = 42;

        public List<ZRGridSlot> HorizontalGridSlots => m_GridSlots;
        private static ZRGameController GameController => Singleton<AbstractGameController>.Instance as ZRGameController;

        private void Awake()
        {
            m_OnscreenPosX = m_GridSlotsParent.localPosition.x;
            // Built once from the serialized durations, so changing them later does not change the
            // wait; with the defaults the spin takes 1.5 s.
            m_WaitForSpin = new WaitForSeconds(m_DisappearDuration + m_AppearDuration);
        }
        public void Setup(SymbolType[] types)
        {
            // Indexes m_GridSlots by the symbol array, so the list needs at least as many slots as
            // there are symbols. Each slot goes back to the default layer and under the strip,
            // undoing a previous spin's move to the bottom row.
            for (int i = 0; i < types.Length; i++)
            {
                m_GridSlots[i].SetSortingOrder(SLOT_DEFAULT_LAYER);
                m_GridSlots[i].SetColor((types[i]).In(GameController.BuffaloSymbols) ? Color.white : GameController.DarkColour);
                m_GridSlots[i].SetSymbol(types[i]);
                m_GridSlots[i].transform.parent = m_GridSlotsParent;
            }
        }

        public IEnumerator StartSpin(SymbolType[] types)
        {
            m_Tweener = m_GridSlotsParent.DOLocalMoveX(m_OffscreenPosX, m_DisappearDuration)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    // when a tween reaches its natural completion, it is automatically killed internally (meaning it will be removed from any pool in which the DOTween library stores tweens)
                    // by doing that, we not only remove the tweens, but we also remove its registered delegates.
                    // calling this so that we make sure that any delegates attached to the tween is cleared.
                    m_Tweener?.Kill();
                    m_Tweener = null;
                    var gridSlotsParentPos = m_GridSlotsParent.localPosition;
                    gridSlotsParentPos.x = m_OffscreenPosXRight;
                    // Jumping to the other offscreen x lets the strip enter from the opposite side
                    // once the symbols are swapped while it is hidden.
                    m_GridSlotsParent.localPosition = gridSlotsParentPos;

                    for (int i = 0; i < types.Length; i++)
                    {
                        m_GridSlots[i].SetColor((types[i]).In(GameController.BuffaloSymbols) ? Color.white : GameController.DarkColour);
                        m_GridSlots[i].SetSymbol(types[i]);
                    }

                    m_Tweener = m_GridSlotsParent.DOLocalMoveX(m_OnscreenPosX, m_AppearDuration)
                        .SetEase(Ease.Linear)
                        .OnComplete(() =>
                        {
                            for (int i = 0; i < types.Length; i++)
                            {
                                if ((types[i]).In(GameController.BuffaloSymbols))
                                {
                                    // Only buffalo slots leave the strip, so they stop moving with
                                    // it on later spins until Setup reparents them.
                                    m_GridSlots[i].transform.parent = m_StickiedBottomRowParent;
                                    m_GridSlots[i].SetSortingOrder(SLOT_FRONT_LAYER);
                                }
                            }
                        });
                });

            // Waits the combined durations instead of the tweens themselves; SkipSpin can end the
            // tweens before this wait is over.
            yield return m_WaitForSpin;
        }

        public void SkipSpin(SymbolType[] finalSymbols)
        {
            // Killing the tween also drops its OnComplete, so the second tween and the reparenting
            // do not run; Setup then sets every slot's final state directly.
            m_Tweener?.Kill();
            m_Tweener = null;
            var gridSlotsParentPos = m_GridSlotsParent.localPosition;
            gridSlotsParentPos.x = m_OnscreenPosX;
            m_GridSlotsParent.localPosition = gridSlotsParentPos;
            Setup(finalSymbols);
        }
    }
}
