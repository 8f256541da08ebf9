using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using com.telbeno.common.persistence;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// The cabinet's services, one of each, set at start-up and read from everywhere. Cabinet is the
    /// same root under its other name.
    /// </summary>
    public class CabinetRoot
    {
        public static CabinetModel model;
        public static CabinetStatus status;
        public static GameModel gameModel;
        public static CabinetFSM FSM;
        public static GameFSM gameFSM;
        public static GameEventManager gameEvents;
        public static CabinetIOEventManager ioEvents;
        public static CabinetNetwork network;
        public static CabinetLongPoll networkPoll;
        public static CabinetNetworkCallbacks networkCallbacks;
        public static CabinetHAL HAL;
        public static RAMManager ramManager;
        public static RegistryPersister persister;
        public static HardwareControl hardwareControl;
        public static EventLogs eventLogs;
    }
}
