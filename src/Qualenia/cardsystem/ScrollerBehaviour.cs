/*
 * Builds one scroll animation for a scroller and queues it on animController. Scroll wraps an
 * optional PreScrollAnimation, the scroller's own Scroll, and an optional PostScrollAnimation in
 * Animations.Defer and joins them with Animations.Concat in that order. The ±1 helpers pass the
 * result straight to the controller.
 */
using UnityEngine;

namespace qualenia.cardsystem
{
    public class ScrollerBehaviour : MonoBehaviour
    {
        public QualeniaAnimController animController;

        public float animTime = 0.5f;
        
        public IQualeniaAnim PreScrollAnimation { get; set; }
        public IQualeniaAnim PostScrollAnimation { get; set; }

        public IQualeniaAnim Scroll(QualeniaBaseScroller scroller, int delta)
        {
            // The chain starts from Animations.Empty, so when both hooks are null the result is
            // just the deferred scroll.
            IQualeniaAnim anim = Animations.Empty;
            
            if (PreScrollAnimation != null)
            {
                anim = Animations.Concat(anim, Animations.Defer(() => PreScrollAnimation));
            }
            
            // Bounds are left to the scroller's Scroll, which returns a no-op action when the
            // target position is out of range.
            anim = Animations.Concat(anim, Animations.Defer(() => scroller.Scroll(delta, animTime)));

            if (PostScrollAnimation != null)
            {
                anim = Animations.Concat(anim, Animations.Defer(() => PostScrollAnimation));
            }

            return anim;
        }
        
        public void ScrollPlusOne(QualeniaBaseScroller scroller)
        {
            animController.Add(Scroll(scroller, 1));
        }

        public void ScrollMinusOne(QualeniaBaseScroller scroller)
        {
            animController.Add(Scroll(scroller, -1));
        }

    }
}
