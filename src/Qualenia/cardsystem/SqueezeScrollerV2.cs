/*
 * Lays out all items evenly between startLoc and endLoc, each marked in view. GetMaxScrollPos is
 * always 0, so this layout never scrolls, and the squeeze comes from the spacing shrinking as the
 * count grows.
 */
using System.Linq;
using UnityEngine;

namespace qualenia.cardsystem
{
	public class SqueezeScrollerV2 : QualeniaBaseScroller
	{
		private TransformStruct startPos, endPos;	
		
		public Transform startLoc, endLoc;
		public int maxLocs;
        
		public override void InitializeScroller()
		{
			startPos = GetTrs(startLoc);
			endPos = GetTrs(endLoc);
		}

		public override int GetMaxScrollPos(int numItems)
		{
			return 0;
		}

		public override ScrollerInfoItem[] GetScrollerInfoImpl(int numItems, int scrollPos)
		{
			return ScrollerExtensions.LerpMiddle(numItems).Select(t => new ScrollerInfoItem(TransformStruct.Lerp(startPos, endPos, t), true)).ToArray();
		}
	}
}
