/*
 * Plain data records describing the client. ClientData pairs a DeviceInfo (build, platform,
 * display and restart details) with a LastSession (recent games, token and state names, memory
 * figures, cash-model values, uptime, tap counts, a frame histogram and two network flags).
 */
namespace com.telbeno.cabinet.network
{
    public class ClientData
    {
        public DeviceInfo deviceInfo;
        public LastSession lastSession;
    }

    public class DeviceInfo
    {
        public string deviceVersion;
        public string stage;
        public bool debugger;
        public string cpuArchitecture;
        public string playerType;
        public string display;
        public string os;
        public int appRunCount;
        public string unityRuntimeVersion;
        public string lastAutoRestartTime;
        public string lastManualRestartTime;
    }

    public class LastSession
    {
        /// <summary>
        /// Array of per-game records; each PlayedGameData holds the game name, its play count and
        /// its play time.
        /// </summary>
        public PlayedGameData[] lastPlayedGames;
        public string businessDayEnd;
        public string token;
        public string gameState;
        public string exitingState;
        public int lastSceneLoadedTimeSeconds;

        public long totalMemory;
        public long freeMemory;
        public long privateMemory;

        public bool memoryWarningState;
        public long memoryWarningFreeMemory;
        public long memoryWarningTotalMemory;

        public int cashModel;
        public int newCashModel;
        public int cashScreen;
        public int upTimeSeconds;
        public bool isBackground;

        public int tapCount;
        public int tapCountSinceLastPlay;
        public string frameHistogram;
        public bool mainServerNetworkStatus;
        public bool userNetworkStatus;
    }

    public class PlayedGameData
    {
        public string name;
        public int playCount;
        public int playTimeSeconds;
    }
}
