/*
 * Runs a state machine on a Unity GameObject, where each enum state can have several behaviour
 * components. registerBehaviour adds components and groups them by runInState. Go only records a
 * pending state, and transition later applies it: it exits and resets the old behaviours, then
 * enters the new ones. processEvents updates the active behaviours and then drains their event
 * queues, which DispatchInAllStates fills.
 */
using com.telbeno.common.log;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.telbeno.common.fsm
{
    public class FSM<T,E> : MonoBehaviour where T : struct, Enum, IConvertible, IComparable, IFormattable
    {    
        static readonly ILog logger = LoggerFactory.getLogger(typeof(FSM<T,E>));


        /// <summary>
        /// Each state maps to every behaviour registered for it, in registration order; a state
        /// with no registered behaviour has no key.
        /// </summary>
        Dictionary<T, List<FSMStateBehaviour<T, E>>> map = new Dictionary<T, List<FSMStateBehaviour<T, E>>>();
        public T currentStateName;
        public T previousState;
        /// <summary>
        /// The same list object stored in map for currentStateName, so registering another
        /// behaviour for the active state also adds it to the running set.
        /// </summary>
        protected List<FSMStateBehaviour<T,E>> currentStates;
        /// <summary>
        /// Receives the old and new state during transition, after previousState is set but before
        /// any new behaviour is entered.
        /// </summary>
        public Action<T,T> onStateEnterCallback;

        /// <summary>
        /// Pending target set by Go and reset to default once transition applies it.
        /// </summary>
        private T nextState;

        public void registerBehaviour(Type type)
        {
            // The component goes on this same GameObject and must derive from
            // FSMStateBehaviour<T,E> for the cast to succeed; its runInState decides which state's
            // list it joins.
            FSMStateBehaviour<T,E> behaviour = (FSMStateBehaviour<T,E>)gameObject.AddComponent(type);
            List<FSMStateBehaviour<T,E>> listAux;
            map.TryGetValue(behaviour.runInState, out listAux);
            if(listAux == null)
            {
                listAux = new List<FSMStateBehaviour<T,E>>();
                this.map[behaviour.runInState] = listAux;
            }
            listAux.Add(behaviour);                        
        }

	    void Start () 
	    {

        }
	
	    /// <summary>
	    /// All active behaviours are updated before any queued events are handled, so events
	    /// enqueued during an update, for example by a scheduled action, are processed in the same
	    /// call.
	    /// </summary>
	    public virtual void processEvents ()
	    {
            if (currentStates != null)
            {
                foreach (var state in currentStates)
                {
                    state.InnerStateUpdate();
                }

                foreach (var state in currentStates)
                {
                    // Draining with while means events that OnStateEvent enqueues on this
                    // behaviour are also handled before moving on.
                    while (state.stateEvents.Count > 0)
                    {
                        E stateEvent = state.stateEvents.Dequeue();
                        state.OnStateEvent(stateEvent);
                    }
                }
            }
	    }

        /// <summary>
        /// Returns true after applying the state requested by Go, or false when none is pending;
        /// calling it twice after one Go changes state once.
        /// </summary>
        public bool transition()
        {
            // A zero NumericType counts as no pending state, so a state whose NumericType is zero
            // can never be entered this way.
            if (UnsafeUtils.NumericType(nextState) != 0)
            {
                if (currentStates != null)
                {
                    foreach (var state in currentStates)
                    {
                        state.OnStateExit();
                        // Events still queued here never reached OnStateEvent; Reset below
                        // discards them along with any scheduled actions.
                        if (state.stateEvents.Count > 0)
                        {
                            logger.WARNING(LogCategory.UI, state.stateEvents.Count, " events leaked in the state");
                        }
                        state.Reset();
                    }
                }

                // This only logs; the map indexer further down still throws KeyNotFoundException
                // for a state with no behaviours.
                if (!map.ContainsKey(nextState))
                {
                    Debug.LogError("NOT present in FSM: " + nextState);
                }


                this.previousState = currentStateName;

                onStateEnterCallback?.Invoke(this.currentStateName, nextState);

                this.currentStates = map[nextState];
                this.currentStateName = nextState;
                // Cleared before the enter hooks, so a Go issued from OnStateEnter stays pending
                // for the next transition call instead of being lost.
                nextState = default;
                foreach (var state in currentStates)
                {
                    state.OnStateTransition();
                    // Every behaviour in the list shares the same runInState, so this ends up the
                    // same however many there are.
                    HydraLogger.currentState = state.runInState.ToString();
                    logger.PLAYER_DEBUG(LogCategory.FSM, "CORE STATE ========================= " + state.runInState.ToString() + " =========================");
                    state.OnStateEnter();
                }

                return true;
            }
            return false;
        }

        public void Go(T stateName)
        {            
            nextState = stateName;
        }

        /// <summary>
        /// Dispatch to all states that are active without transitioning
        /// </summary>
        /// <param name="gameEvent"></param>
        public void DispatchInAllStates(E gameEvent)
        {
            logger.INFO(LogCategory.UI, gameEvent.ToString());
            // Only the key matching currentStateName passes isInState, so only the active
            // behaviours receive the event; it stays queued until the next processEvents.
            foreach (T millionaireUIState in this.map.Keys)
            {
                if (isInState(millionaireUIState))
                {
                    List<FSMStateBehaviour<T,E>> listAux;
                    this.map.TryGetValue(millionaireUIState, out listAux);
                    if (listAux != null)
                    {
                        foreach (var fsmStateBehaviour in listAux)
                        {
                            fsmStateBehaviour.DispatchEventInState(gameEvent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares NumericType values rather than calling Equals.
        /// </summary>
        public bool isInState(T stateName)
        {
            return UnsafeUtils.NumericType(stateName) == UnsafeUtils.NumericType(currentStateName);
        }
    }
}
