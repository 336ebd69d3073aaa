/*
 * Switches groups of GameObjects and behaviours on and off together. SetListActive sets the plain
 * list and the behaviours to one state, then reruns ActivateCondition with the stored condition so
 * the conditional items follow the same switch. Toggle flips everything based on whether anything
 * is currently active. At Start everything is switched off when DeactivateOnWake is set.
 */
using System;
using System.Linq;
using UnityEngine;
using com.belvaro;

public class GameObjectActiver : MonoBehaviour
{
    public GameObject[] list;

    public bool DeactivateOnWake = true;
    public MonoBehaviour[] behaviours;
    public string condition;
    public ConditionalActiverItem[] conditionalItems;

    /// <summary>
    /// An item's objects are active only when b is true and the item's test against c passes; with
    /// isTrue false that test is inverted. Items are handled in order, and a stopOnActivate item
    /// whose last object ends up active in the hierarchy halts the loop, leaving later items as
    /// they were.
    /// </summary>
    public void ActivateCondition(string c, bool b)
    {
        condition = c;
        foreach (var item in conditionalItems)
        {
            GameObject lastObject = null;
            foreach (var o in item.objects)
            {
                o.SetActive(item.ConditionResult(c) && b);
                lastObject = o;
            }

            if (item.stopOnActivate && lastObject != null && lastObject.activeInHierarchy)
            {
                break;
            }
        }
    }
    
    void Start () 
	{
		if (DeactivateOnWake)
		{
			SetListActive(false);
		    ActivateCondition(null, false);
		}
	}

    [Serializable]
    public class ConditionalActiverItem
    {
        public string condition;
        public bool stopOnActivate;
        public GameObject[] objects;
        public bool isTrue = true;

        public bool ConditionResult(string c)
        {
            if (isTrue)
            {
                return condition == c;
            }
            else
            {
                return condition != c;
            }
        }
    }

    public void SetListActive(bool b) 
	{
		if (list != null)
		{
			for (int i = 0; i < list.Length; i++)
			{
				list[i].SetActive(b);
			}
		}
	    if (behaviours != null)
	    {
	        for (int i = 0; i < behaviours.Length; i++)
	        {
	            behaviours[i].enabled = b;
	        }
	    }

	    ActivateCondition(condition, b);
	}

	public bool IsListActive
	{
	    get
	    {
	        if (list.Length == 0 && conditionalItems.Length == 0)
	        {
	            return false;
	        }

	        var condObs = conditionalItems.SelectMany(c => c.objects.ToList());

	        return list.Any(a => a.activeSelf) || condObs.Any(o => o.activeSelf);
	    }
	}

	public void Toggle()
	{
		SetListActive(!IsListActive);
	}
}
