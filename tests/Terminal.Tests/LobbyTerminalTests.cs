using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using com.telbeno.cabinet;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using HardwareSimulator;
using StandInServer;
using Xunit;
using Engine = UnityEngine.Engine;
using GameObject = UnityEngine.GameObject;
using Object = UnityEngine.Object;

namespace Terminal.Tests
{
    /// <summary>
    /// The terminal as its host starts it: CabinetMain and the scene of GameTerminal with its
    /// screens, on the engine stand-in's frame loop, with the hardware simulator's window and the
    /// server stand-in with its Pix routes in this process.
    /// </summary>
    public sealed class LobbyFixture : TerminalRun
    {
        public const string Serial = "LOBBY001";
        public PixRoutes pix;
        public LobbyRoutes lobby;
        public readonly GameTerminal terminal;

        public LobbyFixture() : base(Serial)
        {
            terminal = TerminalHost.Scenes.LoadLobby();
            TerminalHost.Scenes.RegisterGames();
        }

        protected override void AddRoutes()
        {
            cabinet.Credit = 700;
            lobby = new LobbyRoutes(server);
            pix = new PixRoutes(server, cabinet, lobby);
        }

        public ScreenController screens => terminal.screenController;

        public void RunUntil(Func<bool> done)
        {
            Assert.True(Engine.Run(done, TimeSpan.FromSeconds(40)), "timed out in " + Cabinet.FSM.currentStateName + " / " + Cabinet.gameFSM.getCurrentState()?.getState() + " / " + Cabinet.hardwareControl.ContextOwner);
        }

