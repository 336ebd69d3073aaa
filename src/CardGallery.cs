/*
 * Builds a browsable gallery of every loaded card definition. The definitions are sorted by color
 * and then conjuring cost, one prefab with card art is created for each, and the objects are
 * handed to the scroller. Index i in mCards and mDefs always refers to the same card, and Zoom
 * relies on that to pair the zoomed object with its writeup and owned count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CthulhuRealmsCore;

public class CardGallery : MonoBehaviour {
	public StackScroller scroller;
	public GameObject cardPrefab;
    public Text text;
    public CardWriteup writeup;

    private CardRepository mRepo = new CardRepository();
    private List<GameObject> mCards;
    private List<CardDef> mDefs;

    ZoomCameraHandler zoomHandler;

    void Start() {
        zoomHandler = GetComponent<ZoomCameraHandler>();
        mDefs = mRepo.Load();
        // Sorting happens before any objects exist, so the prefab list built below keeps the same
        // order as mDefs.
        mDefs =  mDefs.OrderBy(x => x.Color).ThenBy(x => x.ConjuringCost).ToList();
        mCards = new List<GameObject>();
		foreach (CardDef def in mDefs) {
            GameObject pv = GameObject.Instantiate<GameObject>(
                cardPrefab, Vector3.zero, Quaternion.identity);

            CardScript cs = pv.AddComponent<CardScript>();
            cs.Art = ArtResources.Instance.LoadCardArt(def.Name);
            mCards.Add(pv);
		}
        scroller.ResetElements(mCards.ToArray());
        // Needs at least one loaded definition, since Zoom indexes mCards[0].
        Zoom(0);
	}

    private void Zoom(int idx) {
        zoomHandler.ZoomTarget(mCards[idx]);

        CardDef d = mDefs[idx];
        int c = 0;
        // TryGetValue leaves c at 0 for a card missing from BoxCounts, so an unowned card shows an
        // empty label instead of "x 0".
        mRepo.BoxCounts.TryGetValue(d, out c);
        writeup.SetWriteup(d);
        if (c == 0) {
            text.text = string.Empty;
        } else {
            text.text = "x " + c;
        }
    }

    public void ScrollLeft() {
        int n = mCards.IndexOf(zoomHandler.target);
        if (n > 0) {
            Zoom(n-1);
        }
    }

    public void ScrollRight() {
        int n = mCards.IndexOf(zoomHandler.target);
        if (n < mCards.Count-1) {
            Zoom(n+1);
        }
    }
	
}
