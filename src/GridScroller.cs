/*
 * Lays out elements on a grid of gridWidth columns by gridHeight visible rows, scrolled one row
 * per scrollLoc step. Each position is an offset from the start transform captured in
 * InitializeScroller: column times offsetX plus row times offsetY. Items scrolled off above the
 * view are pushed along offset1, and items below it along offset2. GetLoc uses the live scrollLoc,
 * while GetLocImpl and GetScrollerInfoImpl compute the same layout for a given scroll position.
 */
using System.Linq;
using UnityEngine;

public class GridScroller : QualeniaBaseScroller 
{
	[Header("Grid Setup")]
	public int gridWidth;
	public int gridHeight;
    public Transform startLoc0;
    TransformStruct loc0;
    public int MaxScrollAdditionalLines;


	[Header("Scroll Setup")]

	public Vector3 offset1 = new Vector3(-0.1f, -0.1f, -0.1f);
	public Vector3 offset2 = new Vector3(0.1f, 0.1f, 0.1f);

	public Vector3 offsetX = new Vector3(5.0f, 0.0f, 0f);
	public Vector3 offsetY = new Vector3(0.0f, -2f, 0.0f);

	public bool offsetsAreLocal = true;


    #region IQualeniaScroller

    public override void InitializeScroller()
    {
        loc0 = GetTrs(startLoc0);
    }


    public override int MaxScrollLoc
    {
        get
        {
            var m = gridHeight - MaxScrollAdditionalLines;
            if(elements.Count <= gridWidth * m)
            {
                return 0;
            }

            var fullRows = (elements.Count - (gridWidth * m))/gridWidth;
            fullRows += (elements.Count % gridWidth == 0) ? 0 : 1;
            return Mathf.Max(0, fullRows);
        }
    }

    public override bool IsInView(int idx, bool inclusive = true)
    {
        return idx >= (scrollLoc * gridWidth) && idx < (scrollLoc + gridHeight) * gridWidth;
    }

    /// <summary>
    /// Scrolls by the least amount needed: an item above the view becomes the top row, and an item
    /// below it becomes the bottom row. Example with width 3 and height 4: idx 20 is in row 6, so
    /// scrollLoc becomes 6 - 4 + 1 = 3.
    /// </summary>
    public override void ScrollToVisible(int idx)
    {
        if(IsInView(idx))
        {
            return;
        }

        if(idx < (scrollLoc * gridWidth))
        {
            scrollLoc = idx / gridWidth;
        }
        else
        {
            scrollLoc = idx / gridWidth - gridHeight + 1;
        }
    }


    #endregion IQualeniaScroller


    /// <summary>
    /// Modulo that stays within 0..m-1 for negative x, e.g. negmod(-4, 3) = ((-1) + 3) % 3 = 2.
    /// </summary>
    private static int negmod(int x, int m)
    {
        return ((x % m) + m) % m;

    }

    /// <summary>
    /// Division that rounds down for negative a, e.g. negdiv(-4, 3) = -6/3 = -2, where plain
    /// integer division would give -1.
    /// </summary>
    private static int negdiv(int a, int b)
    {
        return (a - b + 1) / b;
    }


    /// <summary>
    /// With offsetsAreLocal, v is added in this object's local space and converted back to a
    /// world-space difference, so the scroller's rotation and scale shape the grid. Otherwise v is
    /// used directly as the translation.
    /// </summary>
    TransformStruct OffsetLoc(Vector3 v)
    {
        if (offsetsAreLocal)
        {
            var t = gameObject.transform; 
            var lp = t.InverseTransformPoint(loc0.position);
            var lpnew = lp + v;
            var globnew = t.TransformPoint(lpnew);
            return  loc0.Translate(globnew - loc0.position);
        }

        return loc0.Translate(v);

    }
    
    /// <summary>
    /// The index is made relative to the first visible item. Negative values place the item using
    /// its column and offset1 times (|negdiv| + 1). Values past the last visible slot keep their
    /// column, sit at the bottom row and add offset2 per row below. Example with width 3, scrollLoc
    /// 2 and idx 1: the relative index is -5, neckX is 1, and neckY is |-7/3| + 1 = 3.
    /// </summary>
    public override TransformStruct GetLoc(int idx)
    {
        var rTransIdx = (idx - (scrollLoc * gridWidth));

        if (rTransIdx < 0)
        {
            var neckX = Mathf.Abs(negmod(rTransIdx, gridWidth));
            var neckY = Mathf.Abs(negdiv(rTransIdx, gridWidth)) + 1;
            return OffsetLoc((offsetX * neckX) + (offset1 * neckY));
        }

        if (rTransIdx >= gridWidth*gridHeight)
        {
            var neckX = (rTransIdx % gridWidth);
            var neckY = ((rTransIdx - (gridWidth * gridHeight)) / gridWidth)+1;
            return OffsetLoc((offsetX * neckX) + (offsetY * (gridHeight-1)) + (offset2 * neckY));
        }

        var x = (rTransIdx % gridWidth);
        var y = rTransIdx / gridWidth;
        return OffsetLoc((offsetX * x) + (offsetY * y));
    }


    /// <summary>
    /// Uses the same row count as MaxScrollLoc, but for any item count instead of the current
    /// elements.
    /// </summary>
    public override int GetMaxScrollPos(int numItems)
    {
        var m = gridHeight - MaxScrollAdditionalLines;
        if (numItems <= gridWidth * m)
        {
            return 0;
        }

        var fullRows = (numItems - (gridWidth * m)) / gridWidth;
        fullRows += (numItems % gridWidth == 0) ? 0 : 1;
        return Mathf.Max(0, fullRows);
    }

    /// <summary>
    /// Gives the same placement as GetLoc, but for an explicit scroll position instead of
    /// scrollLoc.
    /// </summary>
    public TransformStruct GetLocImpl(int idx, int scrollPos)
    {
        var rTransIdx = (idx - (scrollPos * gridWidth));

        if (rTransIdx < 0)
        {
            var neckX = Mathf.Abs(negmod(rTransIdx, gridWidth));
            var neckY = Mathf.Abs(negdiv(rTransIdx, gridWidth)) + 1;
            return OffsetLoc((offsetX * neckX) + (offset1 * neckY));
        }

        if (rTransIdx >= gridWidth * gridHeight)
        {
            var neckX = (rTransIdx % gridWidth);
            var neckY = ((rTransIdx - (gridWidth * gridHeight)) / gridWidth) + 1;
            return OffsetLoc((offsetX * neckX) + (offsetY * (gridHeight - 1)) + (offset2 * neckY));
        }

        var x = (rTransIdx % gridWidth);
        var y = rTransIdx / gridWidth;
        return OffsetLoc((offsetX * x) + (offsetY * y));
    }

    /// <summary>
    /// Returns one entry per item, pairing its location at scrollPos with whether it lies in rows
    /// scrollPos to scrollPos+gridHeight-1, the same test IsInView applies.
    /// </summary>
    public override ScrollerInfoItem[] GetScrollerInfoImpl(int numItems, int scrollPos)
    {
        return Enumerable.Range(0, numItems).Select(idx => new ScrollerInfoItem(GetLocImpl(idx, scrollPos), (idx >= (scrollPos * gridWidth) && idx < (scrollPos + gridHeight) * gridWidth))).ToArray();
    }

}
