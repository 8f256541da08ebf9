/*
 * Base component for one state of FSM: runInState picks the state list it joins, and FSM calls its
 * hooks on entering, updating and leaving that state. DispatchEventInState queues events, and FSM
 * hands them to OnStateEvent one by one when it processes events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.telbeno.common.log;

namespace com.telbeno.common.fsm
{
    public abstract class FSMStateBehaviour<T,E> : MonoBehaviour 
    {
        static readonly ILog logger = LoggerFactory.getLogger(typeof(FSMStateBehaviour<T,E>));
        
        /// <summary>
        /// Each behaviour has its own scheduler, advanced in InnerStateUpdate and emptied by Reset
        /// when its state is left.
        /// </summary>
        public FSMScheduler scheduler = new FSMScheduler();
        public abstract T runInState { get; }
        public Queue<E> stateEvents = new Queue<E>();

        public virtual void OnStateTransition()
        {
        }

        public virtual void OnStateEnter()
        {
        }

        public virtual void OnStateExit()
        {
        }

        public void InnerStateUpdate()
        {
            // Scheduled actions run before OnStateUpdate in the same tick.
            scheduler.Update();
            OnStateUpdate();
        }

        public virtual void OnStateUpdate()
        {
        }

        public virtual void OnStateEvent(E stateEvent)
        {
        }
        public void DispatchEventInState(E stateEvent)
        {
            stateEvents.Enqueue(stateEvent);       
        }

        /// <summary>
        /// FSM calls this after OnStateExit, so pending events and schedules do not carry over into
        /// a later visit.
        /// </summary>
        public void Reset()
        {
            stateEvents.Clear();
            scheduler.Clear();
        }
    }
}
