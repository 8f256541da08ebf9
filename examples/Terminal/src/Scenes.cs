// The host's part of the terminal: the scenes of the build, on the engine stand-in.
using System.Collections.Generic;
using Lobby;
using UnityEngine;

namespace TerminalHost
{
    public static class Scenes
    {
        /// <summary>
        /// The lobby's scene: GameTerminal with its screens (hidden until shown), the UI's event
        /// system, and the static layout of icons that the lobby's buttons step through (the
        /// paginated one is off).
        /// </summary>
        public static GameTerminal LoadLobby()
        {
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            GameTerminal terminal = Scene.Load<GameTerminal>(t => t.cabinetIntegration = true,
                type => type == typeof(LobbyIconsPaginatedContainer) || (type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(GameTerminalScreen<>)));
            LobbyIconsStaticContainer icons = Object.FindObjectOfType<LobbyIconsStaticContainer>();
            foreach ((List<LobbyGameIcon> panel, int count) in new[] { (icons.CenterIcons, 2), (icons.GeneralIcons, 4) })
                for (int i = 0; i < count; i++)
                {
                    GameObject icon = new GameObject("LobbyGameIcon");
                    icon.transform.SetParent(icons.transform);
                    panel.Add(icon.AddComponent<LobbyGameIcon>());
                }
            return terminal;
        }

        /// <summary>
        /// The built-in games' scenes, by the games' names: each one's root controller with its
        /// grid, layout and button bar of the game's own classes.
        /// </summary>
        public static void RegisterGames()
        {
            Scene.Register("XR", LoadXR);
            Scene.Register("ZR", LoadZR);
            Scene.Register("CT", LoadCT);
        }

        private static Component LoadXR()
        {
            return Scene.Load<XR.XRGameController>(g => g.SetInputMode(InputMode.Server), null, typeof(XR.XR_Grid), typeof(XR.XR_GameLayout), typeof(XR.XR_ButtonBar));
        }

        /// <summary>
        /// ZR's scene: the controller, its grid of 15 slots (as each bonus's grid), the bonuses in
        /// their order, the winline module with a frame for each slot of a line, the locked-row
        /// bonus's clouds, the extended-plays bonus's columns, the sound manager and the Zeus
        /// character that follows the wins.
        /// </summary>
        private static Component LoadZR()
        {
            var parts = new List<System.Type> { typeof(Games.ZR._Scripts.ZRGrid), typeof(Games.ZR._Scripts.ZRGameLayout), typeof(Games.ZR._Scripts.ZRButtonBar),
                typeof(Games.ZR._Scripts.ZRExtendedPlaysBonus), typeof(Games.ZR._Scripts.ZRMultiplierHnRPlaysBonus), typeof(Games.ZR._Scripts.ZRLockedRowHnRBonus), typeof(Games.ZR._Scripts.ZRBaseGameWinlineModule) };
            for (int i = 0; i < 15; i++)
                parts.AddRange(new[] { typeof(Games.ZR._Scripts.ZRGridSlot), typeof(Games.ZR._Scripts.ZRGridSlotSymbol) });
            for (int i = 0; i < 5; i++)
                parts.AddRange(new[] { typeof(Games.ZR._Scripts.ZRFrameGridSlotBehaviour), typeof(Games.ZR._Scripts.ZRLockedRowCloudHandler), typeof(Games.ZR._Scripts.ZRExtendingColumn) });
            Games.ZR._Scripts.ZRGameController game = Scene.Load<Games.ZR._Scripts.ZRGameController>(g => g.SetInputMode(InputMode.Server), null, parts.ToArray());
            // Each grid starts with a blank coin in every slot.
            foreach (Games.ZR._Scripts.ZRGrid grid in Object.FindObjectsOfType<Games.ZR._Scripts.ZRGrid>())
                for (int i = 0; i < 15; i++)
                    grid.startingSymbols.Add(SymbolType.CHR_WHITE);
            foreach (Component part in new Component[] { Scene.Load<SoundManager>(), Scene.Load<Games.ZR._Scripts.BaseGameZeusCharacterController>() })
                part.transform.SetParent(game.transform);
            return game;
        }

        private static Component LoadCT()
        {
            return Scene.Load<CT.CTGameController>(g => g.SetInputMode(InputMode.Server), null, typeof(CT.CT_Grid), typeof(CT.CT_GameLayout), typeof(CT.CT_ButtonBar));
        }
    }
}
