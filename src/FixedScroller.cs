/*
 * Places elements at a fixed set of recorded transforms. InitializeScroller snapshots each start
 * location into mLocs, or the children's transforms if none are assigned. GetLoc and SetLoc then
 * read and overwrite those slots by index.
 */
using System.Linq;
using UnityEngine;

public class FixedScroller : QualeniaBaseScroller 
{
	public Transform[] startLocs;

	// from QualeniaBaseScroller

	public override void InitializeScroller()
	{
		if (startLocs.Length == 0)
		{
			startLocs = gameObject.GetChildren<Transform>();
		}

		mLocs = new TransformStruct[startLocs.Length];
		for (int i = 0; i < startLocs.Length; i++)
		{
			mLocs[i] = GetTrs(startLocs[i]);
		}
	}

	TransformStruct[] mLocs;

	public override TransformStruct GetLoc (int idx)
	{
		return mLocs[idx];
	}

	public override void SetLoc (int idx, TransformStruct ts)
	{
		mLocs[idx] = ts;
	}

	public override void AddElement (GameObject el, int idx)
	{
		// A negative index appends the element; any other index replaces whatever sits at that
		// position.
		if (idx < 0)
		{
			elements.Add(el);
		}
		else
		{
			elements[idx] = el;
		}
	}

	public override void RemoveElementAt (int idx)
	{
		// Nulls the slot instead of removing it, so the elements after it keep their indices and
		// locations.
		elements[idx] = null;
	}
	
	// eom
}
