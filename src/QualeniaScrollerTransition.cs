/*
 * An animation rule keyed on a pair of scrollers. IsApplicable matches the source and destination
 * scrollers against fromScroller and toScroller, and Apply points anim at the card and plays it
 * through its controller's Buffer.
 */
using UnityEngine;

public class QualeniaScrollerTransition : MonoBehaviour
{
    public QualeniaBaseScroller[] fromScroller;
    public QualeniaBaseScroller[] toScroller;
    public bool endTransition;
    public QualeniaAnim anim;
    public string targetParameter = "target";
    public float finalScrollTime = -1;

    public bool Contains(QualeniaBaseScroller[] l, QualeniaBaseScroller o)
    {
        // An empty list matches any scroller: with fromScroller empty and toScroller holding A,
        // the rule applies to any move into A.
        if (l.Length == 0) {
            return true;
        }
        foreach (var x in l) {
            if (x == o) {
                return true;
            }
        }
        return false;
    }

    public virtual bool IsApplicable(QualeniaBaseScroller from, QualeniaBaseScroller to) {
        return Contains(fromScroller, from) && Contains(toScroller, to);
    }

    public void Apply(GameObject card, SeqAnim buffer=null) {
        // An empty targetParameter leaves the animation's parameters unchanged.
        if (!string.IsNullOrEmpty(targetParameter)) {
            anim.SetObjectParameter(targetParameter, card);
        }
        anim.controller.Buffer(buffer, () => anim.PlayAnim());
    }

}
