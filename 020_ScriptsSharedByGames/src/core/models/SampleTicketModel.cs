using System;

namespace core.models
{
    /// <summary>
    /// A ticket as the server sends it (and the local samples hold it): the ticket's totals and
    /// the play.
    /// </summary>
    [Serializable]
    public class SampleTicketModel
    {
        public TicketModel ticket;
        public TicketPlayModel play;
    }
}
