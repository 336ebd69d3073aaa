/*
 * Combines child animations and repeating timed callbacks into one animation that ends once every
 * timer has fired its full count and every child item has ended. Callers add items and timers
 * while building it. Each Tick first fires any timers that are due against Time.time, and then
 * ticks every item. An item wraps one animation, can swap in a new one, and calls OnEnded when the
 * current one finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace qualenia.cardsystem
{
    /// <summary>
    /// Tracks start and end for one wrapped animation so that End and OnEnded run once per
    /// animation.
    /// </summary>
    public class ComplexAnimItem
    {
        IQualeniaAnim UnderlyingAnim;
        bool mIsEnded;
        bool mIsStarted;
        /// <summary>
        /// Defaults to an empty delegate so Tick can call it without a null check.
        /// </summary>
        public System.Action OnEnded = () => {};

        /// <summary>
        /// Starts the animation here; mIsStarted stays false, so the first Tick calls Start on it
        /// again.
        /// </summary>
        public ComplexAnimItem( IQualeniaAnim underlyingAnim)
        {
            UnderlyingAnim = underlyingAnim;
            underlyingAnim.Start();
        }

        /// <summary>
        /// Clears both flags, so an item that has already ended resumes: the next Tick starts the
        /// new animation, and OnEnded fires again when that animation ends.
        /// </summary>
        public void Replace(IQualeniaAnim newunderlying)
        {
            this.UnderlyingAnim = newunderlying;
            this.mIsStarted = false;
            this.mIsEnded = false;
        }
        public void Tick()
        {
            // After the item ends, later ticks do nothing.
            if( !IsEnded )
            {
                if( !mIsStarted )
                {
                    UnderlyingAnim.Start();
                    mIsStarted = true;
                }
                UnderlyingAnim.Tick();
                // Checking right after the tick lets completion be handled in the same frame.
                if (UnderlyingAnim.IsEnded)
                {
                    mIsEnded = true;
                    UnderlyingAnim.End();
                    OnEnded();
                }
            }
               

        }
        public bool IsEnded
        {
            get
            {
                return mIsEnded;
            }

        }
    }


    /// <summary>
    /// Calls the callback Count times, at most once per Tick, with at least EverySecs between
    /// calls, counted from LastTick. For example, with count 3, everySecs 0.5 and creation at t=10,
    /// the first call happens on the first tick at or after 10.5.
    /// </summary>
    class ComplexAnimTimer
    {
        int Count;
        float EverySecs;
        float LastTick;
        System.Action Callback;

        public ComplexAnimTimer( int count, float everySecs, float lastTick, System.Action callback )
        {
            Count = count;
            EverySecs = everySecs;
            LastTick = lastTick;
            Callback = callback;
        }

        public void Tick( float now )
        {
            if (Count > 0)
            {
                if( now >= LastTick + EverySecs )
                {
                    --Count;
                    // LastTick takes the actual tick time rather than LastTick + EverySecs, so any
                    // frame lateness carries into the next interval.
                    LastTick = now;
                    Callback();
                }
            }

        }

        public bool IsEnded
        {
            get
            {
                // A timer created with count 0 is ended from the start and never calls its
                // callback.
                return Count == 0;
            }
        }

    }

    public class ComplexAnim : IQualeniaAnim
    {

        List<ComplexAnimItem> mAnims = new List<ComplexAnimItem>();
        List<ComplexAnimTimer> mTimers = new List<ComplexAnimTimer>();
        public ComplexAnim( )
        {
        }

        /// <summary>
        /// The interval is measured from the moment the timer is added, because Start does nothing.
        /// </summary>
        public void AddTimer( int count, float everySecs, System.Action callback)
        {
            mTimers.Add( new ComplexAnimTimer( count, everySecs, Time.time, callback));
        }

        /// <summary>
        /// Returns the item so the caller can set OnEnded or call Replace later; the wrapped
        /// animation is started immediately.
        /// </summary>
        public ComplexAnimItem AddAnim(IQualeniaAnim anim)
        {
            var newAnim = new ComplexAnimItem(anim);
            mAnims.Add(newAnim);
            return newAnim;

        }

        public void Start()
        {
        }

        /// <summary>
        /// Timers run before items, so timer callbacks may add items. An OnEnded callback that adds
        /// an item while the item loop runs would change the list being enumerated, and
        /// List&lt;T&gt; throws in that case.
        /// </summary>
        public void Tick()
        {
            var now = Time.time;
            foreach (var t in mTimers)
            {
                t.Tick(now);
            }

            foreach (var a in mAnims)
            {
                a.Tick();
            }
        }

        public bool IsEnded
        {
            get
            {
                // With no timers and no items, the animation counts as ended immediately.
                return mTimers.All(a => a.IsEnded) && mAnims.All(a => a.IsEnded);
            }
        }

        public void End()
        {

        }

        public void CreateDebug(GameObject o)
        {

        }

    }
}
