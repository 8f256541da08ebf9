/*
 * Specializes the winline module for ZR grid slot and symbol types, adding nothing.
 */
using UnityEngine;

namespace Games.ZR._Scripts
{
    public class ZRBaseGameWinlineModule : ZRWinlineModuleBase<ZRGridSlotBase, ZRGridSlotSymbol>
    {
    }
}
