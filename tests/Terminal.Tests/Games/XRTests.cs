using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using XR;
using Xunit;

namespace Terminal.Tests.Games
{
    /// <summary>The XR controller of a scene holding its grid and layout; its canvas renders through a camera.</summary>
    public class XRTestGame : XRGameController
    {
        public void Place(AbstractGrid grid, AbstractGameLayout layout, MainButtonBar buttonBar)
        {
            this.grid = grid;
            this.layout = layout;
            this.buttonBar = buttonBar;
        }

        protected override void Awake()
        {
            var canvas = (Canvas)typeof(XRGameController).GetField("mainGameUICanvas", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(this);
            canvas.worldCamera = canvas.gameObject.AddComponent<Camera>();
            base.Awake();
        }
    }

    /// <summary>
    /// The XR game (001): its tickets read into XR grid data, the prize of its winlines, the
    /// hand-over of a bonus ticket and the wager change, on the engine stand-in.
    /// </summary>
    [Collection("Engine")]
    public class XRTests
    {
        private static string Sample()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "001_XR")))
                dir = Path.GetDirectoryName(dir);
            return File.ReadAllText(Path.Combine(dir, "001_XR", "tickets", "sample_ticket.json"));
        }

        private const string Columns = "[[\"M1\",\"BonusSymbol1\",\"M2\"],[\"M1\",\"M3\",\"BonusSymbol1\"],[\"M1\",\"M2\",\"M4\"],[\"M3\",\"BonusSymbol1\",\"M3\"],[\"M3\",\"M4\",\"M2\"]]";

        private static string Prize(int prize, params int[] slots) =>
            "{\"prize\":" + prize + ",\"symbols\":[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "[" + string.Join(",", Enumerable.Range(0, 3).Select(y => slots.Contains(x + y * 5) ? "true" : "false")) + "]")) + "]}";

        private static string Ticket(string play) => "{\"play\":{\"symbols\":" + Columns + "," + play + "}}";

        // As XRGameController reads a ticket (GenerateGridData, OnServerTicketArrival).
        private static XR_GridData Read(string ticket) =>
            new XR_GridData(ticket, new Vector2Int(1, 1), true, true, true, new List<SymbolType>(), null, null);

        [Fact]
        public void SampleAndServerTicketsBecomeXRGridData()
        {
            XR_GridData sample = Read(Sample());
            Assert.Equal((new Vector2Int(5, 3), 150, 0, false), (sample.bounds, sample.totalPrize, sample.bonusIndex, sample.hasAnticipation));
            Assert.Equal(new[] { SymbolType.M2, SymbolType.M3, SymbolType.Low, SymbolType.M4, SymbolType.M2 }, sample.symbols.Take(5).ToArray());

            XR_GridData server = Read(Ticket("\"bonus\":2,\"prizes\":[],\"gameplay\":{\"anticipation\":true,\"bonus\":\"collect\"}"));
            Assert.Equal((2, true, true, true), (server.bonusIndex, server.IsBonus, server.hasAnticipation, server.HasCollectorFeature));
            Assert.Equal(SymbolType.BonusSymbol1, server.symbols[5]);
        }

        [Fact]
        public void WinlinesOfAWinningTicketTotalItsPrizeAndComeRowByRow()
        {
            XR_GridData data = Read(Ticket("\"prizes\":[" + Prize(40, 13, 14) + "," + Prize(25, 0, 1, 2) + "]"));

            Assert.Equal(65, data.totalPrize);
            Assert.Equal(65, data.winlinesData.Sum(w => w.prize));
            Assert.Equal(new[] { 25, 40 }, data.winlinesData.Select(w => w.prize).ToArray());
            Assert.Equal(1, data.PotPicks);
        }

        private static XRTestGame NewGame(params XR_BonusBase[] bonuses)
        {
            var grid = Scene.Load<XR_Grid>();
            var layout = Scene.Load<XR_GameLayout>();
            var bar = Scene.Load<XR_ButtonBar>();
            var game = Scene.Load<XRTestGame>(g => { g.Place(grid, layout, bar); g.bonuses = bonuses; });
            Engine.Tick(0f);
            return game;
        }

        [Fact]
        public void ABonusTicketIsHandedToTheBonusItsIndexNames()
        {
            // The scene fills the game's three bonus places; the five kinds take them in turn,
            // each loaded afresh, as a bonus runs once until its end (XR_BonusBase.IsPlaying).
            var kinds = new Func<XR_BonusBase>[] { () => Scene.Load<XR_HnRBonus>(), () => Scene.Load<XRWheelBonus>(), () => Scene.Load<XR_InstantCash>(), () => Scene.Load<XR_PickPotBonus>(), () => Scene.Load<XR_QuickHit>() };
            XR_BonusBase[] bonuses = kinds.Take(3).Select(kind => kind()).ToArray();
            XRTestGame game = NewGame(bonuses);
            // The paytable the scene sets for local play.
            typeof(ServerData).GetField("localPaytable", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(game.ServerData, new PaytableValues());
            for (int i = 0; i < kinds.Length; i++)
            {
                UnityEngine.Object.Destroy(bonuses[i % 3].gameObject);
                XR_BonusBase bonus = bonuses[i % 3] = kinds[i]();
                Engine.Tick(0f);
                game.OnServerTicketArrival("{\"play\":{\"symbols\":" + Columns + ",\"bonus\":" + (i % 3 + 1) + "},\"ticket\":{\"total_prize\":80}}", new[] { 0, 1000 });
                // What the grid calls when its reveal ends.
                game.RevealInEnded();
                for (int frame = 0; frame < 4; frame++)
                    Engine.Tick(0.5f);
                Assert.Same(bonus, game.CurrentBonus);
                Assert.True(XR_BonusBase.IsPlaying);
            }
            Destroy(game, bonuses);
        }

        [Fact]
        public void TheButtonBarsWagerChangesStayInTheWagerListAndAreAnnounced()
        {
            XRTestGame game = NewGame();
            int changed = 0;
            game.OnWagerChangeEvent += w => changed = w;
            // What the bar's increase and decrease buttons call when clicked.
            System.Reflection.BindingFlags own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            System.Reflection.MethodInfo increase = typeof(MainButtonBar).GetMethod("IncreaseWager", own);
            System.Reflection.MethodInfo decrease = typeof(MainButtonBar).GetMethod("DecreaseWager", own);

            foreach (int step in game.WagerAmounts)
                increase.Invoke(game.ButtonBar, null);
            Assert.Equal((game.WagerAmounts.Length - 1, game.WagerAmounts.Last()), (game.WagerIndex, changed));
            foreach (int step in game.WagerAmounts)
                decrease.Invoke(game.ButtonBar, null);
            Assert.Equal((0, game.WagerAmounts[0]), (game.WagerIndex, changed));
            // The lobby's load of the game fades the load screen out over it: back to the first wager.
            increase.Invoke(game.ButtonBar, null);
            System.Collections.IEnumerator load = SceneLoader.LoadGame_Routine(new Lobby.LobbyGameData { gameTitle = "" }, true);
            while (load.MoveNext()) { }
            Assert.Equal(0, game.WagerIndex);
            Destroy(game, new XR_BonusBase[0]);
        }

        private static void Destroy(XRTestGame game, XR_BonusBase[] bonuses)
        {
            foreach (GameObject root in new[] { game.gameObject, game.GetGrid<XR_Grid>().gameObject, game.GetLayout<XR_GameLayout>().gameObject, game.ButtonBar.gameObject }.Concat(bonuses.Select(b => b.gameObject)))
                UnityEngine.Object.Destroy(root);
            Engine.Tick(0f);
            // The bar's OnDestroy reaches the terminal, which then stands alone.
            foreach (GameTerminal terminal in UnityEngine.Object.FindObjectsOfType<GameTerminal>())
                UnityEngine.Object.Destroy(terminal.gameObject);
            typeof(GameTerminal).GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
            Engine.Tick(0f);
        }
    }
}
