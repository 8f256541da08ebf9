/*
 * Closes the generic winline module base over the BF grid slot and slot symbol types, adding
 * nothing else.
 */
namespace Games.BF._Scripts
{
    public class BFBaseGameWinlineModule : BFWinlineModuleBase<BFGridSlotBase, BFGridSlotSymbol>
    {
    }
}
