/*
 * A ticket's totals as the server sends them: its whole prize.
 */
using System;

namespace core.models
{
    [Serializable]
    public class TicketModel
    {
        public int total_prize;
    }
}
