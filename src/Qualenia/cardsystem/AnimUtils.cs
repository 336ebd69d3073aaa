/*
 * Provides four composable animations: one that runs children one after another, one that runs
 * them together, one that ends when a callback returns true, and one that drives a callback with
 * the fraction of a set duration that has elapsed. Each is used by calling Start and then Tick
 * repeatedly until IsEnded turns true. In all four, End and CreateDebug have empty bodies. The two
 * composite classes copy their children into an array when constructed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace qualenia.cardsystem
{
    /// <summary>
    /// Advances to the next child only after the current child reports IsEnded.
    /// </summary>
    class SequentialAnim : IQualeniaAnim
    {
        IQualeniaAnim[] mAnims;
        int mCurrentAnimIndex;

        public SequentialAnim(IEnumerable<IQualeniaAnim> anims)
        {
            mAnims = anims.ToArray();
        }

        /// <summary>
        /// Returns None once the index passes the last child, and IsEnded is defined as exactly
        /// that case.
        /// </summary>
        private Functional.Option<IQualeniaAnim> CurrentAnim
        {
            get { return mCurrentAnimIndex >= mAnims.Length ? Functional.Option<IQualeniaAnim>.None : Functional.Option.Some(mAnims[mCurrentAnimIndex]); }
        }

        /// <summary>
        /// Starts the child at the index moved by delta. If that child has already ended right
        /// after Start, the method recurses to the following child, so several instantly-ended
        /// children are skipped in one call. For example, with three children where the first two
        /// end on Start, the index is 2 once Start returns.
        /// </summary>
        void StartNext(int delta)
        {
            mCurrentAnimIndex += delta;
            var next = CurrentAnim;
            if (next.Match(a => { a.Start(); return a.IsEnded; }, () => false))
            {
                StartNext(1);
            }
        }

        public void Start()
        {
            // Resetting the index here lets the same sequence be run again from the first child.
            mCurrentAnimIndex = 0;
            StartNext(0);
        }

        public void Tick()
        {
            // When this tick ends the current child, the next child is started in the same frame
            // instead of waiting for the next Tick.
            CurrentAnim.MatchAction(a => { a.Tick(); if (a.IsEnded) { StartNext(1); } });
        }

        public void End()
        {
        }

        public void CreateDebug(GameObject o)
        {
        }

        public bool IsEnded
        {
            get { return CurrentAnim.IsNone; }
        }
    }

    /// <summary>
    /// Starts every child at once and reports ended when all of them have.
    /// </summary>
    class ParallelAnim : IQualeniaAnim
    {
        IQualeniaAnim[] mAnims;

        public ParallelAnim(IEnumerable<IQualeniaAnim> anims)
        {
            mAnims = anims.ToArray();
        }

        public void Start()
        {
            foreach (var a in mAnims)
            {
                a.Start();
            }
        }

        public void Tick()
        {
            // Children that have ended are skipped so none is ticked past its end.
            foreach (var a in mAnims.Where(a2 => !a2.IsEnded))
            {
                a.Tick();
            }
        }

        public void End()
        {
        }

        public void CreateDebug(GameObject o)
        {
        }

        public bool IsEnded
        {
            // All returns true for an empty array, so a parallel animation with no children ends
            // immediately.
            get { return mAnims.All(a => a.IsEnded); }
        }
    }

    /// <summary>
    /// Ends on the first Tick in which the function returns true, and the function is not called
    /// after that.
    /// </summary>
    class FunctionAnim : IQualeniaAnim
    {
        System.Func<bool> mTickFunc;
        bool mEnded;

        public FunctionAnim(System.Func<bool> tickFunc)
        {
            mTickFunc = tickFunc;
        }

        public void Start()
        {
            // Start does not call the function, so IsEnded stays false until the first Tick, even
            // when the function would return true at once.
            mEnded = false;
        }

        public void Tick()
        {
            if (!mEnded)
            {
                mEnded = mTickFunc.Invoke();
            }
        }

        public void End()
        {
        }

        public void CreateDebug(GameObject o)
        {
        }

        public bool IsEnded
        {
            get { return mEnded; }
        }
    }

    /// <summary>
    /// Passes the action the elapsed fraction of mAnimTime on each Tick, ending with exactly 1.
    /// </summary>
    class TimeActionAnim : IQualeniaAnim
    {
        System.Action<float> mAction;
        float mAnimTime;
        float mStartTime;
        bool mEnded;

        public TimeActionAnim(float mAnimTime, System.Action<float> mAction)
        {
            this.mAction = mAction;
            this.mAnimTime = mAnimTime;
        }

        public void Start()
        {
            // The duration is measured against Unity's scaled game time.
            mStartTime = Time.time;
            mEnded = false;
        }

        public void Tick()
        {
            var now = Time.time;
            // For example, with mAnimTime 2 and 0.5 s elapsed, the fraction is 0.25.
            var timeDiff = (now - mStartTime) / mAnimTime;
            if (timeDiff >= 1)
            {
                // The final call passes exactly 1 rather than the computed fraction, so the action
                // ends at its end value even when a frame lands past the duration.
                mAction(1);
                mEnded = true;
            }
            else
            {
                mAction(timeDiff);
            }
        }

        public void End()
        {
        }

        public void CreateDebug(GameObject o)
        {

        }

        public bool IsEnded
        {
            get { return mEnded; }
        }
    }




}
