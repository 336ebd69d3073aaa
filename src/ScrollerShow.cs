/*
 * Hides showObject at start, and on each Refresh makes it visible only while the scroller holds at
 * least one element.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScrollerShow : MonoBehaviour {

    public QualeniaBaseScroller scroller;
    public GameObject showObject;

    public void Start() {
        showObject.SetActive(false);
    }

    public void Refresh() {
        showObject.SetActive(scroller.elements.Count > 0);
    }
}
