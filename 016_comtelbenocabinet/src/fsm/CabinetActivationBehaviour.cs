/*
 * Drives the cabinet through server activation as a chain of network requests, each started only
 * when the previous one reports success: activate, rotate the key, fetch the current session, and,
 * when the model holds no next voucher yet, fetch the next voucher tokens. Each request returns a
 * Guid kept in a field and compared with the id of the incoming state event, so a success answer
 * for any other request is ignored. Any failure clears session_active and disables the cabinet
 * through the base class. The state is left only when the game reports it is ready to enable,
 * moving to PREPARE_TO_ENABLE.
 */
using System;

using com.telbeno.cabinet.events;
using com.telbeno.cabinet.network;
using com.telbeno.common.clock;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.network;
using Context = com.telbeno.cabinet.context;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetActivationBehaviour : BaseBehaviour
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetActivationBehaviour));

        /// <summary>
        /// Request ids returned by the network calls in the order the chain issues them; each
        /// success case acts only when the event id equals its matching field.
        /// </summary>
        Guid activation_step_1;
        Guid rotate_key_step_2;
        Guid current_session_step_3;
        Guid next_voucher_step_4;

        public override CabinetState runInState => CabinetState.ACTIVATION;


        /// <summary>
        /// Both callbacks are registered before the first request goes out, so events raised during
        /// activation reach this state; OnStateExit removes the same two callbacks.
        /// </summary>
        public override void OnStateEnter()
        {
            Cabinet.gameEvents.registerCallback(OnGameEvent);
            Cabinet.ioEvents.registerCallback(IoEvents);
            startAuthentication();
        }

       

        private void IoEvents(IOEvent ioEvent)
        {
            handleCommonIOEvents(ioEvent);

        }

        public override void OnStateExit()
        {
            base.OnStateExit();
            Cabinet.ioEvents.unregisterCallback(IoEvents);
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
            // Leaves the ACTIVATION hardware context entered in startActivation, after the
            // callbacks are removed.
            Cabinet.hardwareControl.contextExit(Context.ControlContext.ACTIVATION);
        }


        private void OnGameEvent(GameEvent gameEvent) 
        {
            if(gameEvent.EventType == GameEventType.CABINET_GAME_READY_TO_ENABLE)
            {
                Cabinet.FSM.Go(CabinetState.PREPARE_TO_ENABLE);
            }
        }


        private void startAuthentication()
        {
               startActivation();

        }

        private void startActivation()
        {

            // Operator key input goes to the default handler while activation runs.
            Cabinet.hardwareControl.contextEnter( Context.ControlContext.ACTIVATION, CabinetHelpers.defaultOperatorKeyHandler);
            activation_step_1 = Cabinet.network.activate(Cabinet.model.deviceId.Value, Cabinet.model.full_app_version, Cabinet.model.security_key.Value, Cabinet.model.serial_number.Value);
             
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent) 
        {
            handleCommonNetworkErrors(stateEvent);

            switch (stateEvent.EventType)
            {
                case CabinetStateEventType.ACTIVATE_SUCCEEDED:
                    if (stateEvent.Id != activation_step_1) break;
                    // Marked active before the later steps run; handleError sets it back to false
                    // if any later step fails.
                    Cabinet.status.session_active = true;
                    GlobalClock.syncronizeRealtimeClockWithSystemTime(GlobalClock.TimeChangeReason.ACTIVATION);
                    Cabinet.gameEvents.dispatch<object>(GameEventType.ACTIVATED_IMAGE_OF_DAY_UPDATE, null);
                    rotate_key_step_2 = Cabinet.network.rotateKey(Cabinet.model.deviceId.Value);
                    break;


                case CabinetStateEventType.ACTIVATE_FAILED:
                case CabinetStateEventType.SITE_CONFIG_UPDATE_FAILED:
                    handleError((Response)stateEvent.Data);
                    break;

                case CabinetStateEventType.ROTATE_KEY_SUCCEEDED:
                    if (stateEvent.Id != rotate_key_step_2) break;
                    current_session_step_3 = Cabinet.network.getCurrentSession();
                    break;

                case CabinetStateEventType.ROTATE_KEY_FAILED:
                    handleError((Response)stateEvent.Data);
                    break;

                case CabinetStateEventType.GET_CURRENT_SESSION_SUCEEDED:
                    if (stateEvent.Id != current_session_step_3) break;
                    CabinetSessionAnswer session = (CabinetSessionAnswer)stateEvent.Data;
                    Cabinet.model.updateCredits(session.cash);

                    Cabinet.gameEvents.dispatch(GameEventType.GAME_CREDITS_UPDATED, session.cash);

                    if (Cabinet.model.hasNextVoucherAlready())
                    {
                        // The event carries the flag's value from before the next line sets it to
                        // true, so the first activation through here sends the earlier value and
                        // later ones send true.
                        Cabinet.gameEvents.dispatch(GameEventType.GAME_CABINET_ACTIVATED, Cabinet.model.completeActivationSucceeded);
                        Cabinet.model.completeActivationSucceeded = true;
                    }else
                    {
                        next_voucher_step_4 = Cabinet.network.getNextVoucher();
                    }

                    break;

                case CabinetStateEventType.GET_CURRENT_SESSION_FAILED:
                    handleError((Response)stateEvent.Data);
                    break;

                case CabinetStateEventType.GET_NEXT_VOUCHER_SUCEEDED:
                    if (stateEvent.Id != next_voucher_step_4) break;
                    CabinetGetNextVoucherAnswer answer = (CabinetGetNextVoucherAnswer)stateEvent.Data;
                    Cabinet.model.nextVoucherToken.Value = Convert.ToInt64(answer.next_voucher);
                    Cabinet.model.nextJackpotVoucherToken.Value = Convert.ToInt64(answer.next_jackpot_voucher);
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_CABINET_ACTIVATED, Cabinet.model.completeActivationSucceeded);
                    Cabinet.model.completeActivationSucceeded = true;
                    break;

                case CabinetStateEventType.GET_NEXT_VOUCHER_FAILED:
                    handleError((Response)stateEvent.Data);
                    break;
            }  //switch

        }
        /// <summary>
        /// Shared by every failure case: clears the session flag and passes the response to
        /// disableCabinetWithReasonByMessage.
        /// </summary>
        private void handleError(Response resp)
        {
            Cabinet.status.session_active= false;

            disableCabinetWithReasonByMessage(resp);
        }

    }


}
