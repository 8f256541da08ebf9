// The host's part of the terminal: the scenes of the build, on the engine stand-in.
using System.Collections.Generic;
using System.Linq;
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
            SoundManager sound = Scene.Load<SoundManager>();
            XR.XR_Grid grid = Scene.Load<XR.XR_Grid>(XRGrid);
            XR.XRGameController game = Scene.Load<XR.XRGameController>(g =>
            {
                g.SetInputMode(InputMode.Server);
                object[] placed = { grid, typeof(XR.XR_PopupIntroStandard), typeof(TMPro.TextMeshPro) };
                g.bonuses = new XR.XR_BonusBase[] { Scene.Load<XR.XR_HnRBonus>(null, null, placed), Scene.Load<XR.XRWheelBonus>(null, null, placed), Scene.Load<XR.XR_PickPotBonus>(null, null, placed) };
            }, null, grid, Scene.Load<XR.XR_BaseGameWinlineModule>(XRWinline, null, typeof(TMPro.TextMeshPro)), typeof(XR.XR_GameLayout), typeof(XR.XR_ButtonBar));
            // One scene: unloading the game takes all of it.
            foreach (Component part in new Component[] { sound, grid }.Concat(game.bonuses))
                part.transform.SetParent(game.transform);
            return game;
        }

        /// <summary>XR's grid: five reels of three slots, each showing a symbol before the first play.</summary>
        private static void XRGrid(XR.XR_Grid grid)
        {
            for (int i = 0; i < 15; i++)
            {
                grid.slotsList.Add(Scene.Load<XR.XR_GridSlot>(slot => Scene.Set(slot, "slotSymbol",
                    Scene.Load<XR.XR_GridSlotSymbol>(symbol => symbol.gameObject.AddComponent<SpriteAnimationController>()))));
                grid.startingSymbols.Add(SymbolType.Low);
            }
            Scene.Set(grid, "CT_Reels", Enumerable.Range(0, 5).Select(i => Scene.Load<XR.XR_Reel>()).ToArray());
            Scene.Set(grid, "m_reelStopCustomAudioClipSFX", Enumerable.Range(0, 5).Select(i => new CustomAudioClip()).ToList());
        }

        /// <summary>XR's winline: a line drawn by its director, with a frame for each slot of the grid it may pass.</summary>
        private static void XRWinline(XR.XR_BaseGameWinlineModule winline)
        {
            winline.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
            winline.gameObject.AddComponent<LineRenderer>();
            for (int i = 0; i < 15; i++)
                winline.slotFrames.Add(Scene.Load<XR.XR_FrameGridSlotBehaviour>());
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
            return Scene.Load<CT.CTGameController>(g =>
            {
                g.SetInputMode(InputMode.Server);
                PlaceCT(g);
            }, null, typeof(CT.CT_Grid), typeof(CT.CT_GameLayout), typeof(CT.CT_ButtonBar));
        }

        /// <summary>
        /// What CT's scene holds beyond its scripts' own fields: the base grid and the free-spin
        /// grid, the wheel and free-spin bonuses, the sound manager, the characters' manager and the
        /// winlines' module (a frame a column).
        /// </summary>
        private static void PlaceCT(CT.CTGameController game)
        {
            PlaceCTGrid<CT.CT_Grid>(game);
            CT.CT_FreeSpinController freeSpins = Scene.Add<CT.CT_FreeSpinController>(game);
            PlaceCTGrid<CT.CT_FreeSpinGridController>(freeSpins);
            Scene.Set(game, "bonuses", new CT.CT_BonusBase[] { Scene.Add<CT.CT_WheelBonusController>(game), freeSpins });
            Scene.Add<SoundManager>(game);
            Scene.Add<CT.CT_CharacterAnimationManager>(game);
            CT.CTWinlineController winlines = Scene.Add<CT.CTWinlineController>(game);
            CT.CT_BaseGameWinlineModule module = Scene.Add<CT.CT_BaseGameWinlineModule>(winlines);
            module.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
            module.gameObject.AddComponent<LineRenderer>();
            for (int i = 0; i < 5; i++)
                module.slotFrames.Add(Scene.Add<CT.CT_FrameGridSlotBehaviour>(module));
            Scene.Set(winlines, "winlineModulePrefab", module);
        }

        /// <summary>A CT grid: 15 slots, each with its animated symbol, and a reel a column.</summary>
        private static void PlaceCTGrid<T>(Component parent) where T : CT.CT_Grid
        {
            T grid = Scene.Add<T>(parent);
            for (int i = 0; i < 15; i++)
            {
                CT.CT_GridSlot slot = Scene.Add<CT.CT_GridSlot>(grid);
                CT.CT_GridSlotSymbol symbol = Scene.Add<CT.CT_GridSlotSymbol>(slot);
                symbol.gameObject.AddComponent<SpriteAnimationController>();
                Scene.Set(slot, "slotSymbol", symbol);
                grid.slotsList.Add(slot);
            }
            Scene.Set(grid, "CT_Reels", new[] { 0, 1, 2, 3, 4 }.Select(i => Scene.Add<CT.CT_Reel>(grid)).ToArray());
        }
    }
}
