using System;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>Plays a bonus ticket as the fixture's Play does; gives the bonus that handed the play back.</summary>
        protected BonusBase PlayBonus(AbstractGameController game, string ticket)
        {
            var bonuses = new List<BonusBase>();
            Action<BonusBase> ended = bonuses.Add;
            game.OnBonusEndEvent += ended;
            t.Play(game, ticket);
            game.OnBonusEndEvent -= ended;
            return bonuses.Single();
        }
    }
}
