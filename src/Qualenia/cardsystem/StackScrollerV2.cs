/*
 * Spreads up to maxLocs visible items between startLoc and endLoc. Items scrolled past are stacked
 * beyond each end by repeated offsets and marked out of view. The maximum scroll position is the
 * number of items that exceed maxLocs.
 */
using System;
using System.Linq;
using UnityEngine;

namespace qualenia.cardsystem
{
	public class StackScrollerV2 : QualeniaBaseScroller
	{
		private TransformStruct startPos, endPos;
		
		public Transform startLoc, endLoc;
		public int maxLocs;
        public Vector3 startOffset, endOffset;
        
        public override void InitializeScroller()
		{
			startPos = GetTrs(startLoc);
			endPos = GetTrs(endLoc);
		}

		public override int GetMaxScrollPos(int numItems)
		{
			return Math.Max(0, numItems - maxLocs);
		}

		public override ScrollerInfoItem[] GetScrollerInfoImpl(int numItems, int scrollPos)
		{
			if (numItems <= maxLocs)
			{
				// not need to scroll
				return ScrollerExtensions.LerpMiddle(numItems).Select(t => new ScrollerInfoItem(TransformStruct.Lerp(startPos, endPos, t), true)).ToArray();
			}
			
			// Reversed so the item nearest the window comes last. Example: 7 items, maxLocs 4,
			// scrollPos 2 gives top items at startOffset×2, then startOffset×1, four lerped
			// visible slots, and one end item at endOffset×1.
			var topItems = Enumerable.Range(0, scrollPos).Reverse().Select(i => new ScrollerInfoItem(this.startPos.Translate(startOffset * (i + 1)), false));
			var mainItems = ScrollerExtensions.LerpMiddle(maxLocs).Select(t => new ScrollerInfoItem(TransformStruct.Lerp(startPos, endPos, t), true));
			var endItems = Enumerable.Range(0, numItems - maxLocs - scrollPos).Select(i => new ScrollerInfoItem(endPos.Translate(endOffset * (i + 1)), false));

			return topItems.Concat(mainItems).Concat(endItems).ToArray();
		}
	}
}
