/*
 * On Awake, activates or deactivates a target object and behaviour from a stored integer
 * preference. Any non-zero value counts as set.
 */
using UnityEngine;

public class PrefEnabler : MonoBehaviour
{

    public GameObject target;

    public Behaviour targetBehavior;

    public string pref;
    public bool enableIfPrefSet = true;

    public void Awake()
    {
        bool hasPref = PlayerPrefs.GetInt(pref, 0) != 0;

        // The target is enabled exactly when the preference state matches enableIfPrefSet.
        var enable = (hasPref && enableIfPrefSet) || (!hasPref && !enableIfPrefSet);

        if (target != null)
        {
            target.SetActive(enable);
        }

        if (targetBehavior != null)
        {
            targetBehavior.enabled = enable;
        }
    }
}
