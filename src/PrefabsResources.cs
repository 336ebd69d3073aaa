/*
 * Loads GameObject prefabs by folder and name, and keeps each one it finds in a dictionary for
 * later calls. GetPrefabByFullName splits a "folder/name" string and passes both parts to
 * GetPrefab. GetPrefab checks the cache first and otherwise loads the asset through BundleManager.
 * Only non-null results are cached, so a missing asset is looked up again on every request. The
 * single instance is created lazily on the first access to Instance.
 */
using com.belvaro;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Синглтон. Удобный способ доступа к префабам
/// </summary>
public class PrefabsResources
{
    private static PrefabsResources mInstance;
    /// <summary>
    /// Keys are the folder and name joined with no separator, so folder "prefabs" and name "Hero"
    /// give the key "prefabsHero".
    /// </summary>
    private Dictionary<string, GameObject> _gameobjectsCache;
    private string _defaultPathInResources = "prefabs";

    private PrefabsResources()
    {
        _gameobjectsCache = new Dictionary<string, GameObject>();
    }

    public static PrefabsResources Instance
    {
        get
        {
            mInstance = mInstance ?? new PrefabsResources();
            return mInstance;
        }
    }

    public GameObject GetPrefabByFullName(string fullName)
    {
        var parts = fullName.Split('/');
        // Exactly one slash is required: "ui/Button" becomes name "Button" in folder "ui", while
        // "Button" or "a/b/c" throws.
        if (parts.Length != 2)
        {
            throw new Exception("[GetPrefabByFullName] error. Incorrect fullName format");
        }

        return GetPrefab(parts[1], parts[0]);
    }

    public GameObject GetPrefab(string name, string path = "")
    {
        // A null or empty folder falls back to "prefabs", so GetPrefab("Hero") and
        // GetPrefab("Hero", "prefabs") share one cache entry.
        if (string.IsNullOrEmpty(path))
        {
            path = _defaultPathInResources;
        }

        var goFromCache = GetAssetFromCache(path + name);
        if (goFromCache != null)
        {
            return goFromCache;
        }

        var goFromRes = ReadAssetFromResources(name, path);
        if (goFromRes != null)
        {
            QualeniaLogger.LogWarning("[PrefabsResources] [GetPrefab] is found '" + goFromRes.name + "'");
            _gameobjectsCache.Add(path + name, goFromRes);
            return goFromRes;
        }

        QualeniaLogger.LogWarning("[PrefabsResources] [GetPrefab] cannot find asset by name '" + name + "' and path '" + path + "'");
        return null;       
    }

    private GameObject GetAssetFromCache(string name)
    {
        if (_gameobjectsCache == null || _gameobjectsCache.Count == 0)
        {
            return null;
        }

        if (_gameobjectsCache.ContainsKey(name))
        {
            return _gameobjectsCache[name];
        }

        return null;
    }

    private GameObject ReadAssetFromResources(string name, string path)
    {
        var go = BundleManager.Instance.LoadAsset<GameObject>(path, name);
        
        QualeniaLogger.Log("[PrefabsResources] [ReadAssetFromResources] asset '" + name + "' is loaded from assets");

        if (go == null)
        {
            QualeniaLogger.LogError("[PrefabsResources] [ReadAssetFromResources] cannot get asset by name '" + name + "' and path '" + path + "'");
            return null;
        }

        return go;
    }
}
