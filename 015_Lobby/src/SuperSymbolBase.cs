/*
 * Shows large overlay symbols that cover groups of grid slots. Placing one activates its overlay,
 * writes the symbol type into each covered slot and hides each slot's own symbol object. Resetting
 * one by overlay or by slot index restores full alpha on the covered slots and hides the overlay.
 * Lookup by slot index returns the first overlay whose group contains that index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SuperSymbolBase : MonoBehaviour
{
    [Header("Grid")] [SerializeField] private AbstractGrid grid;
    [SerializeField] protected List<SuperSymbolGridSlot> superSymbolSlotList;
    public List<SuperSymbolGridSlot> SuperSymbolGridSlots => superSymbolSlotList;

    protected virtual void Awake()
    {
        // Guarantees a usable list when nothing was serialized.
        if(superSymbolSlotList == null) superSymbolSlotList = new List<SuperSymbolGridSlot>(); 
    }

    public void SetSuperSymbol(SuperSymbolGridSlot superSymbolSlot, SymbolType symbolType)
    {
        if (superSymbolSlot == null) return;
        superSymbolSlot.gameObject.SetActive(true);
        UpdateGridInformation(symbolType, superSymbolSlot.GetGridIndexGroup());
    }

    protected virtual void ResetSuperSymbol(SuperSymbolGridSlot superSymbolGridSlot)
    {
        var gridSlotGroupIndex = superSymbolGridSlot.GetGridIndexGroup();
        for (int i = 0; i < gridSlotGroupIndex.Length; i++)
        {
            var slotIndex = gridSlotGroupIndex[i];
            // Restores full opacity on every covered slot; the overlay itself is then hidden.
            grid.Slots[slotIndex].SetAlpha(1, true);
        }
        superSymbolGridSlot.gameObject.SetActive(false);
    }
    
    protected virtual void ResetSuperSymbol(int gridSlotIndex)
    {
        var superSymbolGridSlot = FindSuperSymbol(gridSlotIndex);
        // A slot with no covering overlay is silently ignored.
        if(superSymbolGridSlot != null)
        {
            ResetSuperSymbol(superSymbolGridSlot);
        }
    }
    
    public virtual void ResetAllSuperSymbols()
    {
        if(superSymbolSlotList != null)
        {
            if(superSymbolSlotList.Count == 0)
            {
                return;
            }

            for (int i = 0; i < superSymbolSlotList.Count; i++)
            {
                // Hides only the overlays; covered slot alpha and symbol objects are left as they
                // are.
                superSymbolSlotList[i].gameObject.SetActive(false);
            }
        }
    }

    protected virtual void UpdateGridInformation(SymbolType symbolType, int[] superSymbolGroup)
    {
        foreach (var gridIndex in superSymbolGroup)
        {
            grid.Slots[gridIndex].SetSymbol(symbolType);
            // The type is stored on the slot while its own symbol object is hidden, so only the
            // overlay is visible.
            grid.Slots[gridIndex].SlotSymbol.gameObject.SetActive(false);
        }
    }

    public virtual SuperSymbolGridSlot FindSuperSymbol(int slotIndex)
    {
        if(superSymbolSlotList != null && superSymbolSlotList.Count > 0)
        {
            for (int i = 0; i < superSymbolSlotList.Count; i++)
            {
                var superSymbol = superSymbolSlotList[i];
               // Linear search in list order; if groups overlap, the earlier overlay wins.
               if(superSymbol.GetGridIndexGroup().Contains(slotIndex)) 
               {
                   return superSymbol;
               }
            }
        }
        return null;
    }
}
