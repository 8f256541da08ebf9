/*
 * Generic queue-and-callback event bus. dispatch enqueues events onto a concurrent queue, and
 * ProcessEvents later drains that queue on the caller's thread, handing each event to every
 * registered callback in registration order. The queue accepts enqueues from any thread. The
 * callback list is a plain List, so registering or unregistering concurrently with ProcessEvents
 * is not coordinated.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using com.telbeno.common.log;
using com.telbeno.common.io;

namespace com.telbeno.common.io
{
    /// <summary>
    /// The second dispatch overload also needs T to have a public constructor matching (U, object).
    /// </summary>
    public class GenericEventManager<T, U> where T: GenericEvent<U> 
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(GenericEventManager<T, U>));
        private ConcurrentQueue<T> events = new ConcurrentQueue<T>();

        private List<System.Action<T>> eventCallbacks = new List<Action<T>>();
        
        public void registerCallback(Action<T> eventCallback)
        {
            eventCallbacks.Add(eventCallback);
        }
        
        public void unregisterCallback(Action<T> eventCallback)
        {
            eventCallbacks.Remove(eventCallback);
        }

        public void ProcessEvents()
        {
            // Loops until the queue is empty, so events dispatched by callbacks during processing
            // are delivered in the same call.
            while (events.Count > 0)
            {
                if (events.TryDequeue(out T gameEvent))
                {
                    foreach (Action<T> eventCallback in eventCallbacks.GetRange(0, eventCallbacks.Count)) // because some callbacks might unregister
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

        public void dispatch(T gameEvent)
        {
            events.Enqueue(gameEvent);
        }
        
        public void dispatch(U type, object data = null)
        {
            Type itemType = typeof(T);
            // Builds T through its (U, object) constructor. A null data argument is passed through
            // as the second constructor argument.
            T instance = Activator.CreateInstance(itemType, new[] { type, data }) as T;
            dispatch(instance);
        }
    }
}
