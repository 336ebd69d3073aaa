/*
 * Wraps each bundle metadata entry in an AssetBundleItem and serves assets from the item whose
 * name maps to the requested enum key. GameAssets is a lazily created singleton whose item list is
 * built once from BundleMetaData on first access.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AssetBundleItem
{
    public AssetBundle AssetBundle;
    public readonly BundleMetaDataItem metaData;

    public AssetBundleItem(BundleMetaDataItem metaData)
    {
        this.metaData = metaData;
    }

    public AssetBundlesEnum Bundle
    {
        get
        {
            // Any name other than the two listed maps to None, so several items can share that
            // key.
            switch (metaData.Name)
            {
             
                case "art": return AssetBundlesEnum.CardsArt;
                case "tutorial": return AssetBundlesEnum.NarrationsTutorial;
               

                default: return AssetBundlesEnum.None;
            }
        }
    }

  
}

public class GameAssets
{
    private static GameAssets _assets;

    public static GameAssets Instance
    {
        get
        {
            if (_assets == null) 
                _assets = new GameAssets();
            return _assets;
        }
    }

    public List<AssetBundleItem> AssetItems { get; set; }

    public Object LoadAsset<T>(AssetBundlesEnum bundle, string assetName) where T: Object
    {
        // First throws if no item maps to the requested bundle. The matching item's AssetBundle
        // field must be set, or this dereference fails. The asset is loaded with T's type but
        // returned as a plain Object.
        return AssetItems.First(b => b.Bundle == bundle).AssetBundle.LoadAsset(assetName, typeof(T));
    }



    public GameAssets()
    {
        AssetItems = BundleMetaData.Instance.Items.Select(m => new AssetBundleItem(m)).ToList();
    }

    

    
}
