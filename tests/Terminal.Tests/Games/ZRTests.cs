/*
 * Tests how ZR tickets are read and how its bonuses play. ZRTests registers the games, loads the
 * ZR scene additively and takes the loaded controller after one zero-length frame. It then builds
 * ZRGridData from JSON with that grid's expectation symbols and current paytable, and Dispose
 * unloads the scene and clears the terminal singleton for the next test. ZRBonusTests plays whole
 * bonus tickets through the shared lobby fixture and checks which bonus ran and what it shows.
 * Slots count row by row across the 5 by 3 grid, so slot = column + row × 5.
 */
using System;
using System.Linq;
using System.Reflection;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using Games.ZR._Scripts;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Terminal.Tests.Games
{
    /// <summary>
    /// The ZR game (002) as the host's scene registry loads it (the lobby's SceneLoader asks the
    /// engine stand-in for it by name), on the engine stand-in: its tickets read into ZR grid data
    /// as the loaded controller reads a server ticket, and the prize of its winlines.
    /// </summary>
    [Collection("Engine")]
    public class ZRTests : IDisposable
    {
        private readonly ZRGameController game;

        public ZRTests()
        {
            Cabinet.hardwareControl ??= new HardwareControl(); // as CabinetMain sets it before any scene
            // Registering first lets the load below find the ZR scene by name.
            TerminalHost.Scenes.RegisterGames();
            SceneManager.LoadSceneAsync("ZR", LoadSceneMode.Additive);
            Engine.Tick(0f);
            game = (ZRGameController)AbstractGameController.Instance;
        }

        public void Dispose()
        {
            // The scene goes, with the terminal made on demand while it woke.
            SceneManager.UnloadSceneAsync("ZR");
            UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<GameTerminal>()?.gameObject);
            Engine.Tick(0f);
            // Clears GameTerminal's private static instance so the next test does not find the
            // terminal destroyed above.
            typeof(GameTerminal).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        private static string Sample() => LobbyFixture.Sample("002_GamesZRScripts");

        /// <summary>
        /// Five columns of three symbols, listed top to bottom. Column 4, row 1 is BUF_VIN_ORANGE,
        /// which is slot 4 + 1 × 5 = 9.
        /// </summary>
        private const string Columns = "[[\"BUF_VIN_RED\",\"CHR_WHITE\",\"BUF_VIN_BLUE\"],[\"BUF_VIN_RED\",\"CHR_GREEN\",\"BUF_VIN_ORANGE\"],[\"CHR_GREEN\",\"BUF_VIN_YELLOW\",\"CHR_WHITE\"],[\"CHR_ORANGE\",\"CHR_GREEN\",\"BUF_VIN_BLUE\"],[\"CHR_YELLOW\",\"BUF_VIN_ORANGE\",\"CHR_GREEN\"]]";

        /// <summary>
        /// Builds one array per column with a flag per row, true where column + row × 5 is listed.
        /// For example, Prize(25, 0, 1, 2) marks the top row of columns 0 to 2.
        /// </summary>
        private static string Prize(int prize, params int[] slots) =>
            "{\"prize\":" + prize + ",\"symbols\":[" + string.Join(",", Enumerable.Range(0, 5).Select(x => "[" + string.Join(",", Enumerable.Range(0, 3).Select(y => slots.Contains(x + y * 5) ? "true" : "false")) + "]")) + "]}";

        /// <summary>
        /// A free play winning 30 on the top row, with multiplier 3, a linked prize of 50 on slots
        /// 5 and 6 (middle row, columns 0 and 1), a raw play prize of 80 and one award.
        /// </summary>
        private static readonly string FreePlay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(30, 0, 1, 2) + "],\"freeplay_multiplier\":3,\"linked_prizes\":[" + Prize(50, 5, 6) + "],\"freeplays_raw_play_prize\":80,\"gameplay\":{\"freeplays_award\":1}}}";

        private static string Ticket(string play) => "{\"play\":{\"symbols\":" + Columns + "," + play + "}}";

        // As the loaded ZRGameController reads a server ticket (OnServerTicketArrival).
        private ZRGridData Read(string ticket)
        {
            ZRGrid grid = game.GetGrid<ZRGrid>();
            return new ZRGridData(ticket, new Vector2Int(1, 1), true, true, true, grid.ExpectationSymbols, grid.RemovedSymbolsForScatterExpectations, game.ServerData.GetCurrentPaytable());
        }

        /// <summary>
        /// The bonus index picks the bonus. Both free plays are identical, and
        /// freeplays_initial_count sets the starting number of plays.
        /// </summary>
        private static string BonusTicket(int bonus) =>
            Ticket("\"bonus\":" + bonus + ",\"prizes\":[],\"freeplays\":[" + FreePlay + "," + FreePlay + "],\"gameplay\":{\"freeplays_initial_count\":2}");

        [Fact]
        public void SampleAndServerTicketsBecomeZRGridData()
        {
            ZRGridData sample = Read(Sample());
            Assert.Equal((new Vector2Int(5, 3), 200, 0, false), (sample.bounds, sample.totalPrize, sample.bonusIndex, sample.hasAnticipation));
            Assert.Equal(new[] { SymbolType.BUF_VIN_RED, SymbolType.BUF_VIN_RED, SymbolType.BUF_VIN_RED, SymbolType.BUF_VIN_RED, SymbolType.CHR_YELLOW }, sample.symbols.Take(5).ToArray());
            Assert.Equal(new[] { 0, 1, 2, 3 }, sample.winlinesData.Single().slotIndexes);

            ZRGridData server = Read(Ticket("\"bonus\":1,\"prizes\":[],\"gameplay\":{\"anticipation\":true,\"bonus\":\"collect\"}"));
            // Bonus 1 makes this a bonus ticket, anticipation is read from gameplay, and the
            // "collect" bonus turns on the collector feature.
            Assert.Equal((1, true, true, true), (server.bonusIndex, server.IsBonus, server.hasAnticipation, server.HasCollectorFeature));
            Assert.Equal(SymbolType.BUF_VIN_ORANGE, server.symbols[9]);
        }

        [Fact]
        public void WinlinesOfAWinningTicketTotalItsPrizeAndComeRowByRow()
        {
            ZRGridData data = Read(Ticket("\"prizes\":[" + Prize(40, 10, 11, 12) + "," + Prize(25, 0, 1, 2) + "]"));

            Assert.Equal(65, data.totalPrize);
            // The total is 40 + 25 = 65. The top-row line (slots 0 to 2, prize 25) comes first,
            // although the ticket lists it second.
            Assert.Equal(new[] { 25, 40 }, data.winlinesData.Select(w => w.prize).ToArray());
            Assert.Equal(new[] { 10, 11, 12 }, data.winlinesData[1].slotIndexes);
        }

        [Fact]
        public void ExtendedPlaysAndMultiplierTicketsReadTheirFreePlays()
        {
            ZRFreeplaysData extended = (ZRFreeplaysData)Read(BonusTicket(1)).freeplaysData;
            Assert.Equal((2, 2, 30, 80), (extended.plays.Length, extended.initialPlays, extended.plays[1].totalPrize, extended.rawPlayPrize));
            Assert.Equal(new[] { 1, 1 }, extended.awards);
            // prizes is indexed by play, column and row. The linked slots 5 and 6 are [0][0][1]
            // and [0][1][1], while slot 0 stays 0 even though it lies on the regular winline.
            Assert.Equal((50, 50, 0), (extended.prizes[0][0][1], extended.prizes[0][1][1], extended.prizes[0][0][0]));
            Assert.Equal(3, ((ZRGridData)Read(BonusTicket(3)).freeplaysData.plays[0]).FreeplayMultiplier);
        }
    }
}

