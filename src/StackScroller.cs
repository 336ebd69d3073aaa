/*
 * A fixed row of numLocs slots between startLoc and endLoc, with overflow elements stacked beyond
 * each end by offset1 and offset2. Update polls touch swipes and the mouse wheel when they are
 * enabled. Both input paths scale scrollTime down for one ScrollBy call, set the scrolling or
 * swiping flags, and rely on ScrollBy dropping new steps while those flags are set and an
 * animation is executing. InitializeScroller must run first, because mLocs is created there.
 */
using UnityEngine;

public class StackScroller : QualeniaBaseScroller
{
	public bool LerpMiddle;
	public Vector3 offset1 = new Vector3(-0.1f, -0.1f, -0.1f);
	public Vector3 offset2 = new Vector3(0.1f, 0.1f, 0.1f);
	public float centerLocLerpMulty = 1.0f;
	public bool locIsTop = true;
	
	public Transform startLoc, endLoc;
	public int numLocs;
	
	public TransformStruct mStartPos, mEndPos;

	protected TransformStruct[] mLocs;

	[Header("Scroll settings")] 
	public bool EnableSwipe;
	public bool EnableMouseScroll;
	[Range(1, 10)]
	public int SwipeSensitivity = 1;
	[Tooltip("Relative scroller width")]
	public float MouseScrollThreshold = 3f;
	
	[Header("Scroll animation settings")]
	[Range(0.1f, 1f)]
	public float SwipeModificator = 0.3f;
	[Range(0.1f, 1f)]
	public float MouseModificator = 0.3f;
	
	private Vector3 touchBeginPoint;
	private int lastOffset;
	private bool scrolling, swiping;
	
	private void Update()
	{
		if (EnableSwipe)
		{
			ListenSwipe();
		}

		if (EnableMouseScroll)
		{
			ListenMouse();
		}
	}

	public override  void ScrollBy(int dx)
	{
		// if scrolling is running - skip it
		if (animController == null || animController.AnimController == null)
		{
			return;
		}

		// This stops held input from queuing steps behind a running animation.
		if (scrolling || swiping)
		{
			if (animController.AnimController.Executing)
			{
				return;
			}
		}

		base.ScrollBy(dx);
	}

	void ListenMouse()
	{
		// The cast truncates, so a wheel delta below 1 in magnitude is ignored. Larger deltas are
		// clamped to a single step either way.
		int dy = (int)Input.mouseScrollDelta.y;
        
		if (dy > 0)
			dy = 1;
		
		if (dy < 0)
			dy = -1;
		
		if (dy != 0)
		{
			// Input counts only when the cursor ray meets the plane through the scroller, facing
			// the camera, within MouseScrollThreshold vertically of it.
			var plane = new Plane(Camera.main.transform.forward, transform.position);
			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (plane.Raycast(ray, out var distance))
			{
				var hit = ray.GetPoint(distance);
				float dist = Mathf.Abs(hit.y - transform.position.y);

				if (dist < MouseScrollThreshold)
				{
					scrolling = true;
					// scrollTime is shortened only for this call and then restored.
					float time = scrollTime;
					scrollTime = scrollTime * MouseModificator;
					ScrollBy(dy);
					scrollTime = time;
				}
			}
		}
		else
		{
			// scrolling clears only on a frame with no wheel input.
			scrolling = false;
		}
	}
	
	void ListenSwipe()
	{
		if (Input.touchCount > 0)
		{
			var touch = Input.GetTouch(0);

			if (touch.phase == TouchPhase.Stationary)
			{
				return;
			}

			var plane = new Plane(Camera.main.transform.forward, transform.position);
			var ray = Camera.main.ScreenPointToRay(touch.position);
			if (plane.Raycast(ray, out var distance))
			{
				var hit = ray.GetPoint(distance);
				float dist = Mathf.Abs(hit.y - transform.position.y);

				if (dist < MouseScrollThreshold)
				{
					if (touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Ended)
					{
						swiping = false;
					}
					
					if (touch.phase == TouchPhase.Began)
					{
						swiping = true;
						touchBeginPoint = hit;
						lastOffset = 0;
					}

					if (touch.phase == TouchPhase.Moved)
					{
						Vector2 currentUnits = hit;
						// Horizontal drag from the touch start, scaled by SwipeSensitivity/10 and
						// rounded. Example: sensitivity 2 and a 15-unit drag give offset 3.
						// Starting from lastOffset 0, that scrolls by -3, so dragging right
						// scrolls back.
						int offset = (int)Mathf.Round((currentUnits.x - touchBeginPoint.x) * (SwipeSensitivity / 10f));
						if (lastOffset != offset)
						{
							float time = scrollTime;
							scrollTime = scrollTime * SwipeModificator;
							ScrollBy(lastOffset - offset);
							lastOffset = offset;
							scrollTime = time;
						}
					}
				}
			}
		}
	}

