/*
 * Extension methods that move scroller elements between layout positions and keep the scroller's
 * state consistent. Layouts come from the scroller's GetScrollerInfo and GetMaxScrollPos. Refresh
 * is the shared core: it animates every element to its slot and then commits elements, scrollLoc,
 * event enabling and button visibility in one trailing action. Scroll, Move and MoveWithAnimation
 * build on Refresh. InitializeElements snaps elements into place without animating. LerpMiddle
 * supplies the evenly spaced parameters used by the V2 layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace qualenia.cardsystem
{
    public static class ScrollerExtensions
    {
        /// <summary>
        /// The up button shows whenever the scroller is past the start; the down button shows
        /// whenever it is short of GetMaxScrollPos for the current element count.
        /// </summary>
        public static void UpdateScrollButtons(this QualeniaBaseScroller src)
        {
            int maxloc = src.GetMaxScrollPos(src.elements.Count);

            if (src.upScrollButon != null)
            {
                src.upScrollButon.SetActive(src.scrollLoc > 0);
            }

            if (src.downScrollButton != null)
            {
                src.downScrollButton.SetActive(src.scrollLoc < maxloc);
            }
        }

        /// <summary>
        /// The transforms animate in parallel, and elements and scrollLoc change only after they
        /// finish. Until then the scroller still reports its old state. It relies on info having an
        /// entry for every element of els.
        /// </summary>
        public static IQualeniaAnim Refresh(this QualeniaBaseScroller src, float animTime, GameObject[] els, int newScrollPos)
        {
            var info = src.GetScrollerInfo(els.Length, newScrollPos);

            
            IQualeniaAnim anim = Animations.Parallel(Enumerable.Range(0, info.Length).Select(i =>
            {
                return Animations.TransformAnim
                (els[i], animTime, info[i].Loc);
            }));

            return Animations.Concat(anim, Animations.Action(() =>
            {
                for (int i = 0; i < els.Length; i++)
                {
                    FlexEventTrigger evt = els[i].GetComponent<FlexEventTrigger>();
                    if (evt != null)
                    {
                        // Elements laid out outside the visible window stop taking pointer events.
                        evt.eventsEnabled = info[i].IsInView;
                    }
                }

                src.elements = els.ToList();
                src.scrollLoc = newScrollPos;
                UpdateScrollButtons(src);
            }));
        }

        public static IQualeniaAnim Scroll(this QualeniaBaseScroller src, int scrollDelta, float animTime)
        {
            int np = src.scrollLoc + scrollDelta;

            // Example: at scrollLoc 0 with delta -1, np is -1, so this returns a no-op action.
            // Returning that instead of null lets callers still queue the result.
            if (np < 0 || np > src.GetMaxScrollPos(src.elements.Count))
            {
                return Animations.Action(() => { });
            }

            return Refresh(src, animTime, src.elements.ToArray(), np);
        }

        /// <summary>
        /// Transfers elements one at a time. The three lists are captured by the closures and
        /// persist across steps. Each step takes the next element from srcEls, refreshes src with
        /// scrollLoc clamped to the new maximum, and plays animGenerator on the element. When that
        /// finishes, the element is appended to destEls and dest is refreshed scrolled to its end.
        /// </summary>
        public static IQualeniaAnim MoveWithAnimation(this QualeniaBaseScroller src, QualeniaBaseScroller dest, GameObject[] move,
            Func<GameObject, IQualeniaAnim> animGenerator, float everyTime, float scrollerTime)
        {
            List<GameObject> restMoves = move.ToList();
            List<GameObject> srcEls = new List<GameObject>(src.elements);
            List<GameObject> destEls = new List<GameObject>(dest.elements);

            ComplexAnim ca = new ComplexAnim();
            // The two placeholder slots are replaced on each step, so src and dest each keep only
            // their latest refresh rather than stacking them.
            ComplexAnimItem srcRefresh = ca.AddAnim(Animations.Empty);
            ComplexAnimItem destRefresh = ca.AddAnim(Animations.Empty);

            Action startAction = () =>
            {
                GameObject m = restMoves[0];
                restMoves.RemoveAt(0);
                srcEls.Remove(m);

                srcRefresh.Replace(Refresh(src, scrollerTime, srcEls.ToArray(),
                    Math.Min(src.scrollLoc, src.GetMaxScrollPos(srcEls.Count))));

                ca.AddAnim(animGenerator(m)).OnEnded = () =>
                {
                    destEls.Add(m);

                    destRefresh.Replace(Refresh(dest, scrollerTime, destEls.ToArray(),
                        dest.GetMaxScrollPos(destEls.Count)));
                };
            };

            // The first element starts at once. restMoves.Count is read after this call, so the
            // timer handles the remaining move.Length - 1 elements, spaced by everyTime.
            startAction();

            ca.AddTimer(restMoves.Count, everyTime, startAction);
            return ca;
        }

        public static IQualeniaAnim Move(this QualeniaBaseScroller src, QualeniaBaseScroller dest, GameObject[] move, float animTime)
        {
            // Except is a set operation, so it also drops any duplicate entries in src.elements.
            GameObject[] srcend = src.elements.Except(move).ToArray();
            GameObject[] destend = dest.elements.Concat(move).ToArray();

            // The source keeps its position unless the smaller list can no longer scroll that far.
            // Example with StackScrollerV2 and maxLocs 4: 6 elements at scrollLoc 2 minus 2 moved
            // leaves 4, so the maximum becomes 0 and scrollLoc becomes 0.
            int newSrcScrollLoc = Math.Min(src.GetMaxScrollPos(srcend.Length), src.scrollLoc);

            return Animations.Parallel(
                Refresh(src, animTime, srcend.ToArray(), newSrcScrollLoc),
                Refresh(dest, animTime, destend.ToArray(), dest.scrollLoc)
            );
        }

        public static void InitializeElements(this QualeniaBaseScroller src, IEnumerable<GameObject> els)
        {
            var real = els.ToList();
            var info = src.GetScrollerInfo(real.Count, 0);
            
            for (int i = 0; i < info.Length; i++)
            {
                // The layout is applied directly at scroll position 0, with no animation.
                info[i].Loc.SetTransform(real[i].transform);
                
                FlexEventTrigger evt = real[i].GetComponent<FlexEventTrigger>();
                if (evt != null)
                {
                    evt.eventsEnabled = info[i].IsInView;
                }
                
            }

            src.scrollLoc = 0;
            src.elements = real;
            UpdateScrollButtons(src);
        }

        
        /// <summary>
        /// Returns numItems evenly spaced parameters covering 0 to 1. Example: 4 gives 0, 1/3, 2/3,
        /// 1, and 1 gives the single midpoint 0.5. Zero or negative counts throw.
        /// </summary>
        public static IEnumerable<float> LerpMiddle(int numItems)
        {
            if (numItems <= 0)
            {
                throw new ArgumentException(numItems.ToString());
            }

            if (numItems == 1)
            {
                yield return 0.5f;
            }
            else
            {
                yield return 0.0f;

                for (int i = 0; i < numItems - 2; i++)
                {
                    yield return (i + 1) / (float)(numItems - 1);
                }

                yield return 1.0f;
            }
        }
    }
}
