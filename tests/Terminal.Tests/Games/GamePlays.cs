using System;
using System.Collections.Generic;
using System.Linq;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Terminal.Tests.Games
{
    /// <summary>
    /// A game as the lobby loads it, played with BUTTON3 on tickets dealt by the server stand-in.
    /// </summary>
    public abstract class GamePlays
    {
        protected readonly LobbyFixture t;

        protected GamePlays(LobbyFixture fixture)
        {
            t = fixture;
        }

        /// <summary>The game picked in the lobby (once a terminal, or after another game), with a bill's credit.</summary>
        protected T Game<T>(string title) where T : AbstractGameController
        {
            if (!(AbstractGameController.Instance is T))
            {
                if (AbstractGameController.Instance != null)
                    t.BackToLobby();
                t.InLobby();
                t.InsertBill();
                t.Pick(title);
            }
            return (T)AbstractGameController.Instance;
        }

        protected static string Prize(int prize, params int[] slots) =>
            "{\"prize\":" + prize + ",\"symbols\":[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "[" + string.Join(",", Enumerable.Range(0, 3).Select(y => slots.Contains(x + y * 5) ? "true" : "false")) + "]")) + "]}";

        /// <summary>
        /// Deals the ticket, presses BUTTON3 and waits for the game back to idle with the server's
        /// credit less the wager plus the prize; gives the play's grid data.
        /// </summary>
        protected AbstractGridData Play(AbstractGameController game, string ticket)
        {
            JObject dealt = JObject.Parse(ticket);
            lock (t.lobby.Deck)
                t.lobby.Deck.Enqueue(dealt);
            int after = t.cabinet.Credit - game.CurrentWager + (int)dealt["ticket"]["total_prize"];
            bool idle = false;
            Action ended = () => idle = true;
            game.OnGameIdleEvent += ended;
            t.Press("BUTTON3");
            t.RunUntil(() => idle && t.cabinet.Credit == after && Cabinet.model.credit_meter == after);
            game.OnGameIdleEvent -= ended;
            // Idle again, the game holds the buttons (after a bonus too).
            Assert.True(Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE) && Cabinet.hardwareControl.ContextOwner == ControlContext.GAME_IDLE);
            return game.currentData;
        }

        /// <summary>Plays a bonus ticket as Play does; gives the bonus that handed the play back.</summary>
        protected BonusBase PlayBonus(AbstractGameController game, string ticket)
        {
            var bonuses = new List<BonusBase>();
            Action<BonusBase> ended = bonuses.Add;
            game.OnBonusEndEvent += ended;
            Play(game, ticket);
            game.OnBonusEndEvent -= ended;
            return bonuses.Single();
        }
    }
}
