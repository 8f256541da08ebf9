/*
 * Queues IOEvents from any thread and delivers them to registered callbacks only when
 * ProcessEvents is called. Hardware classes in this code call dispatch with an event type and an
 * optional payload. dispatch logs each event before enqueueing it. The queue and callback list are
 * protected, and ProcessEvents is virtual, so subclasses can change how events are drained.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using com.telbeno.common.log;
using com.telbeno.common.utils;

namespace com.telbeno.common.io
{
    public class IOEventManager
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(IOEventManager));
        protected ConcurrentQueue<IOEvent> events = new ConcurrentQueue<IOEvent>();
        
        protected List<Action<IOEvent>> eventCallbacks = new List<Action<IOEvent>>();

        public void registerCallback(Action<IOEvent> eventCallback)
        {
            eventCallbacks.Add(eventCallback);
        }

        public void unregisterCallback(Action<IOEvent> eventCallback)
        {
            eventCallbacks.Remove(eventCallback);
        }

        public virtual void ProcessEvents()
        {
            // Keeps draining until empty, including events that callbacks dispatch while running.
            while (events.Count > 0)
            {
                if (events.TryDequeue(out IOEvent gameEvent))
                {
                    foreach (Action<IOEvent> eventCallback in eventCallbacks.GetRange(0, eventCallbacks.Count)) // because some callbacks might unregister
                    {
                        try
                        {
                            eventCallback.Invoke(gameEvent);
                        }
                        catch (Exception e)
                        {
                            logger.error(e.Message);
                            logger.error(e.StackTrace);
                        }
                    }
                }
            }
        }

        public void dispatch(IOEvent gameEvent)
        {
            // Payload text for the log: empty for null, the name for an enum, JSON otherwise.
            // Serialization runs on the dispatching thread, so a payload that fails to serialize
            // throws before the event is enqueued.
            string dataString = gameEvent.Data == null ? "": 
                (gameEvent.Data is Enum? gameEvent.Data.ToString(): JsonUtils.toJson(gameEvent.Data));
            logger.debug($"[IO EVENT     ] {gameEvent.EventType} {dataString}");
            events.Enqueue(gameEvent);
        }
        
        public void dispatch(IOEventType type, object data = null)
        {
            dispatch(new IOEvent(type, data));
        }
    }
}
