/*
 * Base-game winline module that adds no members to its generic base.
 */
namespace CT
{
    public class CT_BaseGameWinlineModule : CTWinlineModuleBase<CT_GridSlotBase, CT_GridSlotSymbol>
    {
    }
}
