/*
 * Base for components that lay a list of GameObjects out as scrollable positions. Subclasses
 * supply the layout through GetLoc, IsInView, MaxScrollLoc and GetScrollerInfoImpl; here they
 * return defaults or throw. Refresh clamps scrollLoc and queues one parallel animation that moves
 * every element to its slot, with optional scroll-in or scroll-out animations. ResetElements
 * places elements at once instead. Both end in PostRefresh, which updates the scroll buttons,
 * FlexEventTrigger and ScrollerItem state per element, then raises PostRefreshEvent. ScrollerItem
 * components are cached per element in _scrollerItems.
 */
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using qualenia.Functional;
using System.Linq;

public class QualeniaBaseScroller : MonoBehaviour {
	/// <summary>
	/// When set, GetTrs destroys the object whose transform it has just copied.
	/// </summary>
	public bool DestroyStartLocs = true;
	public float scrollTime = 0.5f;
	public bool hideNotActiveButtons = true;
	public bool flexEventIntegration = true;
	public bool flexEventInclusive = true;
	public string scrollAnimParameter = "target";
	public bool reparent = true;
	public QualeniaAnimHelper animController;
	public GameObject upScrollButon;
    public GameObject downScrollButton;
    public QualeniaAnim ScrollInAnim;
    public QualeniaAnim ScrollOutAnim;
    [Header("Internal")]
	public bool testInView;
    
	/// <summary>
	/// Current scroll position; Refresh, ScrollBy and SafeScrollByCoroutine keep it within
	/// 0..MaxScrollLoc.
	/// </summary>
	public int scrollLoc;

	protected List<GameObject> _elements = new List<GameObject>();
	/// <summary>
	/// Only elements that carry a ScrollerItem get an entry; lookups go through GetScrollerItem.
	/// </summary>
	protected Dictionary<GameObject, ScrollerItem> _scrollerItems = new Dictionary<GameObject, ScrollerItem>();

	public UnityEvent PostRefreshEvent;
	public virtual List<GameObject> elements {
		get {
			return _elements;
		}
		set {
			_elements = value;
		}
	}

	public virtual int GetMaxScrollPos(int numItems) {
		return 0;
	}

	public virtual ScrollerInfoItem[] GetScrollerInfoImpl(int numItems, int scrollPos) {
		throw new NotSupportedException();
	}

	/// <summary>
	/// Zero items returns an empty array before the max-position check runs, a negative count
	/// throws, and a scrollPos above GetMaxScrollPos throws.
	/// </summary>
	public virtual ScrollerInfoItem[] GetScrollerInfo(int numItems, int scrollPos) {
		if (numItems == 0) {
			return new ScrollerInfoItem[]{};
		}

		if (numItems < 0) {
			throw new ArgumentException(numItems.ToString());
		}

		if (scrollPos > GetMaxScrollPos(numItems)) {
			throw new ArgumentException(scrollPos + " > maxScrollPos");
		}

		return GetScrollerInfoImpl(numItems, scrollPos);
	}

	/// <summary>
	/// The transform is copied into a TransformStruct first, so the returned value stays usable
	/// after the object is destroyed.
	/// </summary>
	protected TransformStruct GetTrs(Transform t) {
		var locTrs = new TransformStruct(t);
		if (DestroyStartLocs) {
			Destroy (t.gameObject);
		}
		return locTrs;
	}

	/// <summary>
	/// Clamps x into [a, b]: between(7, 0, 5) is 5, between(-2, 0, 5) is 0.
	/// </summary>
	int between(int x, int a, int b)
	{
		return (x < a) ? a : (x > b) ? b : x;
	}

	/// <summary>
	/// Up means scrollLoc can still grow toward MaxScrollLoc, and down means it can fall toward 0;
	/// with the base MaxScrollLoc of 0, both are false.
	/// </summary>
	public bool IsScrollableUp {
		get {
			return scrollLoc < MaxScrollLoc;
		}
	}

	public bool IsScrollableDown {
		get {
			return scrollLoc > 0;			
		}
	}

	public virtual int MaxScrollLoc {
		get {
			return 0;
		}
	}

	public virtual bool IsInView(int idx, bool inclusive=true) {
		return true;
	}

	public virtual TransformStruct GetLoc(int idx) {
		throw new UnityException ("Not handled");
	}

	public virtual void SetLoc(int idx, TransformStruct ts) {
		throw new UnityException ("Not handled");
	}

	public virtual void InitializeScroller() {
		
	}

	/// <summary>
	/// Runs InitializeScroller in Awake, so the subclass setup is done before any Start.
	/// </summary>
	public void Awake() {
		InitializeScroller ();	
	}

