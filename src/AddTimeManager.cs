/*
 * Slides a "+secs" label up from startHeight below its anchor over 0.4 s. It then adds the seconds
 * to the turn timer, grows and fades the label, and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AddTimeManager : MonoBehaviour
{
    public RectTransform rt;

    public Text value;

    /// <summary>
    /// turnTimer, secs and startHeight are hidden from the Inspector, so they must be set in code
    /// before Start runs.
    /// </summary>
    [HideInInspector]
    public TurnTimer turnTimer;
    [HideInInspector]
    public float secs;
    [HideInInspector]
    public float startHeight;

    private void Start()
    {
        rt.anchoredPosition = new Vector2(0, -startHeight);
        value.text = "+" + secs;
        rt.DOAnchorPos(new Vector2(0, 0), 0.4f).OnComplete(()=>OnMoveComplete());
    }

    void OnMoveComplete()
    {
        turnTimer.AddTime(secs, false);
        transform.DOScale(1.5f, 0.2f).OnComplete(()=> { Destroy(gameObject); });
        value.DOFade(0, 0.19f);
    }
}
