/*
 * The list of asset bundles the game knows of. No bundles ship with the game, so the list is empty.
 */
using System.Collections.Generic;

public class BundleMetaDataItem
{
    public string Name;
}

public class BundleMetaData
{
    private static BundleMetaData _instance;

    public static BundleMetaData Instance
    {
        get
        {
            if (_instance == null)
                _instance = new BundleMetaData();
            return _instance;
        }
    }

    public List<BundleMetaDataItem> Items = new List<BundleMetaDataItem>();
}