	public override void InitializeScroller()
	{
		// Slot transforms are evenly spaced with both ends included. Example: 3 slots give 0, 0.5,
		// 1.
		mLocs = new TransformStruct[numLocs];

		mStartPos = GetTrs(startLoc);
		mEndPos = GetTrs(endLoc);
		
		for (int i = 0; i < numLocs; i++)
		{
			mLocs[i] = TransformStruct.Lerp(mStartPos, mEndPos, i / (float)(numLocs - 1));
		}
	}

	public override int MaxScrollLoc => Mathf.Max(0, elements.Count - mLocs.Length);

	/// <summary>
	/// Inclusive checks the window [scrollLoc, scrollLoc + slots). Non-inclusive drops the window's
	/// edge slots, except the list's first and last elements. Example: scrollLoc 2 with 4 slots
	/// gives 2–5 inclusive and 3–4 otherwise.
	/// </summary>
	public override bool IsInView(int idx, bool inclusive = true)
	{
		if (inclusive)
		{
			return idx >= scrollLoc && idx < scrollLoc + mLocs.Length;
		}

		if (idx == 0 && idx >= scrollLoc)
		{
			return true;
		}

		if (idx == elements.Count - 1 && idx < scrollLoc + mLocs.Length)
		{
			return true;
		}
		
		return idx > scrollLoc && idx < scrollLoc + mLocs.Length - 1;
	}

	public override void ScrollToVisible(int idx)
	{
		// Only assigns scrollLoc, moving the minimum needed. Example: 4 slots and idx 9 gives
		// scrollLoc 6.
		if (!IsInView(idx))
		{
			if (idx < scrollLoc)
			{
				scrollLoc = idx;
			}
			else
			{
				scrollLoc = idx - mLocs.Length + 1;
			}
		}
	}

	public TransformStruct GetCenterLoc(int idx)
	{
		if (LerpMiddle)
		{
			if (elements.Count >= mLocs.Length)
			{
				return mLocs[idx];
			}
			else
			{
				// With fewer elements than slots, they are centred, and centerLocLerpMulty scales
				// their spread around 0.5. Example: 2 elements, idx 0, multiplier 0.5 gives t =
				// (1/3 − 0.5)·0.5 + 0.5 ≈ 0.417.
				float t = (idx + 1) / (elements.Count + 1.0f);
				t = (t - 0.5f) * centerLocLerpMulty + 0.5f;
				
				return TransformStruct.Lerp(mStartPos, mEndPos, t);
			}
			
		}

		return mLocs[idx];
	}

	public override TransformStruct GetLoc(int idx)
	{
		int i = idx - scrollLoc;
		
		// With a single slot, every element stacks from the start by its absolute index.
		if (mLocs.Length == 1)
		{
			return mStartPos.Translate(offset1 * idx);
		}
		
		// Items before the window pile from the start and items after it pile from the end. The
		// pile distance is each item's distance outside the window.
		if (locIsTop)
		{
			if (i < 0)
			{
				return mStartPos.Translate(offset1 * (-i));
			}
			else if (i >= mLocs.Length)
			{
				return mEndPos.Translate(offset2 * (i - mLocs.Length + 1));
			}
			else
			{
				return GetCenterLoc(i);
			}
		}

		// This mode measures stack depth from the absolute index and element count rather than
		// from window position. The last element lands exactly on mEndPos, because idx − Count + 1
		// is 0 for it.
		if (scrollLoc > 0 && i <= 0)
		{
			return mStartPos.Translate(offset1 * (-idx));
		}

		if (i >= mLocs.Length - 1)
		{
			return mEndPos.Translate(offset2 * (idx - elements.Count + 1));
		}
		else
		{
			return GetCenterLoc(i);
		}
	}
}
