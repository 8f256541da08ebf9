/*
 * Holds the grid slot indices a super symbol overlay covers.
 */
using UnityEngine;

public class SuperSymbolGridSlot : MonoBehaviour
{
    [Header("Grid Group")]
    [SerializeField]
    private int[] gridSlotGroupIndex;

    public int[] GetGridIndexGroup()
    {
        return gridSlotGroupIndex;
    }

}
