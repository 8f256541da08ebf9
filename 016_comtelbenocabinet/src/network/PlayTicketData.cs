/*
 * Data for one ticket play. requestedTicketId is nullable and kept apart from ticketId, which is
 * the one GameRecallLog copies.
 */
using System;

namespace com.telbeno.cabinet.network
{
    public class PlayTicketData
    {
        public string game;
        public string gameId;
        public Guid guid;
        public bool local;
        public int? requestedTicketId;
        public int ticketId;
        public int wager;
        public int gameCode;
        public string form;
    };
}
