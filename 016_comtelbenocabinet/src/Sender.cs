/*
 * Base for the background senders. start launches a background thread that calls the subclass's
 * SenderLoop over and over until stop clears the running flag. InnerSenderLoop adds no delay
 * between calls, so each SenderLoop must wait or block on its own.
 */
using com.telbeno.cabinet.fsm;
using com.telbeno.common.clock;
using com.telbeno.common.network;
using System;
using System.Threading;
using UnityEngine.Profiling;
namespace com.telbeno.cabinet
{
    // parent class for all senders
    // -----------------------------------------------------------
    public abstract class Sender
    {
        private Thread thread;
        protected string threadName = "custom sender thread";
        private bool running;
        private CustomSampler sampler;

        public abstract void SenderLoop();

        // -----------------------------------------------------------
        public void start()
        {
            sampler = CustomSampler.Create("MyCustomSampler");
            running = true;            

            this.thread = new Thread(InnerSenderLoop);
            this.thread.IsBackground = true;
            this.thread.Start();
        }

        // -----------------------------------------------------------
        public void stop()
        {
            // Does not interrupt the thread; the current SenderLoop call, with any sleep or
            // blocking request in it, finishes before the flag is seen.
            running = false;
        }

        // -----------------------------------------------------------
        private void InnerSenderLoop()
        {
            while (running)
            {
                try
                {
                    SenderLoop();
                }
                catch (Exception)
                {
                    // Any exception escaping SenderLoop is discarded and followed by a one-second
                    // pause, so the thread keeps retrying instead of ending.
                    Thread.Sleep(1000); //wait here before retrying
                }
            }

            Profiler.EndThreadProfiling();
        }

        // -----------------------------------------------------------
        public bool isOK(Response response)
        {
            return response.resultStatus == Status.OK;
        }

        protected void DispatchEventInStates(CabinetStateEventType eventType, object data, Guid id)
        {
            Cabinet.FSM.DispatchInAllStates(new CabinetStateEvent(eventType,data, id));
        }
        /// <summary>
        /// Dispatches a synthetic error Response, with OFFLINE as message and error description,
        /// under the given event type. It then dispatches NETWORK_FAILED carrying that event type;
        /// both use the same id.
        /// </summary>
        protected void networkFailed(CabinetStateEventType eventType, Guid id)
        {
            Response emptyResponse = new Response();
            emptyResponse.CurrentTime = GlobalClock.Now();
            emptyResponse.Message = emptyResponse.ErrorDescription = CabinetErrorReason.OFFLINE;
            emptyResponse.Status= "error";
            DispatchEventInStates(eventType, emptyResponse, id);
            DispatchEventInStates(CabinetStateEventType.NETWORK_FAILED, eventType, id);
        }
    }
}
