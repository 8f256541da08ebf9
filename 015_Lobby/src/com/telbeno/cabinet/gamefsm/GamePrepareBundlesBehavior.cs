using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;

namespace com.telbeno.cabinet.gamefsm
{
    /// <summary>
    /// Gets the games' bundles ready before the lobby. The stand-in engine has no bundles to
    /// download: every game ships in the build, so the state shows the download screen and goes
    /// on to the lobby with the cached bundles.
    /// </summary>
    public class GamePrepareBundlesBehavior : BaseGameBehavior
    {
        public enum DownloadMode
        {
            FULL_DOWNLOAD,
            LOBBY_WITH_CACHED_BUNDLES
        }

        public static DownloadMode CurrentDownloadMode = DownloadMode.FULL_DOWNLOAD;

        public override GameState getState()
        {
            return GameState.PREPARE_BUNDLES;
        }

        public override void onStateEnter()
        {
            base.onStateEnter();
            screenController.downloadScreen.Activate();
        }

        public override void onStateUpdate(float deltaTime)
        {
            CurrentDownloadMode = DownloadMode.LOBBY_WITH_CACHED_BUNDLES;
            Cabinet.model.currentCachedBundles = CabinetMain.Instance.gameBuildSettings.allowedGamesInBuild.ToArray();
            Cabinet.gameFSM.transition(GameState.LOBBY);
        }

        public override void onStateExit()
        {
            Cabinet.gameEvents.unregisterCallback(handleCommonGameEvents);
            screenController.downloadScreen.Disable();
        }
    }
}
