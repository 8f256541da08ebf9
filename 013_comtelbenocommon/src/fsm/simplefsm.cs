/*
 * Keeps a list of State objects and switches between them. On each switch it calls the old state's
 * exit hook, then the onTransition callback, then the new state's enter hook. Unlike FSM, it
 * switches immediately and has no event queue. States are found by comparing NumericType values,
 * so the first registered state for a value wins.
 */
using com.telbeno.common.log;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.telbeno.common.fsm
{

    public class SimpleFSM<T, E> : MonoBehaviour where T : struct, Enum, IConvertible, IComparable, IFormattable
    {
        /// <summary>
        /// Duplicates are accepted; getState returns the first match.
        /// </summary>
        protected List<State<T, E>> states = new List<State<T, E>>();
        protected State<T, E> currentState;
        protected Action<T> onTransition;

        private static readonly ILog logger = LoggerFactory.getLogger(typeof(SimpleFSM<T, E>));

        public void addState(State<T, E> state)
        {            
            states.Add(state);
        }

        public State<T, E> getCurrentState()
        {
            return currentState;
        }

        public bool isInState(T state)
        {
            // Reference comparison with the looked-up state; when the state is unregistered and
            // none has been entered yet, both sides are null and the result is true.
            return currentState == getState(state);
        }

        public void transition(T targetState)
        {

            try
            {

                if (currentState != null)
                {
                    // Requesting the current state does nothing: no exit, no callback, no
                    // re-entry.
                    if (targetState.Equals(currentState.getState()))
                    {
                        return;
                    }

                    logger.DEBUG(LogCategory.FSM, string.Format("EXITING GAME STATE ========================= {0} =========================", currentState.getState()));
                    currentState.onStateExit();
                }

                onTransition?.Invoke(targetState);

                // An unregistered target gives null here. The enter call below then throws
                // NullReferenceException, which is logged and rethrown, after the old state has
                // already exited.
                currentState = getState(targetState);

                logger.DEBUG(LogCategory.FSM, string.Format("ENTER GAME STATE ========================= {0} =========================", targetState));
                currentState.onStateEnter();
            }
            catch (Exception e)
            {
                logger.EXCEPTION(LogCategory.FSM, e, "Exception ocurred on transition");
                throw e;
            }
        }

        private State<T, E> getState(T targetState)
        {
            for (int i = 0; i < states.Count; i++)
            {
                if (UnsafeUtils.NumericType(states[i].getState()) == UnsafeUtils.NumericType(targetState))
                {
                    return states[i];
                }
            }

            // Null when no registered state matches.
            return null;
        }

    }


}
