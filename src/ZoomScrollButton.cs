/*
 * Button that steps the zoomed card by delta and shows only while that step is possible.
 */
using UnityEngine;

public class ZoomScrollButton : MonoBehaviour
{
    public int delta = 1;

    private ZoomCardScript _zoomer;

    /// <summary>
    /// Must run before Scroll, which uses the zoomer stored here.
    /// </summary>
    public void TargetChanged(ZoomCardScript zoomer)
    {
        _zoomer = zoomer;
        gameObject.SetActive(zoomer.CanScroll(delta));
    }

    public void Scroll()
    {
        _zoomer.ScrollCard(delta);
    }
}
