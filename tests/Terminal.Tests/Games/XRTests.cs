/*
 * Checks the XR game in two ways. XRTests builds ticket JSON from the fixed Columns grid and reads
 * it with XR_GridData's constructor, checking grid size, prize, bonus flags, symbols and winline
 * order. It also loads the XR scene directly, calls the button bar's non-public wager methods by
 * reflection, and removes the scene and terminal with Unload. XRBonusTests goes through the lobby
 * fixture instead: it plays bonus tickets with BUTTON3 and checks which bonus ended. The two
 * classes sit in different xUnit collections, and tests in one collection do not run in parallel
 * with each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using XR;
using Xunit;

namespace Terminal.Tests.Games
{
    /// <summary>
    /// The XR game (001): its tickets read into XR grid data, the prize of its winlines, and, on
    /// the controller of XR's scene loaded by name, the wager change.
    /// </summary>
    [Collection("Engine")]
    public class XRTests
    {
        private static string Sample() => LobbyFixture.Sample("001_XR");

        private const string Columns = "[[\"M1\",\"BonusSymbol1\",\"M2\"],[\"M1\",\"M3\",\"BonusSymbol1\"],[\"M1\",\"M2\",\"M4\"],[\"M3\",\"BonusSymbol1\",\"M3\"],[\"M3\",\"M4\",\"M2\"]]";

        /// <summary>
        /// Builds one prize entry whose symbols hold five arrays of three flags. Flag y of array x
        /// is true when x + y*5 is among slots, so Prize(40, 13, 14) marks arrays 3 and 4 at y = 2,
        /// because 13 = 3 + 2*5 and 14 = 4 + 2*5.
        /// </summary>
        private static string Prize(int prize, params int[] slots) =>
            "{\"prize\":" + prize + ",\"symbols\":[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "[" + string.Join(",", Enumerable.Range(0, 3).Select(y => slots.Contains(x + y * 5) ? "true" : "false")) + "]")) + "]}";

        /// <summary>
        /// Wraps a play fragment, such as prizes or bonus fields, with the fixed symbols; the
        /// result has no ticket section.
        /// </summary>
        private static string Ticket(string play) => "{\"play\":{\"symbols\":" + Columns + "," + play + "}}";

        // As XRGameController reads a ticket (GenerateGridData, OnServerTicketArrival).
        private static XR_GridData Read(string ticket) =>
            new XR_GridData(ticket, new Vector2Int(1, 1), true, true, true, new List<SymbolType>(), null, null);

        [Fact]
        public void SampleAndServerTicketsBecomeXRGridData()
        {
            XR_GridData sample = Read(Sample());
            // The sample ticket reads as a 5 by 3 grid with a total prize of 150, bonus index 0
            // and no anticipation.
            Assert.Equal((new Vector2Int(5, 3), 150, 0, false), (sample.bounds, sample.totalPrize, sample.bonusIndex, sample.hasAnticipation));
            Assert.Equal(new[] { SymbolType.M2, SymbolType.M3, SymbolType.Low, SymbolType.M4, SymbolType.M2 }, sample.symbols.Take(5).ToArray());

            XR_GridData server = Read(Ticket("\"bonus\":2,\"prizes\":[],\"gameplay\":{\"anticipation\":true,\"bonus\":\"collect\"}"));
            Assert.Equal((2, true, true, true), (server.bonusIndex, server.IsBonus, server.hasAnticipation, server.HasCollectorFeature));
            // With slots numbered x + y*5, index 5 is x = 0, y = 1, which is the BonusSymbol1 in
            // the first array of Columns.
            Assert.Equal(SymbolType.BonusSymbol1, server.symbols[5]);
        }

        [Fact]
        public void WinlinesOfAWinningTicketTotalItsPrizeAndComeRowByRow()
        {
            XR_GridData data = Read(Ticket("\"prizes\":[" + Prize(40, 13, 14) + "," + Prize(25, 0, 1, 2) + "]"));

            Assert.Equal(65, data.totalPrize);
            Assert.Equal(65, data.winlinesData.Sum(w => w.prize));
            // The 25 prize marks slots 0 to 2 (y = 0) and the 40 prize marks slots 13 and 14 (y =
            // 2). The winlines therefore come in row order, though the ticket lists the 40 prize
            // first.
            Assert.Equal(new[] { 25, 40 }, data.winlinesData.Select(w => w.prize).ToArray());
            Assert.Equal(1, data.PotPicks);
        }
    
        /// <summary>XR's scene as the lobby loads it, by the game's name, beside a terminal standing alone.</summary>
        private static XRGameController Load()
        {
            // Load needs a GameTerminal already in place. It registers the games, loads XR in
            // place of the current scene, and runs one zero-length frame before reading the
            // controller instance.
            Assert.NotNull(GameTerminal.Instance);
            TerminalHost.Scenes.RegisterGames();
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("XR", UnityEngine.SceneManagement.LoadSceneMode.Single);
            Engine.Tick(0f);
            return (XRGameController)AbstractGameController.Instance;
        }

        [Fact]
        public void TheButtonBarsWagerChangesStayInTheWagerListAndAreAnnounced()
        {
            XRGameController game = Load();
            int changed = 0;
            game.OnWagerChangeEvent += w => changed = w;
            // What the bar's increase and decrease buttons call when clicked.
            MethodInfo increase = typeof(MainButtonBar).GetMethod("IncreaseWager", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo decrease = typeof(MainButtonBar).GetMethod("DecreaseWager", BindingFlags.Instance | BindingFlags.NonPublic);
            // WagerAmounts.Length presses reach the last amount from any starting index. Any extra
            // press must leave the index at the top, with the event still reporting that amount.
            foreach (int step in game.WagerAmounts)
                increase.Invoke(game.ButtonBar, null);
            Assert.Equal((game.WagerAmounts.Length - 1, game.WagerAmounts.Last()), (game.WagerIndex, changed));
            foreach (int step in game.WagerAmounts)
                decrease.Invoke(game.ButtonBar, null);
            Assert.Equal((0, game.WagerAmounts[0]), (game.WagerIndex, changed));
            Unload();
        }

        private static void Unload()
        {
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("XR");
            Engine.Tick(0f);
            // The bar's OnDestroy reaches the terminal, which then stands alone.
            foreach (GameTerminal terminal in UnityEngine.Object.FindObjectsOfType<GameTerminal>())
                UnityEngine.Object.Destroy(terminal.gameObject);
            // After the destroy calls, GameTerminal's private static instance field is set to null
            // by reflection, and the final frame lets the destroys go through.
            typeof(GameTerminal).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Engine.Tick(0f);
        }
    }
}

namespace Terminal.Tests.Games
{
    /// <summary>XR's hold-and-respin and wheel bonus tickets, played with BUTTON3 in XR as the lobby loads it.</summary>
    [Collection("Simulator ports")]
    public class XRBonusTests : GamePlays, IClassFixture<LobbyFixture>
    {
        public XRBonusTests(LobbyFixture fixture) : base(fixture)
        {
        }

        private const string Columns = "[[\"M1\",\"BonusSymbol1\",\"M2\"],[\"M1\",\"M3\",\"BonusSymbol1\"],[\"M1\",\"M2\",\"M4\"],[\"M3\",\"BonusSymbol1\",\"M3\"],[\"M3\",\"M4\",\"M2\"]]";

        /// <summary>
        /// The total_prize of 80 is the 20 of the winline on slots 5 to 7 plus 30 from each of the
        /// two free plays. Play waits for the credit to move by that amount less the wager.
        /// Substring(1) drops the opening brace of Prize's JSON so that kind joins the same object.
        /// </summary>
        [Theory]
        [InlineData(1, typeof(XR_HnRBonus))]
        [InlineData(2, typeof(XRWheelBonus))]
        public void ABonusTicketGoesThroughItsBonusAndComesBack(int bonus, Type kind)
        {
            // A free play of the wheel wins what its prize's kind names.
            string freePlay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[{\"kind\":\"CASH_WIN\"," + Prize(30, 0, 1, 2).Substring(1) + "]}}";
            // The ticket's winline shows before the bonus starts.
            BonusBase played = PlayBonus(Game<XRGameController>("XR"), "{\"ticket\":{\"total_prize\":80},\"play\":{\"symbols\":" + Columns + ",\"bonus\":" + bonus + ",\"prizes\":[" + Prize(20, 5, 6, 7) + "],\"freeplays\":[" + freePlay + "," + freePlay + "],\"gameplay\":{\"freeplays_initial_count\":2}}}");
            // PlayBonus gives the one bonus that raised OnBonusEndEvent during the play; Single
            // throws if none or several did.
            Assert.IsType(kind, played);
        }
    }
}
