/*
 * Holds the server addresses for WwwCall and a PreCall hook that subclasses override to add
 * request headers; the base hook adds nothing.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class WwwCallSettings : ScriptableObject
{
    public string ServerUrl;
    public string DevServerUrl;
    public bool forceProductionInEditor;

    /// <summary>
    /// The editor flag wins over the dev choice. Otherwise DevServerUrl is used only in a dev build
    /// and only when it is not empty.
    /// </summary>
    public virtual string GetServerUrl()
    {
        if (Application.isEditor && forceProductionInEditor) {
            return ServerUrl;
        }
        return PlatformSpecificObject.IsDevBuild && !string.IsNullOrEmpty(DevServerUrl) ? DevServerUrl : ServerUrl;
    }
    
    public virtual void PreCall(WwwCall call, Dictionary<string, string> headers, string url)
    {
        // nothing default
    }

    public WWW Post(string url, params KeyValuePair<string, string>[] formPost)
    {
        // With no form fields the body is a single byte. PreCall receives a null WwwCall here, so
        // overrides must allow for it.
        var postData = new[] { ((byte) 'A') };
        if (formPost.Length > 0)
        {
            var form = new WWWForm();
            foreach (var kv in formPost)
            {
                form.AddField(kv.Key, kv.Value);
            }
            postData = form.data;
        }

        var headers = new Dictionary<string, string>();
        PreCall(null, headers, url);

        return new WWW(url, postData, headers);
    }
}
