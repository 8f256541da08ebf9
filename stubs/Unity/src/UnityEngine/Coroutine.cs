// Stands in for the Unity engine: coroutines and what they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>
    /// A running routine: a yielded IEnumerator runs nested in it, and the routine goes on when
    /// the nested one ends. Yielding null waits a frame, WaitForSeconds waits on Time.time, and a
    /// Coroutine waits for that one to end; a CustomYieldInstruction holds it at least a frame.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly IEnumerator routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float resumeAt;
        private Coroutine waitFor;
        private int steppedInFrame = -1;
        internal bool done;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
            stack.Push(routine);
        }

        internal bool Ready => !done && steppedInFrame < Time.frameCount && (waitFor == null || waitFor.done) && Time.time >= resumeAt;

        internal void Step()
        {
            steppedInFrame = Time.frameCount;
            waitFor = null;
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    // A custom yield instruction is first asked in the next frame.
                    if (nested is CustomYieldInstruction)
                        return;
                    continue;
                }
                if (yielded is WaitForSeconds wait)
                    resumeAt = Time.time + wait.seconds;
                else if (yielded is Coroutine other)
                    waitFor = other;
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Yielded as a nested routine: it holds the coroutine while keepWaiting is true, checked once
    /// a frame.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting => predicate();
    }
}
