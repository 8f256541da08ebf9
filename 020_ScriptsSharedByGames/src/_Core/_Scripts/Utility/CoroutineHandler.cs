using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace _Core._Scripts.Utility
{
    /// <summary>
    /// Runs coroutines on a host and keeps track of them, so the ones started here can be stopped
    /// together without touching the host's other coroutines.
    /// </summary>
    public class CoroutineHandler
    {
        private readonly MonoBehaviour host;
        private readonly List<Coroutine> coroutines = new List<Coroutine>();

        public CoroutineHandler(MonoBehaviour host)
        {
            this.host = host;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = host.StartCoroutine(routine);
            coroutines.Add(coroutine);
            return coroutine;
        }

        /// <summary>
        /// A null coroutine is ignored.
        /// </summary>
        public void StopCoroutine(Coroutine coroutine)
        {
            if (coroutine == null) return;
            host.StopCoroutine(coroutine);
            coroutines.Remove(coroutine);
        }

        public void StopAndClearAllCoroutines()
        {
            foreach (Coroutine coroutine in coroutines)
                host.StopCoroutine(coroutine);
            coroutines.Clear();
        }
    }
}
