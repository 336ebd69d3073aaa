/*
 * Builds IQualeniaAnim values from delegates, timed callbacks and other animations, and combines
 * them in parallel or in sequence. The factories only wrap their arguments in anim classes, so the
 * timing rules live in those classes. Extension methods let a GameObject produce a transform
 * tween, add start and end log lines around an anim, and let a controller accept a bare Action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.belvaro;
using UnityEngine;

namespace qualenia.cardsystem
{
    public static class Animations
    {
        static QualeniaLog mLog = QualeniaLogger.GetLog("Animations");

        /// <summary>
        /// One shared no-op instance; every use of Empty refers to the same object.
        /// </summary>
        public static IQualeniaAnim Empty = Action(() =>
        {
        });

		public static IQualeniaAnim Action(Action act) {
			return new DelegateAnim (delegate {
				act();
			});
		}

        public static IQualeniaAnim Animate(float animTime, Action<float> act)
        {
            return new TimeActionAnim(animTime, act);
        }

        public static IQualeniaAnim Animate(Func<bool> tick)
        {
            return new FunctionAnim(tick);
        }

        public static IQualeniaAnim Defer(Func<IQualeniaAnim> f)
        {
            return new ExecAnim(f);
        }

        public static void	Add	(this QualeniaAnimController c, Action act) {
			c.Add (Action(act));
		}

		/// <summary>
		/// The start pose is read when TransformAnim is called, not when the anim begins to play,
		/// so any move of the target in between is overwritten by the lerp from the old pose.
		/// </summary>
		public static IQualeniaAnim TransformAnim(this GameObject target, float animTime, TransformStruct dest) {
			
            TransformStruct start = new TransformStruct(target.transform);
			return Animate (animTime, delegate(float t) {
				TransformStruct.Lerp (start, dest, t).SetTransform (target.transform);
			});
		}

        public static IQualeniaAnim Parallel(IEnumerable<IQualeniaAnim> anims) {
            return new ParallelAnim(anims);
        }

        /// <summary>
        /// The cast is needed: passing the array as is would bind to this params overload again and
        /// recurse.
        /// </summary>
        public static IQualeniaAnim Parallel(params IQualeniaAnim[] anims) {
            return Parallel((IEnumerable<IQualeniaAnim>) anims);
        }

        public static IQualeniaAnim Sequential(IEnumerable<IQualeniaAnim> anims)
        {
            return new SequentialAnim(anims);
        }
        public static IQualeniaAnim Sequential(params IQualeniaAnim[] anims)
        {
            return Sequential((IEnumerable<IQualeniaAnim>) anims);
        }

        public static IQualeniaAnim Concat(this IQualeniaAnim anim, IQualeniaAnim anim2)
        {
            return Sequential(anim, anim2);
        }

        public static IQualeniaAnim DebugLog(this IQualeniaAnim anim, string desc)
        {
            return Sequential(
                Action(delegate
                {
                    mLog.Log("Starting " + desc);
                }),
                anim,
                Action(delegate
                {
                    mLog.Log("Ended " + desc);
                })
                );
        }
    }
}