namespace Terminal.Tests.Games
{
    /// <summary>ZR's bonus tickets, played with BUTTON3 in ZR as the lobby loads it.</summary>
    [Collection("Simulator ports")]
    public class ZRBonusTests : GamePlays, IClassFixture<LobbyFixture>
    {
        /// <summary>
        /// The class shares one LobbyFixture, and the Simulator ports collection keeps it from
        /// running beside the hardware bridge test.
        /// </summary>
        public ZRBonusTests(LobbyFixture fixture) : base(fixture)
        {
        }

        private const string Columns = "[[\"BUF_VIN_RED\",\"CHR_WHITE\",\"BUF_VIN_BLUE\"],[\"BUF_VIN_RED\",\"CHR_GREEN\",\"BUF_VIN_ORANGE\"],[\"CHR_GREEN\",\"BUF_VIN_YELLOW\",\"CHR_WHITE\"],[\"CHR_ORANGE\",\"CHR_GREEN\",\"BUF_VIN_BLUE\"],[\"CHR_YELLOW\",\"BUF_VIN_ORANGE\",\"CHR_GREEN\"]]";

        [Theory]
        [InlineData(1, typeof(ZRExtendedPlaysBonus))]
        [InlineData(2, typeof(ZRMultiplierHnRPlaysBonus))]
        [InlineData(3, typeof(ZRLockedRowHnRBonus))]
        public void ABonusTicketGoesThroughItsBonusAndComesBack(int bonus, Type kind)
        {
            // This free play's only prize is 30 on the top row. The ticket's total_prize of 80
            // therefore matches the main line's 20 plus 30 for each of the two free plays.
            string freePlay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(30, 0, 1, 2) + "],\"gameplay\":{\"freeplays_award\":1}}}";
            // The ticket's winline shows before the bonus starts.
            BonusBase played = PlayBonus(Game<ZRGameController>("ZR"), "{\"ticket\":{\"total_prize\":80},\"play\":{\"symbols\":" + Columns + ",\"bonus\":" + bonus + ",\"prizes\":[" + Prize(20, 5, 6, 7) + "],\"freeplays\":[" + freePlay + "," + freePlay + "],\"gameplay\":{\"freeplays_initial_count\":2}}}");
            // Bonus 1, 2 and 3 must start exactly ZRExtendedPlaysBonus, ZRMultiplierHnRPlaysBonus
            // and ZRLockedRowHnRBonus.
            Assert.IsType(kind, played);
        }