        /// <summary>Waits for the enabled cabinet and the game in its lobby, holding the lobby's buttons.</summary>
        public void InLobby()
        {
            RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED) && Cabinet.gameFSM.isInState(GameState.LOBBY)
                && Cabinet.hardwareControl.containsAny(ControlContext.LOBBY));
        }

        /// <summary>Clicks a bill on the simulator's bill acceptor and waits for its credit, the cash-in over.</summary>
        public void InsertBill()
        {
            int credit = Cabinet.model.credit_meter;
            OnSimulator(c => c.OfType<BillAcceptorPage>().First().button2.PerformClick());
            RunUntil(() => Cabinet.model.credit_meter > credit && !Cabinet.hardwareControl.containsAny(ControlContext.CASHIN));
        }

        /// <summary>Presses and releases a button on the simulator's buttons panel.</summary>
        public void Press(string button)
        {
            OnSimulator(c =>
            {
                CheckBox box = c.OfType<CheckBox>().First(x => x.Text == button);
                box.Checked = true;
                box.Checked = false;
            });
        }

        /// <summary>In the lobby, BUTTON2 steps to the game and BUTTON3 loads it; waits for the game, idle, to show.</summary>
        public AbstractGameController Pick(string game)
        {
            InLobby();
            RunUntil(() => Object.FindObjectOfType<Lobby.LobbyGamesHandler>().games.Count == 3);
            // The cycler, reset, leaves every icon unselected with none chosen: BUTTON2 steps until only the game is.
            Func<bool> chosen = () => Object.FindObjectsOfType<Lobby.LobbyGameIcon>().Where(icon => icon.Selected).Select(icon => icon.GameData?.gameTitle).SequenceEqual(new[] { game });
            for (int i = 0; i < 4 && !chosen(); i++)
            {
                Press("BUTTON2");
                Engine.Run(() => false, TimeSpan.FromMilliseconds(500));
            }
            bool ready = false;
            Action faded = () => ready = true;
            SceneLoader.OnLoadScreenFadeStartEvent += faded;
            Press("BUTTON3");
            RunUntil(() => ready && Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE));
            SceneLoader.OnLoadScreenFadeStartEvent -= faded;
            Assert.Equal(game, terminal.SelectedGame);
            return AbstractGameController.Instance;
        }

        /// <summary>
        /// Deals the ticket, presses BUTTON3 and waits for the game back to idle with the server's
        /// credit less the wager plus the prize; gives the play's grid data.
        /// </summary>
        public AbstractGridData Play(AbstractGameController game, string ticket)
        {
            Newtonsoft.Json.Linq.JObject dealt = Newtonsoft.Json.Linq.JObject.Parse(ticket);
            lock (lobby.Deck)
                lobby.Deck.Enqueue(dealt);
            int after = cabinet.Credit - game.CurrentWager + (int)dealt["ticket"]["total_prize"];
            bool idle = false;
            Action ended = () => idle = true;
            game.OnGameIdleEvent += ended;
            Press("BUTTON3");
            RunUntil(() => idle && cabinet.Credit == after && Cabinet.model.credit_meter == after);
            game.OnGameIdleEvent -= ended;
            // Idle again, the game holds the buttons (after a bonus too).
            Assert.True(Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE) && Cabinet.hardwareControl.ContextOwner == ControlContext.GAME_IDLE);
            return game.currentData;
        }

        /// <summary>A game's sample ticket, from its folder's tickets.</summary>
        public static string Sample(string folder)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, folder)))
                dir = Path.GetDirectoryName(dir);
            return File.ReadAllText(Path.Combine(dir, folder, "tickets", "sample_ticket.json"));
        }

        /// <summary>The game's home button: the game is unloaded and the lobby holds the buttons again.</summary>
        public void BackToLobby()
        {
            AbstractGameController game = AbstractGameController.Instance;
            game.ButtonBar.MenuButton.DoSimulateClick();
            InLobby();
            RunUntil(() => AbstractGameController.Instance == null);
            Assert.False(game);
        }
    }

    [Collection("Simulator ports")]
    public partial class LobbyTerminalTests : IClassFixture<LobbyFixture>
    {
        private readonly LobbyFixture t;

        public LobbyTerminalTests(LobbyFixture fixture)
        {
            t = fixture;
        }

        [Fact]
        public void TheGameStateMachineGoesFromStartUpToTheLobbyOnceTheCabinetIsEnabled()
        {
            t.InLobby();
            Assert.False(t.screens.startupScreen.IsActive);
            Assert.True(Cabinet.hardwareControl.containsAny(ControlContext.CABINET_ENABLED));
        }

        [Theory]
        [InlineData("XR", "001_XR")]
        [InlineData("ZR", "002_GamesZRScripts")]
        [InlineData("CT", "007_CT")]
        public void APickedGamePlaysATicketOnBUTTON3AndItsHomeButtonGoesBackToTheLobby(string title, string folder)
        {
            t.InLobby();
            t.InsertBill();
            AbstractGameController game = t.Pick(title);
            Newtonsoft.Json.Linq.JObject ticket = Newtonsoft.Json.Linq.JObject.Parse(LobbyFixture.Sample(folder));
            lock (t.lobby.Deck)
                t.lobby.Deck.Enqueue(ticket);
            // BUTTON1 in the game opens the cash-out screen, left with its cancel.
            t.Press("BUTTON1");
            t.RunUntil(() => t.screens.cashOutScreen.IsActive);
            t.screens.cashOutScreen.OnCancelClick();
            int before = t.cabinet.Credit;
            int wager = game.CurrentWager;
            Func<int> plays = () => LogHelper.readHistoricalLog().Count(line => line.EndsWith("ENTERED GAME PLAY"));
            int played = plays();

            bool ended = false;
            GameTerminal.Instance.OnGameplayEnded += () => ended = true;
            t.Press("BUTTON3");
            int after = before - wager + (int)ticket["ticket"]["total_prize"];
            t.RunUntil(() => t.cabinet.Credit == after && Cabinet.model.credit_meter == after);
            // The game state machine took the dealt ticket from idle into BASE_GAME_PLAYING.
            t.RunUntil(() => plays() > played);
            // The grid's reveal and the winlines end the play, and the game is idle again.
            t.RunUntil(() => ended && game.gameState == GameController.GameState.IDLE);
            Assert.True(Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE) && Cabinet.hardwareControl.ContextOwner == ControlContext.GAME_IDLE);
            // The winline's line, in the paytable the server gave the game, lies over its winning slots.
            WinlineData win = game.currentData.winlinesData.Single();
            Assert.Equal(win.slotIndexes, game.CurrentPaytable.MainLogic.lineMatchPatterns[win.line].coordsList.Select(game.currentData.GetIndex).Take(win.slotIndexes.Count));
            t.BackToLobby();
        }

        /// <summary>key1 on the simulator opens the operator menu, in the cabinet and the game state machine.</summary>
        private void OperatorKey()
        {
            // The lobby, entered again as the cabinet is enabled, is given a moment, as a person would.
            Engine.Run(() => false, TimeSpan.FromMilliseconds(500));
            t.Press("key1");
            t.RunUntil(() => Cabinet.FSM.isInState(CabinetState.OPERATOR) && Cabinet.gameFSM.isInState(GameState.OPERATOR) && t.screens.operatorMenuScreen.IsActive);
        }

        [Fact]
        public void TheOperatorKeyOpensTheOperatorMenuInTheLobbyAndItsExitOrTheServerLeavesIt()
        {
            t.InLobby();
            OperatorKey();
            t.screens.operatorMenuScreen.OnExitClick();
            t.InLobby();
            Assert.Equal(ControlContext.LOBBY, Cabinet.hardwareControl.ContextOwner);
            // The server enabling the terminal asks the open menu to close.
            OperatorKey();
            t.cabinet.SetEnabled(true);
            t.InLobby();
            Assert.False(t.screens.operatorMenuScreen.IsActive);
        }

        [Theory]
        [InlineData("XR")]
        [InlineData("CT")]
        public void TheOperatorKeyInAGameOpensTheOperatorMenuAndItsExitGoesBackToTheGame(string title)
        {
            t.InLobby();
            AbstractGameController game = t.Pick(title);
            OperatorKey();
            t.screens.operatorMenuScreen.OnExitClick();
            t.RunUntil(() => Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED) && Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE)
                && Cabinet.hardwareControl.ContextOwner == ControlContext.GAME_IDLE);
            Assert.Same(game, AbstractGameController.Instance);
            t.BackToLobby();
        }

        [Fact]
        public void GameInformationInAGameGivesTheGameTheWagerOfTheSelectedForm()
        {
            t.InLobby();
            AbstractGameController game = t.Pick("XR");
            string before = t.terminal.selectedForm;
            int wager = 0;
            Action<int> changed = w => wager = w;
            game.OnWagerChangeEvent += changed;
            try
            {
                // The form chosen costs 100 a play; the game information that comes in moves the game to it.
                t.terminal.selectedForm = "XR-100";
                t.terminal.RequestGameInformation("XR");
                t.RunUntil(() => wager != 0);
                Assert.Equal(100, game.CurrentWager);
            }
            finally
            {
                game.OnWagerChangeEvent -= changed;
                t.terminal.selectedForm = before;
            }
            t.BackToLobby();
        }

        [Fact]
        public void AnOpenDoorShowsTheDisabledScreenWithItsTiltAndTheLobbyComesBackWhenItCloses()
        {
            t.InLobby();
            Func<IEnumerable<Control>, CheckBox> main = c => c.OfType<GroupBox>().First(g => g.Text.StartsWith("main", StringComparison.OrdinalIgnoreCase)).Controls.OfType<CheckBox>().First();
            t.OnSimulator(c => main(c).Checked = true);
            t.RunUntil(() => t.screens.disabledScreen.IsActive && t.screens.tiltScreen.hasDoorsOpen());
            Assert.Contains("MAIN DOOR OPEN", t.screens.tiltScreen.GetDisabledTiltReasons());
            Assert.True(Cabinet.FSM.isInState(CabinetState.CABINET_DISABLED));

            t.OnSimulator(c => main(c).Checked = false);
            t.InLobby();
            t.RunUntil(() => !t.screens.disabledScreen.IsActive);
            Assert.False(t.screens.tiltScreen.HasActiveTilts());
        }

        [Fact]
        public void StartDropFromTheLongPollShowsTheDropScreenUntilTheCashboxDoorIsOpenedAndClosed()
        {
            t.InLobby();
            Drop();
            Assert.Contains(LogHelper.readHistoricalLog(), line => line.EndsWith("DROP FINISHED"));
            Assert.False(t.screens.dropScreen.IsActive);
        }

        [Fact]
        public void AGameLeftByADropIsUnloadedAndTheNextGamePlaysItsTicketAlone()
        {
            t.InLobby();
            t.InsertBill();
            t.Pick("CT");
            Drop();
            // XR's play credits XR's ticket alone.
            t.Play(t.Pick("XR"), LobbyFixture.Sample("001_XR"));
            Assert.IsType<XR.XRGameController>(AbstractGameController.Instance);
            Assert.Empty(Object.FindObjectsOfType<CT.CTGameController>());
            t.BackToLobby();
        }

        /// <summary>A cash box drop from the long poll: the drop screen until the CASHBOX door is opened and closed, then the lobby.</summary>
        private void Drop()
        {
            Func<IEnumerable<Control>, CheckBox> cashbox = c => c.OfType<GroupBox>().First(g => g.Text.StartsWith("CASHBOX")).Controls.OfType<CheckBox>().First();
            t.cabinet.QueueNotification("START_DROP");
            t.RunUntil(() => Cabinet.FSM.isInState(CabinetState.DROP) && Cabinet.gameFSM.isInState(GameState.DROP)
                && t.screens.dropScreen.IsActive && t.screens.dropScreen.status.text == "WAIT_STACKER_OPEN");
            t.OnSimulator(c => cashbox(c).Checked = true);
            t.RunUntil(() => t.screens.dropScreen.status.text == "WAIT_DROP_END");
            t.OnSimulator(c => cashbox(c).Checked = false);
            t.InLobby();
        }

        [Fact]
        public void CashOutFromTheLobbyPrintsAVoucherOfTheCredit()
        {
            t.InLobby();
            t.RunUntil(() => Cabinet.HAL.billacceptor.status() == com.telbeno.common.io.BillAcceptorStatus.ENABLED);
            t.InsertBill();
            int credit = Cabinet.model.credit_meter;
            // The lobby's cash-out button opens the confirmation once the cash-in is over.
            t.RunUntil(() =>
            {
                t.terminal.lobbyUI.OnCashOutClick();
                return t.screens.cashOutScreen.IsActive;
            });
            t.screens.cashOutScreen.OnConfirmClick();
            Assert.False(t.screens.cashOutScreen.IsActive);

            t.RunUntil(() => Cabinet.model.credit_meter == 0 && t.cabinet.Vouchers.ContainsValue(credit));
            t.InLobby();
            t.OnSimulator(c => Assert.Contains(c.OfType<ListBox>().SelectMany(l => l.Items.Cast<object>()), i => i.ToString().StartsWith("print_ticket")));
        }

        [Fact]
        public void PixDepositAndPayOutScreensGoThroughTheCabinetsPixStateAndThePixRoutes()
        {
            t.InLobby();
            Cabinet.model.pixToken = "pix-token";
            int before = Cabinet.model.credit_meter;
            t.screens.pixInScreen.Activate();
            t.screens.pixInScreen.AddToValue(1000);
            t.screens.pixInScreen.OnConfirmPopupAddValueClick();
            t.screens.pixInScreen.OnConfirmPopupConfirmationClick();
            t.RunUntil(() => Cabinet.FSM.isInState(CabinetState.PIX_OPERATION) && t.screens.pixQRCodeScreen.IsActive);
            t.RunUntil(() => t.screens.pixQRCodeScreen.status.text.StartsWith("Pix de 1000"));
            t.pix.Pay();
            t.RunUntil(() => Cabinet.model.credit_meter == before + 1000 && t.screens.pixQRCodeScreen.status.text == "Pagamento recebido");
            t.screens.pixQRCodeScreen.OnCancelClick();
            t.InLobby();
            Assert.False(t.screens.pixQRCodeScreen.IsActive);

            // The lobby's automatic cash-out pays the credit out by Pix.
            t.screens.pixQRCodeScreen.SetModePixOut();
            Cabinet.FSM.Go(CabinetState.PIX_OUT_STARTED);
            t.RunUntil(() => Cabinet.model.credit_meter == 0 && t.screens.pixQRCodeScreen.status.text == "Pix enviado");
            Assert.Equal(new[] { before + 1000 }, t.pix.PaidOut);
            t.screens.pixQRCodeScreen.OnCancelClick();
            t.InLobby();
        }
    }
}
