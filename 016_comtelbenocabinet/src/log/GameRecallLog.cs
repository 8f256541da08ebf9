/*
 * Builds a gameplay record for recall: it copies the identity fields of the ticket from
 * PlayTicketData and adds the wager, the balances before and after, and a start time.
 */
using System;
using UnityEngine;
using com.telbeno.cabinet.network;

namespace com.telbeno.cabinet.log
{
    public class GameRecallLog
    {
        public Guid gameplayId;
        public string gameId;
        public string game;
        public bool local;
        public int ticketId;
        public int wager;
        public int preBalance;
        public int postBalance;
        public DateTime beginGamePlay;

        public GameRecallLog()
        {
        }

        /// <summary>
        /// wager comes from the parameter, not from currentPlay.wager, and requestedTicketId is not
        /// kept. A null currentPlay throws NullReferenceException.
        /// </summary>
        public GameRecallLog(PlayTicketData currentPlay, long beginGamePlay, int preBalance, int wager,
            int postBalance)
        {
            gameplayId = currentPlay.guid;
            gameId = currentPlay.gameId;
            game = currentPlay.game;
            local = currentPlay.local;
            ticketId = currentPlay.ticketId;
            this.wager = wager;
            this.preBalance = preBalance;
            this.postBalance = postBalance;
            // The argument is Unix milliseconds. The offset's DateTime is UTC clock time with
            // unspecified kind, which ToLocalTime treats as UTC, so 0 becomes the Unix epoch in
            // local time.
            this.beginGamePlay = DateTimeOffset.FromUnixTimeMilliseconds(beginGamePlay).DateTime.ToLocalTime();
        }
    }
}