	public void Start () {

	}

	public virtual void Refresh(float scrollTimeOverride=-1f) {
		// A negative override, such as the default -1, falls back to scrollTime.
		float st = scrollTimeOverride < 0 ? scrollTime : scrollTimeOverride;

		scrollLoc = between (scrollLoc, 0, MaxScrollLoc);
    
		SeqAnim chord = new SeqAnim(SeqAnim.Mode.Parallel);
		for (int i = 0; i < elements.Count; i++) {
			if (elements[i] == null) {
				continue;
			}
            var ts = GetLoc(i);
			var anim = new TransformAnim(elements[i], ts, st);
            if (reparent) {
                anim.reparent = gameObject.transform;
            }

            // The inclusive test picks the scroll-in or scroll-out animation; the non-inclusive
            // test drives ScrollerItem visibility below.
            bool isInView = IsInView(i, true);
            if (ScrollInAnim != null && isInView) {
                ScrollInAnim.SetObjectParameter(scrollAnimParameter, elements[i]);
                chord.Add(ScrollInAnim.CreateAnim());
            } else if (ScrollOutAnim != null && !isInView) {
                ScrollOutAnim.SetObjectParameter(scrollAnimParameter, elements[i]);
                chord.Add(ScrollOutAnim.CreateAnim());
            }
            // The move animation joins the same Parallel chord as any scroll-in/out animation, so
            // they run together.
            chord.Add(anim);
            UpdateScrollerItemVisibility(i, IsInView(i, false));
        }

        // The whole chord is queued as one entry, and PostRefresh is called right after queueing,
        // without waiting for it.
        animController.Add(chord);
        PostRefresh();
	}

	/// <summary>
	/// Kept apart from the virtual PostRefresh; SafeScrollByCoroutine calls this one directly,
	/// bypassing any override.
	/// </summary>
	void InternalPostRefresh() {
		RefreshScrollButtons ();

		if (testInView) {
			for (int i = 0; i < elements.Count; i++) {
				if (elements[i] == null) {
					continue;	
				}
				// Tints each element white when it is inclusively in view and red otherwise.
				elements [i].GetComponent<Renderer> ().material.color = IsInView (i,true) ? Color.white : Color.red;
			}
		}

		if (flexEventIntegration) {
			for (int i = 0; i < elements.Count; i++) {
				if (elements[i] == null) {
					continue;	
				}
                UpdateScrollerItemVisibility(i, IsInView(i, false));
				var p = elements[i].GetComponent<FlexEventTrigger> ();
				if (p != null) {
					// Triggers stay active only while their element passes IsInView with
					// flexEventInclusive.
					p.eventsEnabled = IsInView (i,flexEventInclusive);	
				}
			}
		}

        PostRefreshEvent.Invoke();
	}

	public virtual void PostRefresh() {
		InternalPostRefresh ();
    }

	protected virtual void RefreshScrollButtons() {
		if (upScrollButon != null) {
			// Either hides the button when it can't scroll, or keeps it shown but sets its Button
			// to non-interactable.
			if (hideNotActiveButtons) {
				upScrollButon.SetActive(IsScrollableUp);
			} else {
				upScrollButon.SetActive(true);
				var b = upScrollButon.GetComponent<Button>();
				if (b != null) {
					b.interactable = IsScrollableUp;
				}
			}
		}
		if (downScrollButton != null) {			
			if (hideNotActiveButtons) {
				downScrollButton.SetActive(IsScrollableDown);
			} else {
				downScrollButton.SetActive(true);
				var b = downScrollButton.GetComponent<Button>();
				if (b != null) {
					b.interactable = IsScrollableDown;
				}
			}
		}
	}

	public virtual void ScrollToVisible(int idx) {

	}

	/// <summary>
	/// Places every element at its slot immediately and records that destination with
	/// TransformAnim, so no movement animation plays. ScrollToVisible(0) runs first, so GetLoc sees
	/// the scroll position chosen for the first element.
	/// </summary>
	public virtual void ResetElements(GameObject[] els) {
		this.elements = new List<GameObject> (els);
		ScrollToVisible (0);
		for (int i = 0; i < elements.Count; i++) {
			if (reparent) {
				elements [i].transform.parent = gameObject.transform;
			}
			var ts = GetLoc (i);
			TransformAnim.RecordDestination (elements [i], ts);
			ts.SetTransform (elements [i].transform);
            UpdateScrollItems(elements[i]);
            UpdateScrollerItemPosition(i);
            UpdateScrollerItemVisibility(i, IsInView(i, false));
        }
		PostRefresh ();
	}

