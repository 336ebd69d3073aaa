/*
 * Holds a hover offset and timing, but both pointer handlers do nothing.
 */
using UnityEngine;
using DG.Tweening;

public class CardHoverScript : MonoBehaviour
{
    public Vector3 delta;
    public float timing = 0.3f;

    public void OnPointerEnter(GameObject target)
    {
    }

    public void OnPointerExit(GameObject target)
    {
    }
}
