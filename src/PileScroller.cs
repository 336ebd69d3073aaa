/*
 * Stacks elements as a pile: item idx sits at the captured start location moved by offset times
 * idx. With TopIsInView only the last item counts as visible; otherwise every item does.
 * GetScrollerInfoImpl applies the same rules to a given item count.
 */
using System.Linq;
using UnityEngine;

public class PileScroller : QualeniaBaseScroller  
{
    public enum ViewPolicy
    {
        TopIsInView,
        AllAreInView,
        NoneAreInView
    } 

    public Transform startLoc;
    public Vector3 offset;

    private TransformStruct mLoc;
    public bool TopIsInView;



    public override void InitializeScroller()
    {
        mLoc = GetTrs(startLoc);
    }


    public override bool IsInView(int idx, bool inclusive = true)
    {
        if (TopIsInView)
        {
            return idx == (elements.Count - 1);
        }
        return true;
    }

    // from QualeniaBaseScroller

    public override TransformStruct GetLoc(int idx)
    {
        // Stops GetLoc from running before InitializeScroller has captured startLoc.
        if (mLoc == null)
            throw new System.NullReferenceException(gameObject.name + " location not set");

        return mLoc.Translate(offset*idx);
    }
    // eom

    public override ScrollerInfoItem[] GetScrollerInfoImpl(int numItems, int scrollPos)
    {
        return Enumerable.Range(0, numItems).Select(idx => new ScrollerInfoItem(mLoc.Translate(idx*offset), TopIsInView ? idx == (numItems - 1) : true)).ToArray();
    }
}
