/*
 * Runs the shared slot game framework end to end through small subclasses. TestGridData parses
 * ticket JSON and TestGrid builds one TestSlot per cell. TestController plays tickets and routes a
 * finished reveal to the bonus, the prize or the base handler, while TestWinlines shows winline
 * modules. Tickets come from string helpers: Ticket wraps a play with a total prize, Columns is a
 * 5 × 3 symbol grid given column by column, and Prize marks a prize's winning slots, with slot
 * index = column + row × 5. Game tests build everything under one root with NewGame, advance the
 * clock with RunUntil, then destroy the root and tick once more.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Terminal.Tests.Framework
{
    public class TestGridData : AbstractGridData
    {
        /// <summary>
        /// Leaves the data empty; this is the blank instance made for each free play.
        /// </summary>
        public TestGridData()
        {
        }

        /// <summary>
        /// Expectation checks are switched on only when expectation symbols are passed.
        /// </summary>
        public TestGridData(string json, List<SymbolType> expectationSymbols = null) : base(json, new Vector2Int(1, 1), expectationSymbols != null, true, true, expectationSymbols)
        {
        }

        /// <summary>
        /// One blank TestGridData per free play; the free play test shows each one ends up holding
        /// its own winlines and prize.
        /// </summary>
        protected override AbstractGridData[] CreateFreeplaysPlaysGridData(int plays) => Enumerable.Range(0, plays).Select(i => new TestGridData()).ToArray();
    }

    public class TestSymbol : SlotSymbolBase
    {
        private Color tint = Color.white;

        /// <summary>
        /// With no renderer, colour and alpha live only in the tint field.
        /// </summary>
        public override Renderer render => null;
        public override Vector3 position { get => transform.position; set => transform.position = value; }
        public override Vector3 localPosition { get => transform.localPosition; set => transform.localPosition = value; }
        public override Vector3 scale { get => transform.localScale; set => transform.localScale = value; }
        public override Color color { get => tint; set => tint = value; }
        public override float alpha { get => tint.a; set => tint.a = value; }

        public override void SetSortingOrder(int sortingOrder)
        {
        }

        /// <summary>
        /// Raises appear-begin at once and appear-end one frame later, so anything waiting on the
        /// end event sees it arrive a frame after the start.
        /// </summary>
        public override void Appear(bool immediate = false)
        {
            InvokeOnAppearBeginEvent();
            StartCoroutine(AppearEnd());
        }

        private IEnumerator AppearEnd()
        {
            yield return null;
            InvokeOnAppearEndEvent();
        }
    }

    public class TestSlot : AbstractGridSlot
    {
        protected override void Awake()
        {
            // The symbol is attached before base.Awake runs, so the base class finds slotSymbol
            // already set.
            slotSymbol = gameObject.AddComponent<TestSymbol>();
            base.Awake();
        }
    }

    public class TestGrid : AbstractGrid
    {
        protected override void AssembleSlots()
        {
            // One slot per cell of bounds, in index order; OneToBiDimensionalIterator turns each
            // index into the slot's grid coordinates.
            for (int i = 0; i < bounds.x * bounds.y; i++)
            {
                var slot = new GameObject("slot" + i).AddComponent<TestSlot>();
                slot.transform.SetParent(transform);
                slot.SetCoords(bounds.OneToBiDimensionalIterator(i));
                slots.Add(slot);
            }
        }

        protected override void EndReveal()
        {
            // Raises the finished event after the base reveal ends; TestController.Start
            // subscribes RevealInEnded to it, which moves a play on after the reveal.
            base.EndReveal();
            InvokeRevealFinishedEvent();
        }
    }

    public class TestLayout : GameLayout
    {
    }

    public class TestBonus : BonusBase
    {
        public int setups;

        public override void Setup() => setups++;

        /// <summary>
        /// End and Leave let a test finish the bonus by hand: End reports the bonus ended with
        /// true, and Leave reports that its transition out has finished.
        /// </summary>
        public void End() => InvokeOnBonusEndedEvent(true);

        public void Leave() => InvokeOnTransitionOutEndEvent();
    }

    public class TestController : AbstractGameController
    {
        public TestBonus bonus;

        public override int BonusCount => 1;

        /// <summary>
        /// Replaces the grid, layout and ticket samples; each ticket string becomes a TextAsset the
        /// controller can pick from.
        /// </summary>
        public void SetUp(AbstractGrid grid, AbstractGameLayout layout, string samplesFolder, params string[] tickets)
        {
            this.grid = grid;
            this.layout = layout;
            ticketSamplesFolder = samplesFolder;
            ticketSamples = tickets.Select(t => new TextAsset(t)).ToArray();
        }

        protected override void Start()
        {
            base.Start();
            // Subscribed after base.Start, so each finished reveal calls RevealInEnded.
            grid.OnRevealFinishedEvent += RevealInEnded;
        }

        /// <summary>
        /// A bonus ticket starts the bonus, a positive total prize goes to the win outputs, and
        /// only a prize-less, non-bonus ticket takes the base path.
        /// </summary>
        public override void RevealInEnded()
        {
            if (currentData.IsBonus)
                StartBonus();
            else if (currentData.totalPrize > 0)
                AddToWinOutputs(currentData.totalPrize, true);
            else
                base.RevealInEnded();
        }

        protected override BonusBase GetBonus(int index) => bonus;

        /// <summary>
        /// Picks one of the given samples at random; with a single ticket given, every play uses
        /// that ticket.
        /// </summary>
        protected override GRIDDATA BuildGridData<GRIDDATA>() => new TestGridData(ticketSamples[UnityEngine.Random.Range(0, ticketSamples.Length)].text) as GRIDDATA;

        protected override void GenerateGridData(string ticket) => RefineGridData(new TestGridData(ticket));

        /// <summary>
        /// A ticket from the server is parsed the same way as a local one.
        /// </summary>
        public override void OnServerTicketArrival(string rawTicket, int[] balances) => GenerateGridData(rawTicket);
    }

    public class TestModule : AbstractWinlineModule<TestModule, AbstractGridSlot, int>
    {
        protected override IEnumerator InternalIntroAnimation()
        {
            // The intro triggers the animation of every slot on the line; the end step resets them
            // through InternalKill.
            winlineSlots.ForEach(s => s.TriggerAnimation());
            yield return null;
        }

        protected override IEnumerator InternalLoopAnimation()
        {
            yield return null;
        }

        protected override IEnumerator InternalEndAnimation()
        {
            InternalKill();
            yield break;
        }

        protected override void InternalKill() => winlineSlots.ForEach(s => s.ResetAnimation());
    }

    public class TestWinlines : AbstractWinlinesController<TestModule, AbstractGridSlot, int>
    {
        public void SetPrefab(TestModule prefab) => winlineModulePrefab = prefab;
    }

    /// <summary>
    /// The shared game framework's play: a ticket read into grid data, winlines, the controller's
    /// play cycle and its wager, on the engine stand-in.
    /// </summary>
    [Collection("Engine")]
    public class GameFrameworkTests
    {
        private static string Samples(string gameFolder)
        {
            // Walks up from the test binaries' folder until one contains gameFolder; if none does,
            // GetDirectoryName reaches null at the root and Path.Combine throws.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, gameFolder)))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, gameFolder, "tickets");
        }

        private static string Sample(string gameFolder) => File.ReadAllText(Path.Combine(Samples(gameFolder), "sample_ticket.json"));

        /// <summary>
        /// For example, Ticket(p, 300) gives {"ticket":{"total_prize":300},"play":p}.
        /// </summary>
        private static string Ticket(string play, int total = 0) => "{\"ticket\":{\"total_prize\":" + total + "},\"play\":" + play + "}";

        private const string Columns = "[[\"M1\",\"Scatter\",\"M2\"],[\"Scatter\",\"M3\",\"M1\"],[\"M2\",\"M2\",\"M4\"],[\"M1\",\"Scatter\",\"M3\"],[\"M3\",\"M4\",\"M2\"]]";

        /// <summary>
        /// A cell is true when x + y × 5 is listed; Prize(40, 0, 11) marks column 0 row 0 and
        /// column 1 row 2.
        /// </summary>
        private static string Prize(int prize, params int[] slots) =>
            "{\"prize\":" + prize + ",\"symbols\":[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "[" + string.Join(",", Enumerable.Range(0, 3).Select(y => slots.Contains(x + y * 5) ? "true" : "false")) + "]")) + "]}";

        private static void RunUntil(Func<bool> condition, int frames = 2000)
        {
            // Ticks of 0.05 seconds, up to 2000 of them (100 seconds of frame time), stopping as
            // soon as the condition holds; the assert fails if it never does.
            for (int i = 0; i < frames && !condition(); i++)
                Engine.Tick(0.05f);
            Assert.True(condition());
        }

        private static (TestController, TestGrid, TestLayout, GameObject) NewGame(params string[] tickets)
        {
            var root = new GameObject("game");
            var grid = new GameObject("grid").AddComponent<TestGrid>();
            var layout = new GameObject("layout").AddComponent<TestLayout>();
            var controller = root.AddComponent<TestController>();
            grid.transform.SetParent(root.transform);
            layout.transform.SetParent(root.transform);
            // The controller's samples folder is the tickets folder of the 001_XR game, found by
            // Samples.
            controller.SetUp(grid, layout, Samples("001_XR"), tickets);
            // A zero-length tick lets the new components start before the test drives them.
            Engine.Tick(0f);
            return (controller, grid, layout, root);
        }

        [Fact]
        public void SampleTicketIsReadIntoItsSymbolsPrizeAndBonus()
        {
            var data = new TestGridData(Sample("001_XR"));

            // The sample is a 5-column, 3-row grid with one winning line worth 150.
            Assert.Equal(new Vector2Int(5, 3), data.bounds);
            Assert.Equal(new[] { SymbolType.M2, SymbolType.M3, SymbolType.Low, SymbolType.M4, SymbolType.M2 }, data.symbols.Take(5).ToArray());
            Assert.Equal(SymbolType.M1, data.symbols[data.GetIndex(new Vector2Int(2, 1))]);
            WinlineData line = Assert.Single(data.winlinesData);
            // Slots 5, 6 and 7 are columns 0 to 2 of row 1, which gives direction (1, 0).
            Assert.Equal(new List<int> { 5, 6, 7 }, line.slotIndexes);
            Assert.Equal((150, SymbolType.M1, new Vector2Int(1, 0), "line"), (line.prize, line.symbol, line.direction, line.kind));
            Assert.Equal(150, data.totalPrize);
            Assert.False(data.IsBonus);
            Assert.False((bool)data.gameplayRawData["anticipation"]);
        }

        [Theory]
        [InlineData("2", 2)]
        [InlineData("\"bonus3\"", 3)]
        [InlineData("\"none\"", 0)]
        [InlineData("false", 0)]
        public void BonusIsReadFromItsNumberOrName(string bonus, int index)
        {
            var data = new TestGridData(Ticket("{\"symbols\":" + Columns + ",\"bonus\":" + bonus + "}"));

            // A number is taken as the index and "bonusN" as N; "none" and false give 0, which
            // means no bonus.
            Assert.Equal(index, data.bonusIndex);
            Assert.Equal(index > 0, data.IsBonus);
        }

        [Fact]
        public void FreePlaysGetTheirOwnGridsAndWinTheirLinesAndATicketWithoutTotalWinsItsLines()
        {
            string freeplay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(40, 0, 11) + "," + Prize(10, 10) + "]}}";
            // None of these tickets carries a total_prize; the main play's total is its own 30
            // line prize, and free play prizes are not added to it.
            var data = new TestGridData("{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(30, 0, 6) + "],\"gameplay\":{\"freeplays_initial_count\":2},\"freeplays\":[" + freeplay + "," + freeplay + "]}}");

            Assert.Equal(30, data.totalPrize);
            Assert.Equal(2, data.freeplaysData.PlaysCount);
            Assert.Equal(2, data.freeplaysData.initialPlays);
            // Each free play totals its two lines, 40 + 10 = 50.
            Assert.All(data.freeplaysData.plays, play => Assert.Equal(50, play.totalPrize));
            Assert.Equal(new List<int> { 0, 11 }, data.freeplaysData.plays[0].winlinesData[0].slotIndexes);
            // Slots 0 and 6 are column 0 row 0 and column 1 row 1, a diagonal, which gives
            // direction (1, 1).
            Assert.Equal(new Vector2Int(1, 1), data.winlinesData[0].direction);
        }

        [Fact]
        public void ScatterExpectationStartsOnTwoColumnsAndSucceedsOnMore()
        {
            // Scatter lies in columns 0, 1 and 3 at slots 5, 1 and 8, more than two columns, so
            // that expectation succeeds; M2 occupies four slots: 2, 7, 10 and 14.
            var data = new TestGridData(Ticket("{\"symbols\":" + Columns + "}"), new List<SymbolType> { SymbolType.M2 });

            ExpectationData scatter = Assert.Single(data.expectationsData, e => e.scatterExpectation);
            Assert.Equal((SymbolType.Scatter, true), (scatter.symbol, scatter.success));
            Assert.Equal(new[] { 5, 1, 8 }, scatter.slotIndexes);
            ExpectationData top = Assert.Single(data.expectationsData, e => !e.scatterExpectation);
            Assert.Equal((SymbolType.M2, 4), (top.symbol, top.slotIndexes.Length));
        }

        [Fact]
        public void WinlinesShowTheirSlotsAndTotalTheirPrizes()
        {
            var (controller, grid, layout, root) = NewGame();
            // Two lines of 20 and 35 make 55; their slots 0, 11 and 5, 1 are listed in line order.
            var data = new TestGridData(Ticket("{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(20, 0, 11) + "," + Prize(35, 5, 1) + "]}"));
            var winlines = new GameObject("winlines").AddComponent<TestWinlines>();
            winlines.transform.SetParent(root.transform);
            var prefab = new GameObject("module").AddComponent<TestModule>();
            prefab.transform.SetParent(root.transform);
            winlines.SetPrefab(prefab);

            bool shown = false;
            winlines.StartCoroutine(Shown(winlines.ShowWinlines(grid.Slots, data.winlinesData, 0), () => shown = true));
            RunUntil(() => shown);

            Assert.Equal(55, winlines.TotalPrize);
            Assert.Equal(new[] { 0, 11, 5, 1 }, winlines.AllWinlineSlots.Select(s => grid.Slots.IndexOf(s)).ToArray());
            // The 15 slots minus the four on winlines leave 11.
            Assert.Equal(11, winlines.NonWinlineSlots.Count);
            Assert.True(winlines.IsLoopingRunning);
            // Ending the lines removes every module and stops the loop.
            winlines.EndWinlines(false);
            Assert.Empty(winlines.Winlines);
            Assert.False(winlines.IsLoopingRunning);
            UnityEngine.Object.Destroy(root);
            Engine.Tick(0f);
        }

        private static IEnumerator Shown(Coroutine routine, Action done)
        {
            yield return routine;
            done();
        }

        [Fact]
        public void LocalPlayTakesTheWagerRevealsTheTicketPaysItsPrizeAndGoesBackToIdle()
        {
            var (controller, grid, layout, root) = NewGame();
            // Starts with 1000: the play takes the 25 wager at once, leaving 975, and after the
            // reveal the 150 win brings it to 1125.
            PulltabsPlayer.Instance.SetCashAmount(1000);
            int idle = 0, started = 0;
            controller.OnGameIdleEvent += () => idle++;
            controller.OnPlayStartEvent += () => started++;

            controller.PlayLocalGame();

            Assert.Equal((GameController.GameState.PLAYING, 975, 1), (controller.gameState, controller.CashAmount, started));
            RunUntil(() => idle > 0);
            Assert.Equal((GameController.GameState.IDLE, 1125, 150, 1), (controller.gameState, controller.CashAmount, layout.WinOutput, idle));
            Assert.Equal(controller.currentData.symbols, grid.Slots.Select(s => s.Symbol).ToArray());
            // Once idle, every slot shows its ticket symbol and none is still appearing, hiding or
            // expecting.
            Assert.All(grid.Slots, s => Assert.False(s.isAppearing || s.isHiding || s.isExpecting));
            UnityEngine.Object.Destroy(root);
            Engine.Tick(0f);
        }

        [Fact]
        public void BonusTicketIsHandedToItsBonusItsPrizeIsPaidWhenTheBonusEndsAndThePlayEndsWhenItHasLeft()
        {
            // The only sample is a bonus ticket, bonus 1, with a total prize of 300.
            var (controller, grid, layout, root) = NewGame(Ticket("{\"symbols\":" + Columns + ",\"bonus\":1}", 300));
            controller.bonus = root.AddComponent<TestBonus>();
            PulltabsPlayer.Instance.SetCashAmount(100);
            int idle = 0;
            controller.OnGameIdleEvent += () => idle++;

            controller.PlayLocalGame();
            RunUntil(() => controller.bonus.setups == 1);

            // 100 minus the 25 wager is 75, and the game stays in BONUS, not idle, while the bonus
            // runs.
            Assert.Equal((GameController.GameState.BONUS, true, 75, 0), (controller.gameState, controller.InBonus, controller.CashAmount, idle));
            // The prize is paid when the bonus ends; the play ends once the bonus has left the screen.
            bool shown = false;
            layout.OnWinOutputRollupEndedEvent += () => shown = true;
            controller.bonus.End();
            RunUntil(() => shown);
            // 75 + 300 = 375, while idle is still 0.
            Assert.Equal((375, 0), (controller.CashAmount, idle));
            controller.bonus.Leave();
            RunUntil(() => idle > 0);
            Assert.Equal((GameController.GameState.IDLE, 375, 300), (controller.gameState, controller.CashAmount, layout.WinOutput));
            UnityEngine.Object.Destroy(root);
            Engine.Tick(0f);
        }

        [Fact]
        public void WagerChangesStayWithinTheWagerList()
        {
            var (controller, grid, layout, root) = NewGame();
            var announced = new List<int>();
            controller.OnWagerChangeEvent += announced.Add;

            // Index 2 announces 100; out-of-range 99 and -1 are held to 500 and 25; the default is
            // index 0, worth 25.
            controller.ChangeWager(2);
            controller.ChangeWager(99);
            controller.ChangeWager(-1);
            controller.ChangeToDefaultWager();

            Assert.Equal(new[] { 100, 500, 25, 25 }, announced);
            Assert.Equal((0, 25), (controller.WagerIndex, controller.GetCurrWagerAmount()));
            UnityEngine.Object.Destroy(root);
            Engine.Tick(0f);
        }
    }
}
