/*
 * One entry of a play's freeplays, carrying that free play's own play.
 */
using System;

namespace core.models
{
    [Serializable]
    public class TicketFreePlayEntryModel
    {
        public TicketPlayModel play;
    }
}
