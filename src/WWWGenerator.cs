using System.Collections.Generic;
using UnityEngine;

public class WWWGenerator
{
    public string url;
    public Dictionary<string, string> headers;
    public byte[] data;

    public WWW CreateWWW()
    {
        var www = new WWW(url, this.data, headers);
        return www;
    }
}
