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
            return Scene.Load<XR.XRGameController>(g =>
            {
                g.SetInputMode(InputMode.Server);
                PlaceXR(g);
            }, null, typeof(XR.XR_Grid), typeof(XR.XR_GameLayout), typeof(XR.XR_ButtonBar), typeof(XR.XR_PopupIntroStandard), typeof(TMPro.TextMeshPro));
        }

        /// <summary>
        /// What XR's scene holds beyond its scripts' own fields: the grid (five reels of three
        /// slots, each showing a symbol before the first play), the three bonus places with the
        /// wheel's segments and the pot's chest, the sound manager and the winlines' module (a
        /// frame a slot of the grid that a line may pass).
        /// </summary>
        private static void PlaceXR(XR.XRGameController game)
        {
            XR.XR_Grid grid = Scene.Add<XR.XR_Grid>(game);
            for (int i = 0; i < 15; i++)
            {
                grid.slotsList.Add(PlaceSlot<XR.XR_GridSlot, XR.XR_GridSlotSymbol>(grid));
                grid.startingSymbols.Add(SymbolType.Low);
            }
            Scene.Set(grid, "CT_Reels", Enumerable.Range(0, 5).Select(i => Scene.Add<XR.XR_Reel>(grid)).ToArray());
            Scene.Set(grid, "m_reelStopCustomAudioClipSFX", Enumerable.Range(0, 5).Select(i => new CustomAudioClip()).ToList());
            game.bonuses = new XR.XR_BonusBase[] { Scene.Add<XR.XR_HnRBonus>(game), Scene.Add<XR.XRWheelBonus>(game), Scene.Add<XR.XR_PickPotBonus>(game) };
            // Their transition videos play at their own speed; the wheel has twelve segments and a
            // spin sound for each of its three levels.
            foreach (XR.XR_BonusBase bonus in game.bonuses)
                Scene.Set(bonus, "videoSpeed", 1f);
            Scene.Set(game.bonuses[1], "wheelSegements", Enumerable.Range(0, 12).Select(i => Scene.Add<XR.XR_WheelSegment>(game.bonuses[1])).ToList());
            Scene.Set(game.bonuses[1], "WheelUpgradedSpinsCustomAudioClips", Enumerable.Range(0, 3).Select(level => new CustomAudioClip()).ToList());
            // The pot's chest: its skeletons, and its three levels of blank animations and sounds.
            XR_CollectorVisualController pot = Scene.Add<XR_CollectorVisualController>(game);
            var chest = new XR_CollectorVisualController.ChestLevelData { chestSkeleton = Scene.Add<Spine.Unity.SkeletonAnimation>(pot), zapSkeleton = Scene.Add<Spine.Unity.SkeletonAnimation>(pot) };
            foreach (string animations in new[] { "LevelTransitionAnimations", "WinAnimations", "IdleAnimations", "triggerAnimation" })
                Scene.Set(chest, animations, Enumerable.Range(0, 3).Select(level => ScriptableObject.CreateInstance<Spine.Unity.AnimationReferenceAsset>()).ToList());
            foreach (string sounds in new[] { "CollectorLevelUpCustomAudioClips", "fillUpCustomAudioClip" })
                Scene.Set(chest, sounds, Enumerable.Range(0, 3).Select(level => new CustomAudioClip()).ToList());
            Scene.Set(pot, "chestLevelData", chest);
            Scene.Add<SoundManager>(game);
            XR.XRWinlineController winlines = Scene.Add<XR.XRWinlineController>(game);
            XR.XR_BaseGameWinlineModule module = Scene.Add<XR.XR_BaseGameWinlineModule>(winlines);
            module.gameObject.AddComponent<UnityEngine.Playables.PlayableDirector>();
            module.gameObject.AddComponent<LineRenderer>();
            for (int i = 0; i < 15; i++)
                module.slotFrames.Add(Scene.Add<XR.XR_FrameGridSlotBehaviour>(module));
            Scene.Set(winlines, "winlineModulePrefab", module);
        }

        private static Component LoadZR()
        {
            return Scene.Load<Games.ZR._Scripts.ZRGameController>(g =>
            {
                g.SetInputMode(InputMode.Server);
                PlaceZR(g);
            }, null, typeof(Games.ZR._Scripts.ZRGrid), typeof(Games.ZR._Scripts.ZRGameLayout), typeof(Games.ZR._Scripts.ZRButtonBar));
        }

        /// <summary>
        /// What ZR's scene holds beyond its scripts' own fields: the base grid, the bonuses in their
        /// order, each with its grid (the extended plays' grows to eight rows, with a column for each
        /// of the grid's inner columns; the locked rows' has a cloud a column), the winlines' module
        /// (a frame a column), the sound manager, the Zeus character that follows the wins and the
        /// feeder collector.
        /// </summary>
        private static void PlaceZR(Games.ZR._Scripts.ZRGameController game)
        {
            PlaceZRGrid<Games.ZR._Scripts.ZRGrid>(game, 15);
            var extended = Scene.Add<Games.ZR._Scripts.ZRExtendedPlaysBonus>(game);
            var extendingGrid = PlaceZRGrid<Games.ZR._Scripts.ZRExtendingHnRGrid>(extended, 40);
            Scene.Set(extended, "allHnRSlots", extendingGrid.slotsList.Cast<Games.ZR._Scripts.ZRGridSlot>().ToList());
            Scene.Set(extended, "extendingColumns", new[] { 1, 2, 3 }.Select(column =>
            {
                var extending = Scene.Add<Games.ZR._Scripts.ZRExtendingColumn>(extended);
                Scene.Set(extending, "m_ColumnIndex", column);
                Scene.Set(extending, "m_Grid", extendingGrid);
                // Its three levels: blank animations, no delay.
                foreach (string levels in new[] { "m_reelStaticAnimation", "m_reelLevelUpAnimation", "m_reelLevelDownAnimation" })
                    Scene.Set(extending, levels, Enumerable.Range(0, 3).Select(level => ScriptableObject.CreateInstance<Spine.Unity.AnimationReferenceAsset>()).ToArray());
                Scene.Set(extending, "m_TimingConfigDelay", new float[3]);
                return extending;
            }).ToList());
            var multiplier = Scene.Add<Games.ZR._Scripts.ZRMultiplierHnRPlaysBonus>(game);
            PlaceZRGrid<Games.ZR._Scripts.ZRMultiplierHnRGrid>(multiplier, 15);
            var locked = Scene.Add<Games.ZR._Scripts.ZRLockedRowHnRBonus>(game);
            PlaceZRGrid<Games.ZR._Scripts.ZRLockedHnRGrid>(locked, 15);
            Scene.Set(locked, "clouds", Enumerable.Range(0, 5).Select(i => Scene.Add<Games.ZR._Scripts.ZRLockedRowCloudHandler>(locked)).ToArray());
            game.bonuses = new Games.ZR._Scripts.ZRBonusBase[] { extended, multiplier, locked };
            var winlines = Scene.Add<Games.ZR._Scripts.ZRWinlineController>(game);
            var module = Scene.Add<Games.ZR._Scripts.ZRBaseGameWinlineModule>(winlines);
            for (int i = 0; i < 5; i++)
                module.slotFrames.Add(Scene.Add<Games.ZR._Scripts.ZRFrameGridSlotBehaviour>(module));
            Scene.Set(winlines, "winlineModulePrefab", module);
            Scene.Add<SoundManager>(game);
            Scene.Add<Games.ZR._Scripts.BaseGameZeusCharacterController>(game);
            // The feeder collector's backgrounds in the order its callers read them (rain, sun,
            // snow), each keeping the count of its bonus's symbol (the symbols after value 10, as it collects them).
            Scene.Set(Scene.Add<Games.ZR._Scripts.ZRFeederCollector>(game), "m_FeederData", new[] { 2, 3, 1 }
                .Select(bonus => new Games.ZR._Scripts.ZRFeederCollector.FeederData { SlotSymbol = (SymbolType)(10 + bonus) }).ToList());
        }

        /// <summary>A ZR grid: its slots, each with its symbol, starting on a blank coin.</summary>
        private static T PlaceZRGrid<T>(Component parent, int count) where T : Games.ZR._Scripts.ZRGrid
        {
            T grid = Scene.Add<T>(parent);
            Scene.Set(grid, "slotsList", Enumerable.Range(0, count).Select(i =>
            {
                var slot = Scene.Add<Games.ZR._Scripts.ZRGridSlot>(grid);
                Scene.Set(slot, "slotSymbol", Scene.Add<Games.ZR._Scripts.ZRGridSlotSymbol>(slot));
                return (Games.ZR._Scripts.ZRGridSlotBase)slot;
            }).ToList());
            Scene.Set(grid, "startingSymbols", Enumerable.Repeat(SymbolType.CHR_WHITE, count).ToList());
            return grid;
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
                grid.slotsList.Add(PlaceSlot<CT.CT_GridSlot, CT.CT_GridSlotSymbol>(grid));
            Scene.Set(grid, "CT_Reels", new[] { 0, 1, 2, 3, 4 }.Select(i => Scene.Add<CT.CT_Reel>(grid)).ToArray());
        }

        /// <summary>A grid's slot with its symbol, which its sprite animations play on.</summary>
        private static TSlot PlaceSlot<TSlot, TSymbol>(Component grid) where TSlot : AbstractGridSlot where TSymbol : SlotSymbolBase
        {
            TSlot slot = Scene.Add<TSlot>(grid);
            TSymbol symbol = Scene.Add<TSymbol>(slot);
            symbol.gameObject.AddComponent<SpriteAnimationController>();
            Scene.Set(slot, "slotSymbol", symbol);
            return slot;
        }
    }
}
