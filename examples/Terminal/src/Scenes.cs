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

        private static Component LoadZR()
        {
            return Scene.Load<Games.ZR._Scripts.ZRGameController>(g => g.SetInputMode(InputMode.Server), null, typeof(Games.ZR._Scripts.ZRGrid), typeof(Games.ZR._Scripts.ZRGameLayout), typeof(Games.ZR._Scripts.ZRButtonBar));
        }

        private static Component LoadCT()
        {
            return Scene.Load<CT.CTGameController>(g => g.SetInputMode(InputMode.Server), null, typeof(CT.CT_Grid), typeof(CT.CT_GameLayout), typeof(CT.CT_ButtonBar));
        }
    }
}