        [Fact]
        public void TheLockedRowBonusRevealsTheGoldCoinsOfItsPlay()
        {
            string freePlay = "{\"play\":{\"symbols\":" + Columns + ",\"prizes\":[" + Prize(30, 0, 1, 2) + "],\"gameplay\":{\"freeplays_award\":1}}}";
            // A gold coin (G_20) in the middle of the played grid, slot 7.
            string goldPlay = freePlay.Replace("[\"CHR_GREEN\",\"BUF_VIN_YELLOW\",\"CHR_WHITE\"]", "[\"CHR_GREEN\",\"G_20\",\"CHR_WHITE\"]");
            var locked = (ZRLockedRowHnRBonus)PlayBonus(Game<ZRGameController>("ZR"), "{\"ticket\":{\"total_prize\":80},\"play\":{\"symbols\":" + Columns + ",\"bonus\":3,\"prizes\":[" + Prize(20, 5, 6, 7) + "],\"freeplays\":[" + freePlay + "," + goldPlay + "],\"gameplay\":{\"freeplays_initial_count\":2}}}");
            // m_Grid is private, so it is read by reflection once the bonus has ended.
            var grid = (ZRLockedHnRGrid)typeof(ZRLockedRowHnRBonus).GetField("m_Grid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(locked);
            // The G_20 placed in column 2, row 1 is expected to read as Gold_Coin.
            Assert.Equal(SymbolType.Gold_Coin, grid.slotsList[7].Symbol);
        }
    }
}
