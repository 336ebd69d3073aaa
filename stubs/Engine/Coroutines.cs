// Stand-in for the engine's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A yield that holds the coroutine while keepWaiting is true.
    public abstract class CustomYieldInstruction
    {
        /// <summary>
        /// Unlike the engine's CustomYieldInstruction, this one is not an IEnumerator, so
        /// Coroutine.Step keeps it as the thing waited for rather than pushing it as a nested
        /// routine.
        /// </summary>
        public abstract bool keepWaiting { get; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_IsDone;
        /// <summary>
        /// Only isDone exists here; the engine's AsyncOperation also has progress, priority,
        /// allowSceneActivation and a completed event.
        /// </summary>
        public bool isDone { get { return m_IsDone; } }
    }

    // A running routine: a stack of enumerators (a yielded IEnumerator runs nested) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal float resumeAt;
        internal int steppedFrame = -1;
        internal bool steppedAtEndOfFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Stop() { done = true; stack.Clear(); waitingFor = null; }

        internal bool WaitsForEndOfFrame { get { return waitingFor is WaitForEndOfFrame; } }

        // Whether what it waits for has come, in the main pass (after Update) or the end-of-frame pass.
        internal bool Ready(int frame, bool endOfFrame)
        {
            if (done) return false;
            var w = waitingFor;
            if (w is WaitForEndOfFrame)
                return endOfFrame && !(steppedFrame == frame && steppedAtEndOfFrame);
            if (endOfFrame) return false;
            if (steppedFrame == frame) return false;
            if (w == null) return true;
            if (w is WaitForSeconds) return Time.time >= resumeAt;
            if (w is Coroutine c) return c.done;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            return true;
        }

        // Runs until the next yield that waits.
        internal void Step(int frame, bool endOfFrame)
        {
            steppedFrame = frame;
            steppedAtEndOfFrame = endOfFrame;
            waitingFor = null;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingFor = current;
                if (current is WaitForSeconds wfs) resumeAt = Time.time + wfs.seconds;
                return;
            }
            done = true;
        }
    }
}
