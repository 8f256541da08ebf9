/*
 * State behaviour for PIX_OPERATION. On entry it starts the status checker, clears the disabled
 * reason, sends the first Pix keep-alive, subscribes to game events and asks the game to show the
 * QR screen. Keep-alive responses drive a loop: each active or failed response schedules the next
 * request after pixKeepAliveInterval milliseconds. A non-"ativo" status clears the Pix token and
 * disables the cabinet. Pix in and out responses update credits from the reported balance when the
 * payment is settled, then are forwarded to the game as game events.
 */
using Cabinet = com.telbeno.cabinet.CabinetRoot;
using CabinetState = com.telbeno.cabinet.fsm.CabinetState;
using CabinetStateEvent = com.telbeno.cabinet.fsm.CabinetStateEvent;
using CabinetStateEventType = com.telbeno.cabinet.fsm.CabinetStateEventType;

using System;

using com.telbeno.cabinet.events;
using com.telbeno.cabinet.network;
using com.telbeno.common.fsm;
using com.telbeno.common.io;
using com.telbeno.common.log;

using com.telbeno.common.network;

namespace com.telbeno.cabinet.fsm
{
    public class CabinetPixOperationBehaviour : BaseBehaviour
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(CabinetPixOperationBehaviour));

        public override CabinetState runInState { get { return CabinetState.PIX_OPERATION; } }

        public override void OnStateEnter()
        {
            Cabinet.status.startChecker();
            Cabinet.status.currentDisabledReason = null;
            Cabinet.network.pixKeepAlive();
            Cabinet.gameEvents.registerCallback(OnGameEvent);

            Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_SHOW_QR_SCREEN);
        }



        private void OnGameEvent(GameEvent gameEvent)
        {
            handleCommonGameEvents(gameEvent);
        }

        public override void OnStateEvent(CabinetStateEvent stateEvent)
        {
            handleCommonStateEvents(stateEvent);
            handleCommonNetworkErrors(stateEvent);

            switch (stateEvent.EventType)
            {
                case CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_SUCCEDED:
                    // Only the exact status "ativo" keeps Pix running. Any other value ends the
                    // keep-alive loop here and disables the cabinet.
                    PixKeepAliveAnswer.PixResponseData.BodyData bodyData = (PixKeepAliveAnswer.PixResponseData.BodyData)stateEvent.Data;

                    if (bodyData.Status.Equals("ativo"))
                    {
                        // The balance reported by the server is passed to updateCredits;
                        // Convert.ToInt32 throws if it cannot be converted.
                        var credit = Convert.ToInt32(bodyData.Balance);
                        Cabinet.model.updateCredits(credit);

                        Cabinet.model.pixKeepAliveStatusActive = true;

                        // pixKeepAliveInterval is read as milliseconds, so a value of 30000
                        // reschedules the next keep-alive 30 seconds later.
                        scheduler.schedule(TimeSpan.FromMilliseconds(Cabinet.model.pixKeepAliveInterval), delegate
                        {
                            Cabinet.network.pixKeepAlive();
                        });
                    }
                    else
                    {
                        logger.DEBUG(LogCategory.APP, "Pix keep alive disabled with status " + bodyData.Status);
                        logger.DEBUG(LogCategory.APP, "Will clear pix token for reactivation");
                        Cabinet.model.pixKeepAliveStatusActive = false;
                        Cabinet.model.PixClearToken();
                        disableCabinet(CabinetDisableReasonType.PIX_CONNECTION_ERROR, "Pix system disabled");
                    }
                    break;

                case CabinetStateEventType.SEND_GAME_PIX_KEEP_ALIVE_RESPONSE_FAILED:
                    logger.DEBUG(LogCategory.APP, string.Format("Pix keep alive failed, will send again in {0}", Cabinet.model.pixKeepAliveInterval));

                    // A failed keep-alive does not disable the cabinet. It is retried after the
                    // same interval.
                    scheduler.schedule(TimeSpan.FromMilliseconds(Cabinet.model.pixKeepAliveInterval), delegate
                    {
                        Cabinet.network.pixKeepAlive();
                    });
                    break;


                case CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_SUCCEDED:
                    PixInAnswer pixInAnswer = (PixInAnswer)stateEvent.Data;
                    // Only the first answer item is read.
                    PixResponseAnswer.PixAnswerItem pixInStatus = pixInAnswer.PixResponseAnswer.Body.Answer[0];
                    logger.DEBUG(LogCategory.APP, "Pix in response succeded with status " + pixInStatus.PayStatus);

                    // Credits and the player session token are updated only for a "paid" status.
                    // Interval and timeout are stored for every successful response.
                    if (pixInStatus.PayStatus != null && pixInStatus.PayStatus.Equals("paid"))
                    {
                        var credit = Convert.ToInt32(pixInStatus.Balance);
                        Cabinet.model.updateCredits(credit);
                        Cabinet.model.player_session_token = pixInAnswer.Session.Token;
                    }
                    Cabinet.model.pixInInterval = pixInStatus.Interval;
                    Cabinet.model.pixInTimeout = pixInStatus.Timeout;

                    Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_IN_RESPONSE_SUCCEDED, pixInStatus);
                    break;

                case CabinetStateEventType.SEND_GAME_PIX_IN_RESPONSE_FAILED:
                    Response response = (Response)stateEvent.Data;
                    logger.DEBUG(LogCategory.APP, "Pix in response failed with message " + response.Message);
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_IN_RESPONSE_FAILED, stateEvent.Data);
                    break;

                case CabinetStateEventType.SEND_GAME_PIX_OUT_RESPONSE_SUCCEDED:
                    PixOutAnswer pixOutAnswer = (PixOutAnswer)stateEvent.Data;
                    logger.DEBUG(LogCategory.APP, "Pix out response succeded with status " + pixOutAnswer.PixResponse.Body.Status);
                    // Credits change only when the payout status is "processed". The answer is
                    // forwarded to the game in every case.
                    if (pixOutAnswer.PixResponse.Body.Message.PayStatus != null && pixOutAnswer.PixResponse.Body.Message.PayStatus.Equals("processed"))
                    {
                        var credit = Convert.ToInt32(pixOutAnswer.PixResponse.Body.Message.Balance);
                        Cabinet.model.updateCredits(credit);
                    }
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_OUT_RESPONSE_SUCCEDED, pixOutAnswer);
                    break;

                case CabinetStateEventType.SEND_GAME_PIX_OUT_RESPONSE_FAILED:
                    Response response2 = (Response)stateEvent.Data;
                    logger.DEBUG(LogCategory.APP, "Pix in response failed with message " + response2.Message);
                    Cabinet.gameEvents.dispatch(GameEventType.GAME_PIX_OUT_RESPONSE_FAILED, stateEvent.Data);
                    break;
            }
        }

        /// <summary>
        /// Leaving the state stops the status checker and unsubscribes from game events.
        /// </summary>
        public override void OnStateExit()
        {
            Cabinet.status.stopChecker();
            Cabinet.gameEvents.unregisterCallback(OnGameEvent);
        }
    }
}
