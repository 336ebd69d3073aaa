/*
 * Hands every scrolling query to one of several scrollers, picked by how many elements are held.
 * With n elements it uses scrollers[n], or the last scroller once n reaches the array length.
 * GetLoc first passes over the element list so the chosen scroller sees the same items.
 */
using UnityEngine;

public class NScroller : QualeniaBaseScroller 
{

	public QualeniaBaseScroller[] scrollers;

	public QualeniaBaseScroller currentScroller
	{
		get 
		{
			return elements.Count >= scrollers.Length ? scrollers[scrollers.Length-1] : scrollers[elements.Count];
		}
	}

	public override int MaxScrollLoc
	{
	    get
	    {
	        return currentScroller.MaxScrollLoc;
	    }
	}

    public override bool IsInView(int idx, bool inclusive = true)
    {
        return currentScroller.IsInView(idx, inclusive);
    }

    public override void ScrollToVisible(int idx)
    {
        currentScroller.ScrollToVisible(idx);
    }

    // from QualeniaBaseScroller

    public override TransformStruct GetLoc(int idx)
	{
		currentScroller.elements = elements;
		return currentScroller.GetLoc(idx);
	}

	// eom
}
