/*
 * Checks what the lobby does with the server's lobby information, on the shared terminal held in
 * the fixture field t of the partial class. The checks cover which games it lists and in what
 * order, how the handler pages through them, and how picking an icon loads a game. They also cover
 * how the operator menu's events panel fills its lines and keeps its voucher-audit list. Each test
 * first waits for the lobby, and tests that change shared state put it back: a picked game is left
 * with BackToLobby, and the lobby information is restored in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.telbeno.cabinet;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using Lobby;
using Xunit;
using GameObject = UnityEngine.GameObject;
using Object = UnityEngine.Object;

namespace Terminal.Tests
{
    /// <summary>
    /// What the lobby shows and does beyond its screens: its games from the server's lobby
    /// information, the selection of one, and the operator menu's events panel (on the one
    /// terminal of LobbyTerminalTests' fixture).
    /// </summary>
    public partial class LobbyTerminalTests
    {
        /// <summary>
        /// Looked up on every access rather than cached, so it always finds the handler instance
        /// currently in the scene.
        /// </summary>
        private static LobbyGamesHandler Handler => Object.FindObjectOfType<LobbyGamesHandler>();

        [Fact]
        public void TheLobbyShowsTheServersGamesThatAreBuiltInSplitIntoHotAndTop()
        {
            t.InLobby();
            // RunUntil fails the test if the three games do not arrive within its 40 s limit.
            t.RunUntil(() => Handler.games.Count == 3);
            // All three server games are kept in this order; only XR is a hot game.
            Assert.Equal(new[] { "XR", "ZR", "CT" }, Handler.games.Select(g => g.gameTitle));
            Assert.Equal(new[] { "XR" }, Handler.hotGames.Select(g => g.gameTitle));
            // The two games that are not hot fill the top container, in the handler's order.
            Assert.Equal(new[] { "ZR", "CT" }, t.terminal.lobbyUI.lobbyPaginator.TopGamesContainer.GetSpawnedIcons().Select(i => i.GameData.gameTitle));
        }

        [Fact]
        public void TheHandlerKeepsOnlyOrderedGamesAndPagesThroughThemWrapping()
        {
            t.InLobby();
            LobbyInformationAnswer before = t.terminal.lobbyInfo;
            string[] titles = { "A", "B", "C", "D", "E", "F" };
            // Seven games, one per ordered title plus "X", which is not in the ordering and is
            // expected to be dropped.
            LobbyGameData[] games = titles.Concat(new[] { "X" }).Select(title => { var g = new LobbyGameData { gameTitle = title, gameTag = title }; return g; }).ToArray();
            LobbyGamesHandler handler = new GameObject("handler").AddComponent<LobbyGamesHandler>();
            try
            {
                // The handler reads the terminal's lobbyInfo when SetupNewGameData runs, so the
                // ordering must be set before that call.
                t.terminal.lobbyInfo = new LobbyInformationAnswer { lobby_ordering = titles.Select(title => new LobbyEntry { title = title }).ToArray() };
                handler.SetupNewGameData(games);
                Assert.Equal(titles, handler.games.Select(g => g.gameTitle));
                // The first page holds four games.
                Assert.Equal(new[] { "A", "B", "C", "D" }, handler.GetInitialGames().Select(g => g.gameTitle));
                // Each step returns only the game that comes into view: after A to D, next gives
                // E.
                Assert.Equal(new[] { "E" }, handler.GetNextGames().Select(g => g.gameTitle));
                // Back from there gives A again.
                Assert.Equal(new[] { "A" }, handler.GetPreviousGames().Select(g => g.gameTitle));
                // A second step back wraps past the start to the last ordered title, F.
                Assert.Equal(new[] { "F" }, handler.GetPreviousGames().Select(g => g.gameTitle));

                // Without lobby information no game is shown.
                t.terminal.lobbyInfo = null;
                handler.SetupNewGameData(games);
                Assert.Empty(handler.games);
            }
            finally
            {
                // The fixture's terminal is shared by every test in the class, so its original
                // lobby information is put back.
                t.terminal.lobbyInfo = before;
            }
        }

        [Fact]
        public void SelectingAGameIconAsksTheSceneLoaderForThatGame()
        {
            t.InLobby();
            t.RunUntil(() => Handler.games.Count == 3);
            // CT is not a hot game, so its icon is looked for in the top container.
            LobbyGameIcon icon = t.terminal.lobbyUI.lobbyPaginator.TopGamesContainer.GetSpawnedIcons().First(i => i.GameData.gameTitle == "CT");
            icon.EnterGame();
            Assert.Equal("CT", t.terminal.SelectedGame);
            // EnterGame only starts the load; the controller check is valid once the game state
            // machine reaches base-game idle.
            t.RunUntil(() => Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE));
            Assert.IsType<CT.CTGameController>(AbstractGameController.Instance);
            // Returning to the lobby leaves the shared terminal as the next test expects it.
            t.BackToLobby();
        }

        [Fact]
        public void TheEventsPanelListsTheEventLogsTheCabinetWrote()
        {
            t.InLobby();
            // The cabinet must already have written security logs by the time the lobby is
            // reached, or the comparison below would prove nothing.
            EventLog[] written = Cabinet.eventLogs.getEventLogs(EventLog.LogType.SECURITY, 44, 0, false);
            Assert.NotEmpty(written);
            EventsPanel panel = UnityEngine.Scene.Load<EventsPanel>();
            // As the scene's panel is set up: its filter buttons and sub-panels, and the line prefab.
            for (int i = 0; i < 7; i++)
            {
                UnityEngine.UI.Button button = new GameObject("button" + i).AddComponent<UnityEngine.UI.Button>();
                button.image = button.gameObject.AddComponent<UnityEngine.UI.Image>();
                panel.buttons.Add(button);
                panel.panels.Add(new GameObject("panel" + i).AddComponent<OperatorPanel>());
            }
            // The private logLine prefab gets a LogLine component so that each line the panel
            // creates from it carries one.
            GameObject linePrefab = (GameObject)typeof(EventsPanel).GetField("logLine", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(panel);
            linePrefab.AddComponent<LogLine>();

            panel.Activate();
            // Only lines with an eventLog set are compared, which leaves out any LogLine that is
            // not holding a log.
            LogLine[] lines = Object.FindObjectsOfType<LogLine>().Where(l => l.eventLog != null).ToArray();
            // Ids must match in the same order as the cabinet returned them.
            Assert.Equal(written.Select(l => l.id_log), lines.Select(l => l.eventLog.id_log));
        }

        [Fact]
        public void TheEventsPanelsVoucherAuditKeepsItsListWhenPaged()
        {
            t.InLobby();
            // Writes a voucher-stacked log of 500 before the audit list is read.
            LogHelper.addVoucherStackedLog(500);
            EventLog[] audit = Cabinet.eventLogs.listVoucherAuditLogs();
            EventsPanel panel = UnityEngine.Scene.Load<EventsPanel>();
            System.Reflection.BindingFlags field = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            ((GameObject)typeof(EventsPanel).GetField("logLine", field).GetValue(panel)).AddComponent<LogLine>();
            // Reads the private displayingEvents array on each call, so it reflects the panel's
            // state at that moment.
            Func<IEnumerable<long>> shown = () => ((EventLog[])typeof(EventsPanel).GetField("displayingEvents", field).GetValue(panel)).Select(l => l.id_log);
            try
            {
                panel.OnLogVoucherFilter();
                Assert.Equal(audit.Select(l => l.id_log), shown());
                panel.OnPageRight();
                // Paging right must leave the displayed list unchanged.
                Assert.Equal(audit.Select(l => l.id_log), shown());
            }
            finally
            {
                Object.Destroy(panel.gameObject);
            }
        }
    }
}
