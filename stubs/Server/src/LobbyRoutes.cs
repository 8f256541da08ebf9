// Stands in for the terminal's server's lobby and game information: the games of the lobby, in order, each game's open forms (one a wager), and the deck of tickets its plays draw.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace StandInServer
{
    /// <summary>
    /// lobby_information lists Games in order (the first one marked POPULAR); game_information
    /// answers a form of the game asked for at each of Wagers ("XR-25" costs 25 a play), with one
    /// bonus game, no flares, an empty paytable, one empty symbol group and the Lines of the 5x3 grid
    /// (match_pattern). A play draws the next ticket of Deck (POST /standin/lobby/ticket adds one).
    /// </summary>
    public class LobbyRoutes
    {
        public List<string> Games = new List<string> { "XR", "ZR", "CT" };
        public int[] Wagers = { 25, 50, 100, 200, 500 };
        public readonly Queue<JObject> Deck = new Queue<JObject>();

        /// <summary>
        /// The lines a ticket prize's "line" names: a one-based [column,row] a column, row 1 on
        /// top: the middle, top and bottom rows, then the middle row bent to the top and to the bottom.
        /// </summary>
        private static readonly int[][][] Lines = { Line(2, 2, 2, 2, 2), Line(1, 1, 1, 1, 1), Line(3, 3, 3, 3, 3), Line(2, 1, 1, 1, 2), Line(2, 3, 3, 3, 2) };

        private static int[][] Line(params int[] rows) => rows.Select((row, column) => new[] { column + 1, row }).ToArray();

        public LobbyRoutes(Server server)
        {
            server.Route("/game/lobby_information_for_device_1_0/", call => Reply.Json(new
            {
                status = "ok",
                lobby_ordering = Games.Select((title, i) => new { title, order = i, icon = i == 0 ? "POPULAR" : null, mode = "BOTH", tags = new string[0] }).ToArray(),
                forms = Games.ToArray(),
                update_time = DateTime.UtcNow.ToString("o"),
            }));
            // game_information path: comm_token/gametitle
            server.Route("/game/game_information_for_device_1_0/", call =>
            {
                string title = Uri.UnescapeDataString(call.Rest.Split('/').Last());
                if (!Games.Contains(title))
                    return Reply.Json(new { status = "error", message = "unknown game " + title });
                return Reply.Json(new
                {
                    status = "ok",
                    pulltab_games = Wagers.Select(wager => new { form = title + "-" + wager, title, wager, serial = 1, rtp = "90", opened_time = DateTime.UtcNow.ToString("o"), bonusgames = new[] { new { name = title + " bonus" } }, flare = new object[0], logicData = new { paytable = new { prizes = new object[0] }, groups = new { Wild = new string[0] }, match_pattern = Lines }, inputDef = new { } }).ToArray(),
                    bingo_games = new object[0],
                    forms = Wagers.Select(wager => title + "-" + wager).ToArray(),
                });
            });
            server.Route("/standin/lobby/ticket", call => { lock (Deck) Deck.Enqueue(JObject.Parse(call.Body)); return Reply.Json(new { status = "ok" }); });
        }

        /// <summary>What a play of the form costs: the wager its name ends with.</summary>
        public int WagerOf(string form) => int.Parse(form.Substring(form.LastIndexOf('-') + 1));
    }
}
