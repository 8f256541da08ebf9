/*
 * Queue-based game event bus. dispatch logs an event with its data serialized to JSON and enqueues
 * it on a concurrent queue, so it may be called from any thread. ProcessEvents later drains the
 * queue and calls every registered callback for each event. While processing is set, register and
 * unregister calls are parked in pending lists. These lists are applied after each event, so
 * changes made inside a callback take effect from the next event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using com.telbeno.common.log;
using com.telbeno.common.utils;

using static com.telbeno.common.log.LogCategory;

namespace com.telbeno.cabinet.events
{
    public struct GameEvent
    {
        public GameEvent(GameEventType eventType, object data = null)
        {
            EventType = eventType;
            Data = data;
            // Events built without an id carry Guid.Empty.
            Id = Guid.Empty;
        }
        public GameEvent(GameEventType eventType, object data, Guid id)
        {
            EventType = eventType;
            Data = data;
            Id = id;
        }
        public GameEventType EventType { get; }
        public object Data { get; }
        public Guid Id { get; }

        public override string ToString()
        {
            return "GameEvent:" + EventType.ToString();
        }
    }

    public class GameEventManager
    {
        readonly ILog logger = LoggerFactory.getLogger(typeof(GameEventManager));

        private object[] logSingleArg = new object[1];

        private ConcurrentQueue<GameEvent> events = new ConcurrentQueue<GameEvent>();

        private List<Action<GameEvent>> eventCallbacks = new List<Action<GameEvent>>();
        /// <summary>
        /// Pending additions and removals collected while ProcessEvents is running. Both are
        /// guarded by lock(this).
        /// </summary>
        private List<Action<GameEvent>> eventsToAddCallbacks = new List<Action<GameEvent>>();
        private List<Action<GameEvent>> eventsToRemoveCallbacks = new List<Action<GameEvent>>();

        private bool processing;

        public void registerCallback(Action<GameEvent> eventCallback)
        {
            lock (this)
            {
                if (processing)
                {
                    this.eventsToAddCallbacks.Add(eventCallback);
                    return;
                }

                this.eventCallbacks.Add(eventCallback);
            }
        }

        public void unregisterCallback(Action<GameEvent> eventCallback)
        {
            lock (this)
            {
                if (processing)
                {
                    this.eventsToRemoveCallbacks.Add(eventCallback);
                    return;
                }

                this.eventCallbacks.Remove(eventCallback);
            }
        }

        /// <summary>
        /// Callbacks are invoked outside the lock, and an exception from one callback is logged
        /// without stopping the rest.
        /// </summary>
        public void ProcessEvents()
        {
            lock (this)
            {
                processing = true;
            }

            while (events.Count > 0)
            {
                if (events.TryDequeue(out GameEvent evt))
                {
                    for (int i = 0; i < eventCallbacks.Count; i++)
                    {
                        try
                        {
                            eventCallbacks[i](evt);
                        }
                        catch (Exception e)
                        {
                            logger.EXCEPTION(APP, e);
                        }
                    }

                    lock (this)
                    {
                        // Removals are applied before additions. A callback added and then removed
                        // while handling the same event therefore ends up registered.
                        for (int i = 0; i < eventsToRemoveCallbacks.Count; i++)
                        {
                            this.eventCallbacks.Remove(eventsToRemoveCallbacks[i]);
                        }

                        for (int i = 0; i < eventsToAddCallbacks.Count; i++)
                        {
                            this.eventCallbacks.Add(eventsToAddCallbacks[i]);
                        }

                        eventsToAddCallbacks.Clear();
                        eventsToRemoveCallbacks.Clear();
                    }
                }
            }

            processing = false;
        }

        /// <summary>
        /// The Data is cast to T only to serialize it for the debug log. If the cast or the
        /// serialization throws, the log uses Data.ToString() instead. Either way the event is
        /// enqueued unchanged.
        /// </summary>
        public void dispatch<T>(GameEvent gameEvent)
        {
            string eventMsg = gameEvent.EventType.ToString();

            if (gameEvent.Data != null)
            {
                try
                {
                    var data = JsonUtils.toJson((T)gameEvent.Data);

                    if (data != null) eventMsg += " " + data;
                }
                catch (Exception)
                {
                    eventMsg += " " + gameEvent.Data.ToString();
                }
            }

            logger.DEBUG(PERFORMANCE, eventMsg);

            events.Enqueue(gameEvent);
        }

        public void dispatch(GameEventType type)
        {
            this.dispatch<Object>(new GameEvent(type));
        }

        public void dispatch(GameEventType type, object data)
        {
            this.dispatch<object>(new GameEvent(type, data));
        }

        public void dispatch<T>(GameEventType type, T data, Guid id)
        {
            this.dispatch<T>(new GameEvent(type, data, id));
        }

        public void dispatch<T>(GameEventType type, T data = default(T))
        {
            this.dispatch<T>(new GameEvent(type, data));
        }
    }
}
