/*
 * Base type for SimpleFSM states: getState gives the key that SimpleFSM uses to find the state,
 * and the virtual hooks default to doing nothing.
 */
using System;

namespace com.telbeno.common.fsm
{
    public abstract class State<T, E> where T : struct, IConvertible, IComparable, IFormattable
    {
        public abstract T getState();
        public abstract void processInternalEvents(E eventObj);
        public virtual void onStateEnter() { }
        public virtual void onStateExit() { }
        public virtual void onStateUpdate(float deltaTime) { }
    }
}
