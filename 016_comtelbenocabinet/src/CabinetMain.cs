using System;
using System.IO;
using System.Linq;
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.events;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.log;
using com.telbeno.cabinet.network;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using com.telbeno.common.network;
using com.telbeno.common.persistence;
using com.telbeno.hardware;
using UnityEngine;

namespace com.telbeno.cabinet
{
    /// <summary>
    /// The scene object that sets the cabinet going, with the build's settings.
    /// </summary>
    public class CabinetMain : MonoBehaviour
    {
        public static CabinetMain Instance;

        public GameBuildSettings gameBuildSettings = new GameBuildSettings();

        /// <summary>
        /// Configures the log, fills the cabinet's root and registers the state behaviours; the
        /// settings (profile, site director response, serial, keys) are read from the registry.
        /// </summary>
        void Awake()
        {
            Instance = this;
            // The log is configured once per process.
            if (LoggerFactory.logDirectory == null)
            {
                HydraLogger.configure(Path.Combine(Application.persistentDataPath, "logs"), "cabinet");
            }

            Cabinet.model = new CabinetModel();
            Cabinet.status = new CabinetStatus();
            Cabinet.gameModel = new GameModel();
            Cabinet.gameEvents = new GameEventManager();
            Cabinet.ioEvents = new CabinetIOEventManager();
            Cabinet.HAL = new SimpleCabinetHAL();
            Cabinet.ramManager = new RAMManager();
            Cabinet.persister = new RegistryPersister();
            Cabinet.hardwareControl = new HardwareControl();
            Cabinet.eventLogs = new EventLogs();
            NetworkManager networkManager = NetworkManager.AddToScene(transform);
            Cabinet.network = new CabinetNetwork(networkManager);
            Cabinet.networkPoll = CabinetLongPoll.AddToScene(transform);
            Cabinet.networkPoll.SetNetworkManager(networkManager);
            Cabinet.networkCallbacks = new CabinetNetworkCallbacks(networkManager);
            Cabinet.gameFSM = GameFSM.AddToScene(transform);
            GameObject fsmObject = new GameObject("CabinetFSM");
            fsmObject.transform.SetParent(transform);
            Cabinet.FSM = fsmObject.AddComponent<CabinetFSM>();
            foreach (Type behaviour in typeof(CabinetFSM).Assembly.GetTypes().Where(t => !t.IsAbstract &&
                typeof(FSMStateBehaviour<CabinetState, CabinetStateEvent>).IsAssignableFrom(t)))
            {
                Cabinet.FSM.registerBehaviour(behaviour);
            }
            Cabinet.FSM.Go(CabinetState.DIAGNOSTIC);
        }

        /// <summary>
        /// The cabinet's per-frame calls: network replies, the game events of the last frame (a
        /// play's end before the next press), hardware events, then the state machine's events and
        /// transition.
        /// </summary>
        void Update()
        {
            Cabinet.network.processRequests();
            Cabinet.gameEvents.ProcessEvents();
            Cabinet.ioEvents.ProcessEvents();
            Cabinet.FSM.processEvents();
            Cabinet.FSM.transition();
        }

        /// <summary>
        /// Turns the engine's console log back on, for scenes that start without the cabinet.
        /// </summary>
        public static void startUnityLog()
        {
            Debug.unityLogger.logEnabled = true;
        }
    }
}
