/*
 * A lazily created singleton that maps names to textures in the cards and avatars bundles through
 * BundleManager.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class ArtResources {
    private ArtResources() { }

    static ArtResources mInstance;
    public static ArtResources Instance {
        get {
            mInstance = mInstance ?? new ArtResources();
            return mInstance; }
    }

    Regex mRegex = new Regex("[^A-Za-z0-9]");

    public Texture2D LoadCardArt( string name ) {
        // Lowercases the name and turns every character outside A–Z, a–z and 0–9 into an
        // underscore. For example, "Elder Sign!" becomes "elder_sign_".
        var normalized = mRegex.Replace(name.ToLower(), "_");
        var result = BundleManager.Instance.LoadAsset<Texture2D>("cards", normalized);
        if (!result) Debug.LogWarning("Unable to find " + normalized);
        return result;
    }

    public Texture2D LoadAvatar( string name ) {
        // A null or empty name, or a name with no matching asset, falls back to avatar_follower.
        if ( string.IsNullOrEmpty(name) ) name = "follower";

        var result = BundleManager.Instance.LoadAsset<Texture2D>("avatars", "avatar_" + name.ToLowerInvariant());
        if (result)
            return result;

        Debug.LogWarning("Unable to find avatar " + name);
        return BundleManager.Instance.LoadAsset<Texture2D>("avatars", "avatar_follower");
    }
}