	/// <summary>
	/// The animated counterpart of ResetElements; a negative visidx leaves scrollLoc unchanged
	/// apart from the clamp in Refresh.
	/// </summary>
	public virtual void RefreshElements(GameObject[] els, int visidx=-1, float scrollTimeOverride=-1f) {
		this.elements = new List<GameObject> (els);
		if (visidx >= 0) {
			ScrollToVisible (visidx);
		}
		Refresh (scrollTimeOverride);
	}

	public void AddElement(GameObject el) {
		AddElement (el, -1);
	}

	public virtual void AddElement(GameObject el, int idx) {
		if (el == null) {
			throw new ArgumentNullException ("el");
		}
		// Any index outside 0..Count-1 appends, so idx == Count and idx -1 both add at the end.
		if (idx < 0 || idx >= elements.Count) {
			elements.Add (el);
		} else {
			elements.Insert (idx, el);
		}
		// IndexOf returns the first match, so if el was already in the list, that earlier index is
		// used.
		var indexOf = elements.IndexOf(el);

		UpdateScrollItems(el);
        UpdateScrollerItemPosition(indexOf);
		UpdateScrollerItemVisibility(indexOf, IsInView(indexOf, true));
        ScrollToVisible (indexOf);
		PostRefresh ();
	}

	public void RemoveElement(GameObject el) {
		var idx = elements.FindIndex (x => x == el);
		if (idx >= 0) {
			RemoveElementAt (idx);
		}
	}

	/// <summary>
	/// Only clamps scrollLoc; element positions and PostRefresh are not updated here.
	/// </summary>
	public virtual void RemoveElementAt(int idx) {
		elements.RemoveAt (idx);
		if (scrollLoc > MaxScrollLoc) {
			scrollLoc = MaxScrollLoc;
		}
	}

	/// <summary>
	/// With scrollLoc 2 and MaxScrollLoc 3, ScrollBy(1) moves to 3 and refreshes, while ScrollBy(2)
	/// is ignored entirely rather than clamped.
	/// </summary>
	public virtual void ScrollBy(int dx) {
		var next = scrollLoc + dx;
		if (next > MaxScrollLoc || next < 0) {
			return;
		}
		
		if (scrollLoc == next) {
			return;
		}
		scrollLoc = next;
		Refresh ();		
	}

	public void SafeScrollBy(int dx) {
		// Wraps the scroll in a CoroutineAnim on animController instead of moving anything now.
		animController.Add(new CoroutineAnim (this, SafeScrollByCoroutine (dx)));
	}
	
	public IEnumerator SafeScrollByCoroutine(int dx) {
		// Out-of-range targets are clamped: scrollLoc 2, MaxScrollLoc 3 and dx 5 give 3.
		scrollLoc = between (scrollLoc + dx, 0, MaxScrollLoc);

		// Elements are paired with their indices before nulls are filtered out, so GetLoc still
		// gets each element's original list index.
		var anims = elements.Select ((e, i) => new { e, i }).Where (x => x.e != null).Select (x => TransformAnim.BeginCoroutine (x.e, GetLoc (x.i), scrollTime)).ToList ();

		// Yields one frame per step while StepAnim returns true, then runs the post-refresh.
		// Scroll-in/out animations are not played on this path.
		while (QualeniaAnimUtils.StepAnim(anims)) {
			yield return 0;
		}
		InternalPostRefresh ();
	}

    private void UpdateScrollItems(GameObject el) {
        // Elements already cached are skipped, so Add never meets a duplicate key.
        if (_scrollerItems.ContainsKey(el)) {
            return;
        }
        var scrollerItem = el.GetComponent<ScrollerItem>();
        if (scrollerItem != null) {
            _scrollerItems.Add(el, scrollerItem);
        }
    }

	private void UpdateScrollerItemVisibility(int idx, bool inview) {
        // Elements without a cached ScrollerItem fall into the empty None branch and are left
        // alone.
        GetScrollerItem(idx).MatchAction(i => {
            i.SetVisible(inview);
        }, () => { });
	}

    private void UpdateScrollerItemPosition(int idx) {
        GetScrollerItem(idx).MatchAction(i => {
            // Passes the scroller's GameObject name together with the element's index.
            i.SetPosition(gameObject.name, idx);
        }, () => { });
    }

    private Option<ScrollerItem> GetScrollerItem(int idx) {
        // Indexes elements directly, so idx must be within range.
        if (_scrollerItems.ContainsKey(elements[idx])) {
            return Option.Return(_scrollerItems[elements[idx]]);
        }
        return Option.None<ScrollerItem>();
    }
}
