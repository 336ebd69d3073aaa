/*
 * Runs an action once per frame through a coroutine on the given behaviour, and returns a UniRx
 * disposable that stops it.
 */
using System.Collections;
using System;
using UnityEngine;
using UniRx;

namespace qualenia.cardsystem
{
    public static class MonoBehaviourExtensions
    {
        private static IEnumerator TickCoroutine(Action tickAction)
        {
            while (true)
            {
                // Yielding before invoking means the first call happens on the next frame, not
                // during EveryUpdate itself.
                yield return null;
                tickAction.Invoke();
            }
        }

        /// <summary>
        /// Helper for Update()
        /// </summary>
        /// <returns>The disposable object for stopping.</returns>
        public static IDisposable EveryUpdate(this MonoBehaviour behaviour, Action tickAction)
        {
            var coroutine = behaviour.StartCoroutine(TickCoroutine(tickAction));
            return Disposable.Create(() => behaviour.StopCoroutine(coroutine));
        }
    }
}
