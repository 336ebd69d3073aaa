/*
 * A scroller that forwards layout queries to one of several mode scrollers, chosen by the selected
 * index. SetMode returns a deferred animation. When that animation runs, a changed index triggers
 * a Refresh of the current elements over animTime, while an unchanged index yields an empty
 * animation.
 */
using System.Linq;

using UnityEngine;

namespace qualenia.cardsystem
{
    public class ModeScrollerV2 : QualeniaBaseScroller
    {
        public QualeniaBaseScroller[] modes;

        int mSelectedModeIndex = 0;

        public override int GetMaxScrollPos(int numItems)
        {
            return modes[SelectedModeIndex].GetMaxScrollPos(numItems);
        }

        public override ScrollerInfoItem[] GetScrollerInfoImpl(int numItems, int scrollPos)
        {
            return modes[SelectedModeIndex].GetScrollerInfoImpl(numItems, scrollPos);
        }

        public IQualeniaAnim SetMode(int newMode, float animTime)
        {

            return Animations.Defer(() => 
            {
                if (mSelectedModeIndex != newMode)
                {
                    mSelectedModeIndex = newMode;
                    return this.Refresh(animTime, elements.ToArray(), 0);
                }
                return Animations.Empty;
            });
        }

        public int SelectedModeIndex
        {
            get { return mSelectedModeIndex; }
        }
    }
}
