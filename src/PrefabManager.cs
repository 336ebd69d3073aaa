/*
 * Creates prefab instances placed relative to a target, or to this object when none is set. Each
 * instance can be parented, aligned, offset and scaled, and its text value goes to any TextSetter
 * on it. Instantiate keeps one tracked instance, which Destroy removes and which OnEnable and
 * OnDisable can manage. InstantiateNew always makes an extra untracked copy. The prefab can be
 * resolved lazily by name through PrefabsResources.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour {

    public GameObject prefab;
    public string prefabByName;
    public GameObject target;
    public bool CopyTargetPosition = true;
    public bool CopyTargetScale = true;
    public bool CopyTargetRotation = true;
    public bool AttachToTarget = true;
    public Vector3 Offset = Vector3.zero;
    public Vector3 Scale = Vector3.one;

    public bool InstantiateOnEnable;
    public string textValue;
    
    private GameObject mPrefabInstance;

    public void OnEnable()
    {
        if (InstantiateOnEnable)
        {
            Instantiate();
        }
    }

    public void OnDisable()
    {
        if (InstantiateOnEnable)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Replacing the prefab discards the tracked instance, so Instantiate builds a fresh one from
    /// the new prefab.
    /// </summary>
    public void SetPrefab(GameObject o)
    {
        prefab = o;
        if (mPrefabInstance != null)
        {
            Destroy();
        }
        Instantiate();
    }

    public void SetTarget(GameObject o)
    {
        target = o;
    }

    public void SetTextValue(string text)
    {
        textValue = text;
    }


    public GameObject InstantiateNew()
    {
        if (prefab == null && !string.IsNullOrEmpty(prefabByName))
        {
            prefab = PrefabsResources.Instance.GetPrefabByFullName(prefabByName);
        }

        var go = Instantiate(prefab);

        var t = target == null ? gameObject : target;
        
        // The instance is parented with worldPositionStays false first; the copy steps below then
        // overwrite world position, rotation and local scale.
        if (AttachToTarget)
        {
            go.transform.SetParent(t.transform, false);
        }
        if (CopyTargetPosition)
        {
            go.transform.position = t.transform.position;
        }
        if (CopyTargetRotation)
        {
            go.transform.rotation = t.transform.rotation;
        }
        if (CopyTargetScale)
        {
            go.transform.localScale = t.transform.localScale;
        }

        // Offset is added in world space after the copy, and Scale then multiplies each component
        // of the resulting local scale.
        go.transform.position += Offset;

        var s = go.transform.localScale;
        s.Scale(Scale);
        go.transform.localScale = s;

        var textSetter = go.GetComponent<TextSetter>();
        if(textSetter != null)
        {
            textSetter.SetText(textValue);
        }
        return go;
    }


    public GameObject Instantiate()
    {
        if (prefab == null)
        {
            if (!string.IsNullOrEmpty(prefabByName))
            {
                prefab = PrefabsResources.Instance.GetPrefabByFullName(prefabByName);
            }
        }
        // Returns the tracked instance if one exists; without a prefab, nothing is created and
        // null may be returned.
        if (mPrefabInstance == null)
        {
            if (prefab != null)
            {
               mPrefabInstance = InstantiateNew();
            }
        }
        return mPrefabInstance;

    }

    public void CreatePrefab()
    {
        Instantiate();
    }

    public void CreatePrefabAtTarget(GameObject target)
    {
        this.target = target;
        Instantiate();
    }

    /// <summary>
    /// Copies made this way are never tracked, so Destroy and OnDisable leave them in place.
    /// </summary>
    public void CreateNewPrefabAtTarget(GameObject target)
    {
        this.target = target;
        InstantiateNew();
    }

    public void CreateNewPrefab()
    {
        InstantiateNew();
    }

    public void Destroy()
    {
        if (mPrefabInstance != null)
        {
            Destroy(mPrefabInstance);
            mPrefabInstance = null;
        }
    }
}
