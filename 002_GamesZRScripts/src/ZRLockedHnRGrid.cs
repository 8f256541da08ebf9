using System.Collections.Generic;

namespace Games.ZR._Scripts
{
    /// <summary>
    /// Grid of the locked-row hold-and-respin bonus.
    /// </summary>
    public class ZRLockedHnRGrid : ZRGrid
    {
        /// <summary>
        /// Shows the given symbols at rest with no prizes, as the bonus starts.
        /// </summary>
        public void Setup(List<SymbolType> symbols)
        {
            for (int i = 0; i < slotsList.Count && i < symbols.Count; i++)
            {
                slotsList[i].SetSymbol(symbols[i]);
                (slotsList[i] as ZRGridSlot)?.ShowPrize(0, false);
                slotsList[i].AppearRaw();
            }
        }
    }
}
