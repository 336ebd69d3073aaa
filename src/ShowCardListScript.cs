/*
 * Shows a zoomed overlay scroller holding either another scroller's elements or new copies of a
 * card list, and ZoomOut removes it. ShowScroller moves the source's objects in and remembers the
 * source so ZoomOut can refresh it. ShowCardList instantiates copies instead, and ZoomOut queues
 * their destruction on the scroller's animation controller. Both methods return without showing
 * anything when given no items.
 */
using DG.Tweening;
using System.Collections.Generic;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ShowCardListScript : MonoBehaviour {
    public GameObject prefab;
    public QualeniaBaseScroller scroller;
	public GameObject baseShow;
    public bool zoomed;

    public QualeniaBaseScroller mSrcScroller;

    public void Awake() {
        zoomed = false;
		baseShow.SetActive(false);
    }

    public void ShowScroller(QualeniaBaseScroller srcScroller) {
        if (srcScroller.elements.Count == 0) {
            return;
        }
        baseShow.SetActive(true);
        zoomed = true;
        foreach (GameObject o in srcScroller.elements) {
            scroller.AddElement(o);
        }
        scroller.Refresh(-1);
        mSrcScroller = srcScroller;
    }

    public void ShowCardList(List<IGameCard> cards, TransformStruct loc0) {
		if (cards.Count == 0) {
			return;
		}
        baseShow.SetActive(true);
        zoomed = true;
        List<GameObject> elems = new List<GameObject>();
        SeqAnim clip = new SeqAnim(SeqAnim.Mode.Parallel);
        // The reparent flag is set to false here and is not restored by ZoomOut.
        scroller.reparent = false;
        foreach (IGameCard card in cards) {
            GameObject cardObj = GameObject.Instantiate<GameObject>(prefab);
            elems.Add(cardObj);
            CardScript cs = cardObj.GetComponent<CardScript>();
            // Every copy receives the same elems list, which keeps growing as later copies are
            // added.
            cs.SetCardCopy(card, elems);
            // Every copy starts at loc0 before the scroller lays the list out.
            loc0.SetTransform(cardObj.transform);
            scroller.AddElement(cardObj);
        }
        scroller.Refresh(-1);
    }

    public void ZoomOut() {
        if (!zoomed) {
            return;
        }
        if (mSrcScroller != null) {
            // The overlay is cleared first, then the source is refreshed using the overlay's
            // scrollTime, so the shared objects go back to the source scroller.
            scroller.RefreshElements(new GameObject[0], -1, -1);
            mSrcScroller.Refresh(scroller.scrollTime);
            mSrcScroller = null;
        } else {
            // Destruction runs as a queued animation step, so it happens after animations already
            // queued rather than immediately.
            scroller.animController.Add(new DelegateAnim(delegate () {
                foreach (GameObject o in scroller.elements) {
                    Destroy(o);
                }
                scroller.RefreshElements(new GameObject[0], -1, -1);
            }));
        }
        zoomed = false; // can restart zoom now
        baseShow.SetActive(false);
    }
}
