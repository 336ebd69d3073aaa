/*
 * Supplies lookups of child components on a GameObject and a helper that steps a list of
 * enumerators, plus two behaviours for floating card text. CardTextAnimator delays each new text
 * animation according to how many are already in flight, both overall and on the same target, and
 * wraps the launch in a deferred animation. CardTextAnimation then uses DOTween to run two
 * sequences after the same delay: one moves the text and may play a sound, and the other fades the
 * text in and out. When the movement sequence completes, it reports back and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public static class QualeniaAnimUtils
{

    /// <summary>
    /// Searches direct children only, in child order, taking one component from each child and
    /// skipping children that lack one.
    /// </summary>
    public static T[] GetChildren<T>(this GameObject go)
    {
        List<T> components = new List<T>();
        for (int x = 0; x < go.transform.childCount; ++x)
        {
            T t = go.transform.GetChild(x).GetComponent<T>();
            if (t != null)
            {
                components.Add(t);
            }
        }
        return components.ToArray();
    }

    /// <summary>
    /// Keys are child object names; when two children share a name, the indexer keeps the later
    /// child.
    /// </summary>
    public static Dictionary<string, T> GetChildrenLookup<T>(GameObject go)
    {
        Dictionary<string, T> dic = new Dictionary<string, T>();
        for (int x = 0; x < go.transform.childCount; ++x)
        {
            var child = go.transform.GetChild(x);
            T t = child.GetComponent<T>();
            if (t != null)
            {
                dic[child.gameObject.name] = t;
            }
        }
        return dic;
    }


    /// <summary>
    /// Advances each enumerator one step and drops any that have finished; returns true while some
    /// remain, so callers can keep stepping until it returns false.
    /// </summary>
    public static bool StepAnim(List<IEnumerator> anims)
    {
        anims.RemoveAll(e => !e.MoveNext());

        return anims.Count > 0;

    }
}

public class CardTextAnimation : MonoBehaviour
{
    public Vector3 delta;
    public CanvasGroup alphaGroup;
    public float fadeInTime;
    public float holdTime;
    public float fadeOutTime;
    public GameObject target;
    public AudioClip clip;
    [Range(0, 1)]
    public float volume = 1;
    public UnityEngine.Audio.AudioMixerGroup mixer;

    public float delay;
    public System.Action OnComplete;

    public void StartAnim()
    {
        // Setting alpha to 0 first keeps the text invisible during the delay, before the fade-in
        // starts.
        alphaGroup.alpha = 0;
        // The move lasts for fade-in, hold and fade-out combined, so the text drifts by delta over
        // its whole visible life; the end position is fixed at this moment.
        var moveAnim = DOTween.To(() => gameObject.transform.position, x => gameObject.transform.position = x, this.transform.position + this.delta, this.fadeInTime + this.fadeOutTime + this.holdTime);
        var fadeInAnim = DOTween.To(() => this.alphaGroup.alpha, x => alphaGroup.alpha = x, 1, this.fadeInTime);
        var fadeOutAnim = DOTween.To(() => this.alphaGroup.alpha, x => alphaGroup.alpha = x, 0, this.fadeOutTime);
        {
            var lowestSequence = DOTween.Sequence();
            lowestSequence.AppendInterval(this.delay);
            if (this.clip != null)
            {
                lowestSequence.AppendCallback(() => QualeniaSoundAnim.PlaySound(clip, volume, mixer));
            }
            lowestSequence.Append(moveAnim);
            // Adds a short pause after the move before the completion callback runs.
            lowestSequence.AppendInterval(0.1f);
            lowestSequence.OnComplete(() =>
            {
                // Destroy is inside the null check, so the object is destroyed only when a
                // completion handler was assigned, as CardTextAnimator does.
                if (this.OnComplete != null)
                {
                    this.OnComplete();
                    Destroy(this.gameObject);
                }
            });
        }
        {
            // The fade runs as a separate sequence in parallel and waits the same delay; only the
            // movement sequence carries the completion callback.
            var fader = DOTween.Sequence();
            fader.AppendInterval(this.delay);
            fader.Append(fadeInAnim);
            fader.AppendInterval(holdTime);
            fader.Append(fadeOutAnim);
        }
    }

}

public class CardTextAnimator : MonoBehaviour
{

    public QualeniaAnimHelper animController;
    public float multiDelay = 0.5f;
    public float sequenceDelay = 0.5f;
    /// <summary>
    /// Holds the text animations currently in flight and is used to compute the delay for new ones.
    /// </summary>
    List<CardTextAnimation> mAnims = new List<CardTextAnimation>();

    public IQualeniaAnim StartAnim(GameObject target, CardTextAnimation anim)
    {
        // The text is hidden right away; with no target, the method returns null and the text
        // stays hidden.
        anim.gameObject.SetActive(false);
        if (target == null)
        {
            return null;
        }
        // Positioning and the delay calculation happen inside the delegate, so they use the
        // in-flight list as it stands when the delegate runs.
        return new DelegateAnim(() =>
        {
            anim.gameObject.SetActive(true);
            var go = anim.gameObject;
            go.transform.position = target.transform.position;
            anim.target = target;
            var count = mAnims.Count(x => x.target == target);
            // For example, with both delays at 0.5, three animations in flight and one of them on
            // this target, the delay is 1*0.5 + 3*0.5 = 2.0 s.
            anim.delay = (count * multiDelay) + (mAnims.Count * sequenceDelay);
            mAnims.Add(anim);
            // Removing the entry on completion shortens the delays given to later texts.
            anim.OnComplete = () => mAnims.Remove(anim);
            anim.StartAnim();
        });
    }
}
