/*
 * Holds a URL, body bytes and headers; CreateWWW starts a request from them.
 */
using System.Collections.Generic;
using UnityEngine;

public class WWWGenerator
{
    public string url;
    public Dictionary<string, string> headers;
    public byte[] data;

    public WWW CreateWWW()
    {
        return new WWW(url, this.data, headers);
    }
}
