using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CT;
using UnityEngine;
using Xunit;

namespace Terminal.Tests.Games
{
    /// <summary>A CT bonus of the scene that counts its starts.</summary>
    public class CTTestBonus : CT_BonusBase
    {
        public int setups;

        public override void Setup() => setups++;

        protected override System.Collections.IEnumerator MainRoutine() { yield break; }

        protected override System.Collections.IEnumerator TransitionInRoutineInternal() { yield break; }

        protected override System.Collections.IEnumerator TransitionOutRoutineInternal() { yield break; }
    }

    /// <summary>The CT controller of a scene holding its grid, layout and bonuses; its canvas renders through a camera.</summary>
    public class CTTestGame : CTGameController
    {
        private static FieldInfo Field(string name) => typeof(CTGameController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);

        public void Place(AbstractGrid grid, AbstractGameLayout layout, CT_BonusBase[] bonuses)
        {
            this.grid = grid;
            this.layout = layout;
            Field("bonuses").SetValue(this, bonuses);
        }

        protected override void Awake()
        {
            var canvas = (Canvas)Field("mainGameUICanvas").GetValue(this);
            canvas.worldCamera = canvas.gameObject.AddComponent<Camera>();
            base.Awake();
        }

        public void Hand(CT_GridData data)
        {
            RefineGridData(data);
            StartBonus();
        }
    }

    /// <summary>
    /// The CT game (007): its tickets read into CT grid data, the prize of its winlines, and the
    /// hand-over of the wheel and free-spin tickets to their bonuses, on the engine stand-in.
    /// </summary>
    [Collection("Engine")]
    public class CTTests
    {
        private static string Sample()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "007_CT")))
                dir = Path.GetDirectoryName(dir);
            return File.ReadAllText(Path.Combine(dir, "007_CT", "tickets", "sample_ticket.json"));
        }

        private const string Columns = "[[\"s3\",\"s1\",\"s9\"],[\"s4\",\"s10\",\"s1\"],[\"s2\",\"s3\",\"s1\"],[\"s9\",\"s4\",\"s11\"],[\"s0\",\"s2\",\"s20\"]]";

        private static string Prize(int prize, params int[] slots) =>
            "{\"prize\":" + prize + ",\"symbols\":[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "[" + string.Join(",", Enumerable.Range(0, 3).Select(y => slots.Contains(x + y * 5) ? "true" : "false")) + "]")) + "]}";

        private static string Ticket(string play) => "{\"play\":{\"symbols\":" + Columns + "," + play + "}}";

        // As CTGameController reads a server ticket (OnServerTicketArrival).
        private static CT_GridData Read(string ticket) =>
            new CT_GridData(ticket, new Vector2Int(1, 1), true, true, true, new List<SymbolType>(), null, null);

        [Fact]
        public void SampleAndServerTicketsBecomeCTGridData()
        {
            CT_GridData sample = Read(Sample());
            Assert.Equal((new Vector2Int(5, 3), 100, 0, false), (sample.bounds, sample.totalPrize, sample.bonusIndex, sample.hasAnticipation));
            Assert.Equal(new[] { SymbolType.s3, SymbolType.s4, SymbolType.s2, SymbolType.s9, SymbolType.s0 }, sample.symbols.Take(5).ToArray());
            Assert.Equal(new[] { 5, 11, 12 }, sample.winlinesData.Single().slotIndexes);

            CT_GridData server = Read(Ticket("\"bonus\":1,\"prizes\":[],\"gameplay\":{\"anticipation\":true,\"bonus\":\"collect\"}"));
            Assert.Equal((1, true, true, true), (server.bonusIndex, server.IsBonus, server.hasAnticipation, server.HasCollectorFeature));
            Assert.Equal(SymbolType.s11, server.symbols[13]);
        }

        [Fact]
        public void WinlinesOfAWinningTicketTotalItsPrizeAndComeRowByRow()
        {
            CT_GridData data = Read(Ticket("\"prizes\":[" + Prize(40, 10, 11, 12) + "," + Prize(25, 0, 1, 2) + "]"));

            Assert.Equal(65, data.totalPrize);
            Assert.Equal(new[] { 25, 40 }, data.winlinesData.Select(w => w.prize).ToArray());
            Assert.Equal(new[] { 10, 11, 12 }, data.winlinesData[1].slotIndexes);
        }

        [Fact]
        public void WheelAndFreeSpinTicketsAreHandedToTheirBonuses()
        {
            var sound = Scene.Load<SoundManager>();
            var wheel = Scene.Load<CTTestBonus>();
            var freeSpins = Scene.Load<CTTestBonus>();
            var grid = Scene.Load<CT_Grid>(null, t => t == typeof(CT_Grid));
            var layout = Scene.Load<CT_GameLayout>();
            var game = Scene.Load<CTTestGame>(g => g.Place(grid, layout, new CT_BonusBase[] { wheel, freeSpins }));
            Engine.Tick(0f);

            game.Hand(Read(Ticket("\"bonus\":1,\"prizes\":[]")));
            Assert.Equal((1, 0, wheel), (wheel.setups, freeSpins.setups, (CTTestBonus)game.CurrentBonus));

            string freePlay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(30, 0, 1, 2) + "],\"gameplay\":{\"freeplays_award\":1}}}";
            CT_GridData data = Read(Ticket("\"bonus\":2,\"prizes\":[],\"freeplays\":[" + freePlay + "," + freePlay + "],\"gameplay\":{\"freeplays_initial_count\":2}"));
            game.Hand(data);
            var plays = (CT_FreeplaysData)data.freeplaysData;
            Assert.Equal((1, 1, freeSpins), (wheel.setups, freeSpins.setups, (CTTestBonus)game.CurrentBonus));
            Assert.Equal((2, 2, 30), (plays.plays.Length, plays.initialPlays, plays.plays[1].totalPrize));
            Assert.Equal(new[] { 1, 1 }, plays.awards);

            foreach (Component root in new Component[] { game, grid, layout, game.ButtonBar, wheel, freeSpins, sound })
                UnityEngine.Object.Destroy(root.gameObject);
            Engine.Tick(0f);
            // The bar's OnDestroy reaches the terminal, which then stands alone.
            foreach (GameTerminal terminal in UnityEngine.Object.FindObjectsOfType<GameTerminal>())
                UnityEngine.Object.Destroy(terminal.gameObject);
            typeof(GameTerminal).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Engine.Tick(0f);
        }
    }
}
