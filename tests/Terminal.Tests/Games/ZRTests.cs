using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using Games.ZR._Scripts;
using UnityEngine;
using Xunit;

namespace Terminal.Tests.Games
{
    /// <summary>A ZR bonus of the scene that counts its starts.</summary>
    public class ZRTestBonus : ZRBonusBase
    {
        public int setups;

        public override void Setup() => setups++;

        protected override IEnumerator MainRoutine() { yield break; }

        protected override IEnumerator TransitionInRoutineInternal() { yield break; }

        protected override IEnumerator TransitionOutRoutineInternal() { yield break; }
    }

    /// <summary>The ZR controller of a scene holding its grid, layout and bonuses; its canvas renders through a camera.</summary>
    public class ZRTestGame : ZRGameController
    {
        public void Place(AbstractGrid grid, AbstractGameLayout layout, ZRBonusBase[] bonuses)
        {
            this.grid = grid;
            this.layout = layout;
            this.bonuses = bonuses;
        }

        protected override void Awake()
        {
            var canvas = (Canvas)typeof(ZRGameController).GetField("mainGameUICanvas", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
            canvas.worldCamera = canvas.gameObject.AddComponent<Camera>();
            base.Awake();
        }

        public void Hand(ZRGridData data)
        {
            RefineGridData(data);
            StartBonus();
        }
    }

    /// <summary>
    /// The ZR game (002): its tickets read into ZR grid data, the prize of its winlines, and the
    /// hand-over of the extended-plays, locked-row and multiplier tickets to their bonuses, on the
    /// engine stand-in.
    /// </summary>
    [Collection("Engine")]
    public class ZRTests
    {
        private static string Sample()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "002_GamesZRScripts")))
                dir = Path.GetDirectoryName(dir);
            return File.ReadAllText(Path.Combine(dir, "002_GamesZRScripts", "tickets", "sample_ticket.json"));
        }

        private const string Columns = "[[\"BUF_VIN_RED\",\"CHR_WHITE\",\"BUF_VIN_BLUE\"],[\"BUF_VIN_RED\",\"CHR_GREEN\",\"BUF_VIN_ORANGE\"],[\"CHR_GREEN\",\"BUF_VIN_YELLOW\",\"CHR_WHITE\"],[\"CHR_ORANGE\",\"CHR_GREEN\",\"BUF_VIN_BLUE\"],[\"CHR_YELLOW\",\"BUF_VIN_ORANGE\",\"CHR_GREEN\"]]";

        private static string Prize(int prize, params int[] slots) =>
            "{\"prize\":" + prize + ",\"symbols\":[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "[" + string.Join(",", Enumerable.Range(0, 3).Select(y => slots.Contains(x + y * 5) ? "true" : "false")) + "]")) + "]}";

        private static string Ticket(string play) => "{\"play\":{\"symbols\":" + Columns + "," + play + "}}";

        // As ZRGameController reads a server ticket (OnServerTicketArrival).
        private static ZRGridData Read(string ticket) =>
            new ZRGridData(ticket, new Vector2Int(1, 1), true, true, true, new List<SymbolType>(), null, null);

        [Fact]
        public void SampleAndServerTicketsBecomeZRGridData()
        {
            ZRGridData sample = Read(Sample());
            Assert.Equal((new Vector2Int(5, 3), 200, 0, false), (sample.bounds, sample.totalPrize, sample.bonusIndex, sample.hasAnticipation));
            Assert.Equal(new[] { SymbolType.BUF_VIN_RED, SymbolType.BUF_VIN_RED, SymbolType.BUF_VIN_RED, SymbolType.BUF_VIN_RED, SymbolType.CHR_YELLOW }, sample.symbols.Take(5).ToArray());
            Assert.Equal(new[] { 0, 1, 2, 3 }, sample.winlinesData.Single().slotIndexes);

            ZRGridData server = Read(Ticket("\"bonus\":1,\"prizes\":[],\"gameplay\":{\"anticipation\":true,\"bonus\":\"collect\"}"));
            Assert.Equal((1, true, true, true), (server.bonusIndex, server.IsBonus, server.hasAnticipation, server.HasCollectorFeature));
            Assert.Equal(SymbolType.BUF_VIN_ORANGE, server.symbols[9]);
        }

        [Fact]
        public void WinlinesOfAWinningTicketTotalItsPrizeAndComeRowByRow()
        {
            ZRGridData data = Read(Ticket("\"prizes\":[" + Prize(40, 10, 11, 12) + "," + Prize(25, 0, 1, 2) + "]"));

            Assert.Equal(65, data.totalPrize);
            Assert.Equal(new[] { 25, 40 }, data.winlinesData.Select(w => w.prize).ToArray());
            Assert.Equal(new[] { 10, 11, 12 }, data.winlinesData[1].slotIndexes);
        }

        [Fact]
        public void ExtendedPlaysLockedRowAndMultiplierTicketsAreHandedToTheirBonuses()
        {
            Cabinet.hardwareControl ??= new HardwareControl(); // as CabinetMain sets it before any scene
            var bonuses = new[] { Scene.Load<ZRTestBonus>(), Scene.Load<ZRTestBonus>(), Scene.Load<ZRTestBonus>() };
            var grid = Scene.Load<ZRGrid>(null, t => t == typeof(ZRGrid));
            var layout = Scene.Load<ZRGameLayout>();
            var game = Scene.Load<ZRTestGame>(g => g.Place(grid, layout, bonuses));

            string freePlay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(30, 0, 1, 2) + "],\"freeplay_multiplier\":3,\"linked_prizes\":[" + Prize(50, 5, 6) + "],\"freeplays_raw_play_prize\":80,\"gameplay\":{\"freeplays_award\":1}}}";
            var plays = new List<ZRFreeplaysData>();
            for (int bonus = 1; bonus <= 3; bonus++)
            {
                ZRGridData data = Read(Ticket("\"bonus\":" + bonus + ",\"prizes\":[],\"freeplays\":[" + freePlay + "," + freePlay + "],\"gameplay\":{\"freeplays_initial_count\":2}"));
                game.Hand(data);
                Assert.Same(bonuses[bonus - 1], game.CurrentBonus);
                Assert.Equal(Enumerable.Range(0, 3).Select(i => i < bonus ? 1 : 0), bonuses.Select(b => b.setups));
                plays.Add((ZRFreeplaysData)data.freeplaysData);
            }

            ZRFreeplaysData extended = plays[0];
            Assert.Equal((2, 2, 30, 80), (extended.plays.Length, extended.initialPlays, extended.plays[1].totalPrize, extended.rawPlayPrize));
            Assert.Equal(new[] { 1, 1 }, extended.awards);
            Assert.Equal((50, 50, 0), (extended.prizes[0][0][1], extended.prizes[0][1][1], extended.prizes[0][0][0]));
            Assert.Equal(3, ((ZRGridData)plays[2].plays[0]).FreeplayMultiplier);

            // The scene's parts go, with the terminal made on demand while they woke.
            foreach (Component part in bonuses.Concat(new Component[] { grid, layout, game, UnityEngine.Object.FindObjectOfType<GameTerminal>() }).Where(p => p != null))
                UnityEngine.Object.Destroy(part.gameObject);
            Engine.Tick(0f);
            typeof(GameTerminal).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
    }
}
