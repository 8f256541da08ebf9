/*
 * Locked state entered when secure storage is corrupted. Entry enters the invalid-state hardware
 * context, clears the session token, disables the network manager and logs a warning. Exit only
 * leaves the hardware context. It does not re-enable the network manager or restore the session
 * token.
 */
using Cabinet = com.telbeno.cabinet.CabinetRoot;
using CabinetState = com.telbeno.cabinet.fsm.CabinetState;
using CabinetStateEvent = com.telbeno.cabinet.fsm.CabinetStateEvent;


using com.telbeno.cabinet.context;
using com.telbeno.common.fsm;
using com.telbeno.common.log;
using static com.telbeno.common.log.LogCategory;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetSecureStorageCorruptedBehaviour : FSMStateBehaviour<CabinetState, CabinetStateEvent>
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetSecureStorageCorruptedBehaviour));

        public override CabinetState runInState { get { return CabinetState.CABINET_INVALID_STATE; } }

        public override void OnStateEnter()
        {
            Cabinet.hardwareControl.contextEnter(ControlContext.CABINET_INVALID_STATE);
            Cabinet.model.session_token = null;
            Cabinet.network.networkManager.enabled = false;
            logger.WARNING(STORAGE, "ENTERED IN LOCKED STATE");
        }

        public override void OnStateExit()
        {
            Cabinet.hardwareControl.contextExit(ControlContext.CABINET_INVALID_STATE);
        }
    }
}
