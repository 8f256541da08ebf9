/*
 * Plays CT tickets through the loaded controller and checks what the game makes of them: the
 * parsed grid data, the grid's symbols, the winline frames, and which bonus controller runs.
 * Tickets are JSON built from the shared Columns plus a play fragment. CTTests and CTBonusTests
 * share these helpers through CTPlays, each with its own LobbyFixture. Both sit in the "Simulator
 * ports" collection, so xUnit never runs them in parallel.
 */
using System;
using System.Linq;
using System.Reflection;
using CT;
using UnityEngine;
using Xunit;

namespace Terminal.Tests.Games
{
    /// <summary>
    /// The CT game (007) as the lobby loads it, played with BUTTON3 on tickets dealt by the
    /// server stand-in.
    /// </summary>
    public abstract class CTPlays : GamePlays
    {
        protected CTPlays(LobbyFixture fixture) : base(fixture)
        {
        }

        /// <summary>CT picked in the lobby, with a bill's credit.</summary>
        protected CTGameController Game() => Game<CTGameController>("CT");

        protected static string Sample() => LobbyFixture.Sample("007_CT");

        /// <summary>
        /// There are five columns of three. The grid reads them row by row, so slot index = row * 5
        /// + column. Slot 13 is row 2, column 3, which is s11, and slots 10..12 are the bottom row.
        /// </summary>
        protected const string Columns = "[[\"s3\",\"s1\",\"s9\"],[\"s4\",\"s10\",\"s1\"],[\"s2\",\"s3\",\"s1\"],[\"s9\",\"s4\",\"s11\"],[\"s0\",\"s2\",\"s20\"]]";

        /// <summary>
        /// The play fragment is spliced in after "symbols" as further members of the play object.
        /// It must therefore be comma-separated JSON members without enclosing braces.
        /// </summary>
        protected static string Ticket(int total, string play) => "{\"ticket\":{\"total_prize\":" + total + "},\"play\":{\"symbols\":" + Columns + "," + play + "}}";

        /// <summary>
        /// The play's result is expected to be CT grid data; any other type fails the cast.
        /// </summary>
        protected CT_GridData Play(string ticket) => (CT_GridData)t.Play(Game(), ticket);
    }

    /// <summary>
    /// Plays of CT's base game: its tickets read into CT grid data, the grid showing them, and
    /// the prize of their winlines.
    /// </summary>
    [Collection("Simulator ports")]
    public class CTTests : CTPlays, IClassFixture<LobbyFixture>
    {
        public CTTests(LobbyFixture fixture) : base(fixture)
        {
        }

        [Fact]
        public void BUTTON3PlaysTheSampleTicketThroughTheGridAndItsWinlineAndCreditsItsPrize()
        {
            CT_GridData sample = Play(Sample());
            // The 5x3 bounds match Columns, and the sample pays 100 with no bonus and no
            // anticipation.
            Assert.Equal((new Vector2Int(5, 3), 100, 0, false), (sample.bounds, sample.totalPrize, sample.bonusIndex, sample.hasAnticipation));
            // The first five symbols are the first entry of each column, which shows the
            // row-by-row order.
            Assert.Equal(new[] { SymbolType.s3, SymbolType.s4, SymbolType.s2, SymbolType.s9, SymbolType.s0 }, sample.symbols.Take(5).ToArray());
            Assert.Equal(new[] { 5, 11, 12 }, sample.winlinesData.Single().slotIndexes);
            Assert.Equal(SymbolType.s3, Game().baseGrid.slotsList[0].Symbol);
        }

        // A ticket read as the loaded controller reads the server's (OnServerTicketArrival).
        private CT_GridData Read(string ticket) =>
            new CT_GridData(ticket, new Vector2Int(1, 1), true, true, true, Game().Grid.ExpectationSymbols, Game().Grid.RemovedSymbolsForScatterExpectations, Game().ServerData.GetCurrentPaytable());

        [Fact]
        public void WinlinesOfAWinningTicketTotalItsPrizeAndComeRowByRow()
        {
            CT_GridData data = Read(Ticket(65, "\"prizes\":[" + Prize(40, 10, 11, 12) + "," + Prize(25, 0, 1, 2) + "]"));
            Assert.Equal(65, data.totalPrize);
            // The ticket lists the 40 line (row 2) before the 25 line (row 0). The data orders
            // them by row, so 25 comes first.
            Assert.Equal(new[] { 25, 40 }, data.winlinesData.Select(w => w.prize).ToArray());
            Assert.Equal(new[] { 10, 11, 12 }, data.winlinesData[1].slotIndexes);

            // A zero-total bonus ticket: bonus 1 with anticipation and a collect gameplay sets all
            // four flags checked below.
            CT_GridData server = Read(Ticket(0, "\"bonus\":1,\"prizes\":[],\"gameplay\":{\"anticipation\":true,\"bonus\":\"collect\"}"));
            Assert.Equal((1, true, true, true), (server.bonusIndex, server.IsBonus, server.hasAnticipation, server.HasCollectorFeature));
            Assert.Equal(SymbolType.s11, server.symbols[13]);
        }

