using System;

namespace core.models
{
    /// <summary>
    /// One play: its symbols (a row of symbol names per grid), its prizes, and the free plays it
    /// awards with their multiplier (null when none is given).
    /// </summary>
    [Serializable]
    public class TicketPlayModel
    {
        public string[][] symbols;
        public TicketPrizeModel[] prizes;
        public TicketFreePlayEntryModel[] freeplays;
        public int? freeplay_multiplier;
    }
}
