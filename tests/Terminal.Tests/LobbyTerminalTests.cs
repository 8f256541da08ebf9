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

        /// <summary>Waits for the game's controller in its idle state, where it stays, then goes back to the lobby, which unloads the game.</summary>
        public void PlaysThenLeaves<T>() where T : AbstractGameController
        {
            RunUntil(() => Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE));
            Assert.False(Engine.Run(() => !Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE), TimeSpan.FromSeconds(1)), "the game was left");
            T game = Assert.IsType<T>(AbstractGameController.Instance);
            terminal.RequestLobby();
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

        [Fact]
        public void TheCabinetsButtonsPickAGameInTheLobbyAndLoadIt()
        {
            t.InLobby();
            t.RunUntil(() => Object.FindObjectOfType<Lobby.LobbyGamesHandler>().games.Count == 3);
            foreach (string button in new[] { "BUTTON2", "BUTTON3" })
                t.OnSimulator(c =>
                {
                    CheckBox box = c.OfType<CheckBox>().First(x => x.Text == button);
                    box.Checked = true;
                    box.Checked = false;
                });
            t.PlaysThenLeaves<XR.XRGameController>();
            Assert.Equal("XR", t.terminal.SelectedGame);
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
            Func<IEnumerable<Control>, CheckBox> cashbox = c => c.OfType<GroupBox>().First(g => g.Text.StartsWith("CASHBOX")).Controls.OfType<CheckBox>().First();
            t.cabinet.QueueNotification("START_DROP");
            t.RunUntil(() => Cabinet.FSM.isInState(CabinetState.DROP) && Cabinet.gameFSM.isInState(GameState.DROP)
                && t.screens.dropScreen.IsActive && t.screens.dropScreen.status.text == "WAIT_STACKER_OPEN");
            t.OnSimulator(c => cashbox(c).Checked = true);
            t.RunUntil(() => t.screens.dropScreen.status.text == "WAIT_DROP_END");
            t.OnSimulator(c => cashbox(c).Checked = false);
            t.InLobby();
            Assert.Contains(LogHelper.readHistoricalLog(), line => line.EndsWith("DROP FINISHED"));
            Assert.False(t.screens.dropScreen.IsActive);
        }

        [Fact]
        public void CashOutFromTheLobbyPrintsAVoucherOfTheCredit()
        {
            t.InLobby();
            t.RunUntil(() => Cabinet.HAL.billacceptor.status() == com.telbeno.common.io.BillAcceptorStatus.ENABLED);
            int before = Cabinet.model.credit_meter;
            t.OnSimulator(c => c.OfType<BillAcceptorPage>().First().button2.PerformClick());
            t.RunUntil(() => Cabinet.model.credit_meter > before && !Cabinet.hardwareControl.containsAny(ControlContext.CASHIN));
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
