// Part of the engine stand-in: the frame-loop hooks that the package stand-ins share (work posted to the main thread, timers by game time, per-frame checks), cleared by Frame.Reset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class StandInLoop
    {
        private static readonly object gate = new object();
        private static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        private static readonly List<Func<bool>> checks = new List<Func<bool>>();
        private static readonly List<Action> ticks = new List<Action>();
        private static readonly List<Action> resets = new List<Action>();
        private static bool hooked;

        private static void Hook()
        {
            lock (gate)
            {
                if (hooked) return;
                hooked = true;
            }
            Frame.Updating += Update;
            Frame.Resetting += () =>
            {
                timers.Clear();
                checks.Clear();
                foreach (var reset in resets) reset();
            };
        }

        // A stand-in's own per-frame step (run after the timers and checks) and its clearing on Frame.Reset. Main thread.
        internal static void Register(Action tick, Action reset)
        {
            Hook();
            ticks.Add(tick);
            resets.Add(reset);
        }

        // Runs the action on the main thread at the start of the next frame; from any thread.
        internal static void Post(Action action)
        {
            Hook();
            Frame.Post(action);
        }

        // Runs the action once the game time has advanced by the given seconds; from any thread.
        internal static void After(float seconds, Action action)
        {
            float due = Time.time + seconds;
            Post(() => timers.Add(new KeyValuePair<float, Action>(due, action)));
        }

        // Calls the check every frame until it returns true. Main thread.
        internal static void EachFrame(Func<bool> check)
        {
            Hook();
            checks.Add(check);
        }

        private static void Update()
        {
            if (timers.Count > 0)
            {
                // A step's worth of float rounding does not put a timer off by a frame.
                float now = Time.time + Time.deltaTime * 0.01f;
                var due = timers.FindAll(t => t.Key <= now);
                timers.RemoveAll(t => t.Key <= now);
                foreach (var t in due) Run(() => t.Value());
            }
            foreach (var check in checks.ToArray())
            {
                bool done = true;
                Run(() => done = check());
                if (done) checks.Remove(check);
            }
            foreach (var tick in ticks) tick();
        }

        // An exception in one piece of work is logged, and the rest still run.
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
