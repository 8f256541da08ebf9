using System;

namespace core.models
{
    /// <summary>
    /// A prize of a play: the amount in cents and its kind.
    /// </summary>
    [Serializable]
    public class TicketPrizeModel
    {
        public int prize;
        public string kind;
    }
}
