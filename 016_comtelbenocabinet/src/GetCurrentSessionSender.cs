/*
 * Polls the server for the current session every ten seconds while the cabinet is idle. Each pass
 * sleeps first. If SenderUtils.canSendData and isInIdleState both hold, it issues a GET with the
 * session token and deserializes the answer. A successful answer is logged with its cash amount;
 * if the cabinet is still idle, the model's pendingSessionPostTicketConfirmation flag is then
 * cleared.
 */
using com.telbeno.cabinet.context;
using com.telbeno.cabinet.fsm;
using com.telbeno.cabinet.network;
using com.telbeno.common.log;
using com.telbeno.common.network;
using com.telbeno.common.utils;
using System;
using System.Threading;

namespace com.telbeno.cabinet
{
    // singleton sender that periodically requests the current session from server
    // while the cabinet is idle
    // -----------------------------------------------------------
    public class GetCurrentSessionSender : Sender
    {
        //logger used in this class
        private static readonly ILog logger = LoggerFactory.getLogger(typeof(GetCurrentSessionSender));

        public static GetCurrentSessionSender instance = new GetCurrentSessionSender();

        //-----------------------------------------------------------
        public GetCurrentSessionSender()
        {
            threadName = "Get Current Session Thread";
        }

        //-----------------------------------------------------------
        public override void SenderLoop()
        {
            logger.DEBUG(LogCategory.SALOON,
                string.Format("GET CURRENT SESSION WAITING ({0} - {1})", Thread.CurrentContext.ContextID, Thread.CurrentThread.Name));

            //block for a longer while
            Thread.Sleep(10000);

            // Both conditions are re-checked every pass; if either is false, the request waits for
            // the next ten-second cycle.
            if (SenderUtils.canSendData && isInIdleState)
            {
                // Every exception, including network and deserialization failures, is discarded
                // without logging, and the next pass simply tries again.
                try
                {
                    NetworkRoute route = Cabinet.network.networkManager.getRouteFor(CabinetNetwork.GET_CURRENT_SESSION_ROUTE, new System.Collections.Generic.Dictionary<string, string>
                    {
                        {"session_token", Cabinet.model.session_token }
                    });
                    string serverAddress = Cabinet.network.networkManager.getUrlFor(CabinetNetwork.SERVER_ENDPOINT, route);
                    NetworkRequestState getCurrentSessionRequestState = StableNetworkManager.instance.httpGet(serverAddress, 10000, 2, 10000).callAndWaitForEnd();

                    if(getCurrentSessionRequestState.result.isAllOK)
                    {
                        var getCurrentSessionResponse = getCurrentSessionRequestState.result.deserialize<ResponseWithAnswer<CabinetSessionAnswer>>();
                        // isOK only compares the response status; with an empty answer array,
                        // answer[0] throws and the catch ends the pass.
                        if (isOK(getCurrentSessionResponse))
                        {
                            var sessionAnswer = getCurrentSessionResponse.answer[0];
                            logger.DEBUG(LogCategory.SALOON,
                                "GET CURRENT SESSION (" + MoneyUtils.centsToDollarString((long)sessionAnswer.cash) + ")");

                            // Checked again because the cabinet or game may have left idle while
                            // the request was in flight.
                            if (isInIdleState)
                            {
                                Cabinet.model.pendingSessionPostTicketConfirmation.ThreadSafeValue = false;
                            }
                        }

                    }                   
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// True only when the cabinet FSM is in CABINET_ENABLED, the game FSM is in LOBBY or
        /// BASE_GAME_IDLE, and hardware control holds no CASHIN context.
        /// </summary>
        private bool isInIdleState
        {
            get
            {
                if(Cabinet.FSM.isInState(CabinetState.CABINET_ENABLED))
                {
                    if((Cabinet.gameFSM.isInState(GameState.LOBBY) || Cabinet.gameFSM.isInState(GameState.BASE_GAME_IDLE)) &&
                        !Cabinet.hardwareControl.containsAny(ControlContext.CASHIN))
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
