/*
 * Builds a list of toggle rows inside a ScrollRect and reads their states back by position.
 * AddItem instantiates the prefab, sets its label, joins the optional ToggleGroup and parents the
 * row under the scroll content. All indexes are child order, so they match insertion order only
 * while the content holds nothing else.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


public class SelectScrollBox : MonoBehaviour
{
	public SelectScrollBoxItem itemPrefab;
	public ScrollRect scrollRect;
    public ToggleGroup toggleGroup;

    public void AddItem(string text)
	{
		var item = GameObject.Instantiate(itemPrefab.gameObject);

		var sbx = item.GetComponent<SelectScrollBoxItem>();

		sbx.text.text = text;

        if (toggleGroup != null)
        {
            sbx.toggle.group = toggleGroup;
        }

		sbx.transform.SetParent(scrollRect.content, false);
	}

	public void SelectItem(int idx, bool v)
	{
		var item = scrollRect.content.GetChild(idx).gameObject;

		var sbx = item.GetComponent<SelectScrollBoxItem>();

		sbx.toggle.isOn = v;
	}

	public IEnumerable<bool> SelectedValues
	{
		get
		{
			for (int i = 0; i < scrollRect.content.childCount; i++)
			{
				var item = scrollRect.content.GetChild(i).gameObject;

				var it = item.GetComponent<SelectScrollBoxItem>();

				yield return it.toggle.isOn;
			}
		}
	}

    public int SelectedIndex
    {
        get
        {
            // FindIndex gives the first row that is on, or -1 when none is.
            return SelectedValues.ToList().FindIndex(x => x);
        }
    }
}
