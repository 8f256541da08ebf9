// Stands in for the Unity engine: scripts, with the engine's messages called by reflection, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal bool started;

        /// <summary>
        /// Runs the routine up to its first yield now; the frame loop resumes it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            lock (coroutines)
                coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.done = true;
            lock (coroutines)
                coroutines.Remove(coroutine);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            lock (coroutines)
                StopCoroutine(coroutines.Find(c => c.routine == routine));
        }

        public void StopAllCoroutines()
        {
            lock (coroutines)
            {
                foreach (Coroutine coroutine in coroutines)
                    coroutine.done = true;
                coroutines.Clear();
            }
        }

        internal void StepCoroutines()
        {
            Coroutine[] running;
            lock (coroutines)
                running = coroutines.ToArray();
            foreach (Coroutine coroutine in running)
            {
                if (coroutine.Ready)
                    coroutine.Step();
                if (coroutine.done)
                    lock (coroutines)
                        coroutines.Remove(coroutine);
            }
        }

        /// <summary>
        /// Calls the parameterless message method of that name, public or not, declared on this
        /// type or a base. A message returning IEnumerator (such as Start) runs as a coroutine.
        /// An exception is logged, and the frame goes on.
        /// </summary>
        internal void SendMessageToSelf(string message)
        {
            MethodInfo method;
            lock (messages)
            {
                if (!messages.TryGetValue((GetType(), message), out method))
                {
                    for (Type type = GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
                        method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    messages[(GetType(), message)] = method;
                }
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(this, null) is IEnumerator routine)
                    StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }
}
