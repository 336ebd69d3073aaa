/*
 * Serves the assets of a named bundle. No bundles ship with the game, so an asset is read from
 * Resources/<bundle>/<name>, where art and sounds are blank placeholders.
 */
using UnityEngine;

public class BundleManager
{
    private BundleManager() { }

    static BundleManager mInstance;
    public static BundleManager Instance
    {
        get
        {
            mInstance = mInstance ?? new BundleManager();
            return mInstance;
        }
    }

    public T LoadAsset<T>(string bundle, string assetName) where T : Object
    {
        return Resources.Load<T>(bundle + "/" + assetName);
    }
}