        [Fact]
        public void EveryWinlineSlotHasAFrameInTheIntroAfterALongerLineOfAnEarlierPlay()
        {
            CTGameController game = Game();
            Play(Ticket(40, "\"prizes\":[" + Prize(40, 10, 11, 12, 13, 14) + "]"));
            int framed = 0;
            // Counts active frames only among each winline's first WinlineSlots.Count frames.
            // Frames left on from a longer earlier line therefore do not add to the count.
            Action<AbstractWinlinesController<CTWinlineModuleBase<CT_GridSlotBase, CT_GridSlotSymbol>, CT_GridSlotBase, CT_WinlineControllerData>> intro = winlines =>
                framed = winlines.Winlines.Sum(w => w.slotFrames.Take(w.WinlineSlots.Count).Count(f => f.gameObject.activeSelf));
            game.WinlineController.OnWinlinesIntroStartedEvent += intro;
            // The first line takes the first module, whose last two frames were on 13 and 14.
            Play(Ticket(65, "\"prizes\":[" + Prize(25, 0, 1, 2) + "," + Prize(40, 5, 6, 7, 13, 14) + "]"));
            // Unhooked so later plays in this fixture cannot change framed.
            game.WinlineController.OnWinlinesIntroStartedEvent -= intro;
            // The 3-slot line and the 5-slot line need 3 + 5 = 8 frames.
            Assert.Equal(8, framed);
        }
    }

    /// <summary>
    /// CT's bonus tickets (free spins, wheel), played one after another in a terminal of its own.
    /// </summary>
    [Collection("Simulator ports")]
    public class CTBonusTests : CTPlays, IClassFixture<LobbyFixture>
    {
        public CTBonusTests(LobbyFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// One free play paying 30 on slots 0..2, each awarding one more play; FreePlays repeats it
        /// twice with an initial count of 2.
        /// </summary>
        private static readonly string FreePlay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(30, 0, 1, 2) + "],\"gameplay\":{\"freeplays_award\":1}}}";

        private static readonly string FreePlays = "\"freeplays\":[" + FreePlay + "," + FreePlay + "],\"gameplay\":{\"freeplays_initial_count\":2}";

        [Fact]
        public void AFreeSpinTicketGoesThroughTheFreeSpinBonusAndComesBack()
        {
            CTGameController game = Game();
            // In these tickets, bonus 2 leads to the free-spin controller and bonus 1 to the
            // wheel.
            Assert.IsType<CT_FreeSpinController>(PlayBonus(game, Ticket(60, "\"bonus\":2,\"prizes\":[]," + FreePlays)));
            var plays = (CT_FreeplaysData)game.currentData.freeplaysData;
            Assert.Equal((2, 2, 30), (plays.plays.Length, plays.initialPlays, plays.plays[1].totalPrize));
            Assert.Equal(new[] { 1, 1 }, plays.awards);
        }

        [Fact]
        public void AWheelTicketWithAWinlineGoesThroughTheWheelBonusAndComesBack()
        {
            Assert.IsType<CT_WheelBonusController>(PlayBonus(Game(), Ticket(60, "\"bonus\":1,\"prizes\":[" + Prize(20, 5, 6, 7) + "]," + FreePlays)));
        }

        [Fact]
        public void ASkipInAWheelBonusAfterAnotherStartsItsOutTransitionOnce()
        {
            CTGameController game = Game();
            string wheel = Ticket(60, "\"bonus\":1,\"prizes\":[]," + FreePlays);
            var bonus = (CT_WheelBonusController)PlayBonus(game, wheel);
            // The play is handed back at the prize popup; the bonus leaves the screen after it.
            t.RunUntil(() => !CT_BonusBase.IsPlaying);
            // The skip button on the screen, pressed once the next bonus's spins start.
            GenericButton skip = ((CT_InfoPanel)typeof(CT_BonusBase).GetField("infoPanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bonus)).SkipButton;
            bool started = false, pressed = false;
            Action<int> start = index => started = true;
            game.OnBonusStartEvent += start;
            // Each frame, the callback presses skip at most once. It waits until the next bonus
            // has started, shows a prize above zero, and the button is enabled.
            HostUpdate press = new GameObject("press skip").AddComponent<HostUpdate>();
            press.frame = () => { if (started && bonus.CurrentPrizeValue > 0 && !pressed && !skip.Disabled) { pressed = true; skip.DoSimulateClick(); } };
            int outs = 0;
            Action leaving = () => outs++;
            // The out-transition handler hangs on the first play's controller. The assert expects
            // exactly one out for the second wheel play, even with the skip pressed.
            bonus.OnTransitionOutStartEvent += leaving;
            PlayBonus(game, wheel);
            t.RunUntil(() => !CT_BonusBase.IsPlaying);
            // Frames keep running for about a second under a stop condition that never holds. A
            // late second out-transition would still be counted.
            UnityEngine.Engine.Run(() => false, TimeSpan.FromSeconds(1));
            bonus.OnTransitionOutStartEvent -= leaving;
            game.OnBonusStartEvent -= start;
            // Destroy removes the pressing helper at the end of the frame, so its callback does
            // not carry into later tests.
            UnityEngine.Object.Destroy(press.gameObject);
            Assert.Equal((true, 1), (pressed, outs));
        }
    }
}
