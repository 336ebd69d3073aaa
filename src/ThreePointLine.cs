/*
 * Animates arrow instances along a bent path from p1 to p3 through p2, the midpoint shifted by
 * p2Offset. SetPoints sets the path and each segment's facing. Update sizes the arrow pool from
 * the path length and places every arrow, and Clear removes them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThreePointLine : MonoBehaviour
{
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;
    public GameObject arrowPrefab;
    public float travelTime = 2.0f;
    public float arrowSpacing = 0.5f;
    private Quaternion q1;
    private Quaternion q2;
    public Vector3 p2Offset;
    private List<GameObject> arrows = new List<GameObject>();
    public float midRotationStartT = 0.45f;
    public float midRotationEndT = 0.55f;

    public void SetPoints(Vector3 x1, Vector3 x2)
    {
        p1 = x1;
        p3 = x2;
        p2 = Vector3.Lerp(p1, p3, 0.5f) + p2Offset;

        q1 = Quaternion.LookRotation(p2 - p1);
        q2 = Quaternion.LookRotation(p3 - p2);
    }

    public void Clear()
    {
        resize(0);
    }

    public Vector3 LerpPos(float t)
    {
        if (t < 0.0f)
        {
            return p1;
        }

        // [0, 0.5) covers the first segment and [0.5, 1) the second; t = 0.75 lies halfway from p2
        // to p3.
        if (t < 0.5f)
        {
            return Vector3.Lerp(p1, p2, t * 2.0f);
        }
        else if (t < 1.0f)
        {
            return Vector3.Lerp(p2, p3, (t - 0.5f) * 2.0f);
        }

        return p3;
    }

    public Quaternion LerpRot(float t)
    {
        if (t < midRotationStartT)
        {
            return q1;
        }

        if (t > midRotationEndT)
        {
            return q2;
        }

        // Facing blends around the bend; with the defaults, t = 0.5 gives the halfway rotation.
        return Quaternion.Lerp(q1, q2, (t - midRotationStartT) / (midRotationEndT - midRotationStartT));
    }

    private void resize(int n)
    {
        while (arrows.Count > n)
        {
            Destroy(arrows[arrows.Count - 1]);
            arrows.RemoveAt(arrows.Count - 1);
        }

        while (arrows.Count < n)
        {
            var a = Instantiate(arrowPrefab);
            a.transform.parent = transform;
            arrows.Add(a);
        }
    }

    public void Update()
    {
        // nothing defined yet
        if (p1 == p2 || p2 == p3)
        {
            return;
        }

        float totalDist = Vector3.Distance(p1, p3);
        // A straight-line distance of 3 with spacing 0.5 gives 6 arrows; at least 2 are kept.
        int n = (int)Mathf.Round(totalDist / arrowSpacing);
        resize(Mathf.Max(2, n));
        for (int i = 0; i < arrows.Count; i++)
        {
            // Arrows sit 1/count apart and all advance by 1/travelTime of the path per second. The
            // offset wraps every 1/count, so each arrow takes its successor's place and the stream
            // looks continuous.
            float t = ((float)i / arrows.Count) + Mathf.Repeat(Time.time / travelTime, 1.0f / arrows.Count);
            arrows[i].transform.position = LerpPos(t);
            arrows[i].transform.rotation = LerpRot(t);            
        }
    }
}
