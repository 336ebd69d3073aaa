/*
 * Positions elements along a path bent through a middle point. The path is chosen from a list of
 * tiers by element count. InitializeScroller must run before GetLoc, because it caches each tier's
 * start, middle and end transforms into the non-serialized fields.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class SqueezeScrollerLocInfo
{
    public Transform startLoc;
    public Transform endLoc;
    public Transform midLoc;
    public int numLocs;

    [NonSerialized] public TransformStruct mStartPos, mEndPos, mMidPos;

    /// <summary>
    /// The path is piecewise: t below 0.5 runs start→mid and t from 0.5 runs mid→end, with each
    /// half rescaled to 0..1. Example: t 0.25 is halfway from start to mid.
    /// </summary>
    public TransformStruct Lerp(float t)
    {
        if (t >= 0.5f)
        {
            return TransformStruct.Lerp(mMidPos, mEndPos, (t - 0.5f) * 2.0f);
        }
        else
        {
            return TransformStruct.Lerp(mStartPos, mMidPos, t * 2.0f);
        }
    }
}

public class SqueezeScroller : QualeniaBaseScroller
{
    public SqueezeScrollerLocInfo[] locinfo;

    public override void InitializeScroller()
    {
        foreach (var info in locinfo)
        {
            info.mStartPos = GetTrs(info.startLoc);
            info.mEndPos = GetTrs(info.endLoc);
            info.mMidPos = GetTrs(info.midLoc);
        }
    }

    public override TransformStruct GetLoc(int idx)
    {
        if (elements.Count == 1)
        {
            return locinfo[0].Lerp(0.5f);
        }

        // Uses the first tier whose numLocs can hold the count, so tiers are checked in array
        // order. Example: 5 elements, idx 1 gives t 0.25.
        foreach (var info in locinfo)
        {
            if (elements.Count <= info.numLocs)
            {
                float t = idx / (float)(elements.Count - 1);
                return info.Lerp(t);
            }
        }

        // When no tier fits, the last tier takes every element.
        var smallestLoc = locinfo[locinfo.Length - 1];

        return smallestLoc.Lerp(idx / (float) (elements.Count - 1));
    }
}
