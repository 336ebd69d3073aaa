/*
 * Holds indicator-to-object pairs and shows only the objects whose indicator equals the requested
 * one, hiding all of them at start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TutorialIndicatorItem
{
    public CthulhuRealmsCore.Indicator indicator;
    public GameObject obj;
}

public class TutorialIndicators : MonoBehaviour {

    public TutorialIndicatorItem[] items;

	void Start () 
    {
        HideAll();
	}

    public void HideAll()
    {
        foreach (var item in items)
            item.obj.SetActive(false);
    }

    /// <summary>
    /// Objects sharing the same indicator are shown together.
    /// </summary>
    public void Indicate(CthulhuRealmsCore.Indicator e)
    {
        foreach (var item in items)
            item.obj.SetActive(item.indicator == e);
    }
}
