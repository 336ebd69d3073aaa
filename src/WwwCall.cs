/*
 * Builds HTTP requests to the server named by a WwwCallSettings asset and runs them either as a
 * retrying coroutine or as UniRx observables. The Generate methods put URL, headers and body into
 * a WwwGenerator, letting settings.PreCall add headers after the timestamp and query parameters
 * are in place. RunWww then creates a fresh WWW from that generator on each attempt and records
 * the outcome in a WwwRun. PostJson and GetRequest build the URL through SetupCallUrl instead and
 * hand it to ObservableWWW with an optional timeout.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UniRx;
using com.belvaro;

/// <summary>
/// Keeps a request's inputs so that a retry can build a new WWW from the same URL, body and
/// headers.
/// </summary>
public class WwwGenerator
{
    public string url;
    public Dictionary<string, string> headers;
    public byte[] data;

    public WWW CreateWWW()
    {
        return new WWW(url, data, headers);
    }
}

/// <summary>
/// Mutable result record that RunWww fills in; callers read it after the coroutine ends.
/// </summary>
public class WwwRun
{
    public WwwRun(WwwGenerator gen)
    {
        Generator = gen;
    }

    public int TryCount;
    public WwwGenerator Generator;
    public string Error = null;
    public bool IsDone;
    public bool IsCanceled;
    public string Text;
    public int ResponseCode;

    public static string StripError(string msg)
    {
        if (string.IsNullOrEmpty(msg)) return string.Empty;
        return msg.Replace("EX", " ").Trim();
    }
    /// <summary>
    /// Picks the body when there is no error, or when a body exists and the status is not 403;
    /// otherwise it picks the error. Example: status 500 with body 'x' gives StripError('x'), while
    /// status 403 with a body gives Error.
    /// </summary>
    public string TextOrError => string.IsNullOrEmpty(Error) || (!string.IsNullOrEmpty(Text) && ResponseCode != 403) ? StripError(Text) : Error;
    public bool IsGood => ResponseCode == 200 && IsDone;
}

public class WwwCall
: MonoBehaviour
{
    public int maxRetries = 1;

    public WwwCallSettings settings;
    public string endpoint;
    public float timeout;

    public bool addTimestamp = true;
    public bool noLog = false;

    protected QualeniaLog log = QualeniaLogger.GetLog("WwwCall");

    /// <summary>
    /// Unlike Generate, adds no timestamp and turns every header PreCall sets into an escaped query
    /// parameter, so the returned URL carries them without separate headers.
    /// </summary>
    public string BuildUrl()
    {
        string url = settings.GetServerUrl() + endpoint;

        var headers = new Dictionary<string, string>();
        settings.PreCall(this, headers, url);
        foreach (var kv in headers)
        {
            url = AddParamToUrl(url, kv.Key + "=" + WWW.EscapeURL(kv.Value));
        }

        return url;
    }

    /// <summary>
    /// The caller's headers are copied into a new dictionary. The timestamp is added before
    /// PreCall, so PreCall sees the stamped URL. The body is decoded as UTF-8 only for debug-build
    /// logging.
    /// </summary>
    public WwwGenerator Generate(byte[] post = null, Dictionary<string, string> addheaders = null)
    {
        var headers = new Dictionary<string, string>();
        if (addheaders != null)
        {
            foreach (var kv in addheaders)
            {
                headers.Add(kv.Key, kv.Value);
            }
        }

        string url = settings.GetServerUrl() + endpoint;
        if (addTimestamp)
        {
            url = AddTimeStampToUrl(url);
        }

        settings.PreCall(this, headers, url);

        if (!noLog && Debug.isDebugBuild)
        {
            var postStr = post == null ? string.Empty : Encoding.UTF8.GetString(post);
            log.Log("[ServerCall] " + url + " " + postStr);
            if (headers != null)
                log.Log("[ServerCall] headers: " + string.Join(";", headers.Select(x => x.Key + "=" + x.Value).ToArray()));
        }

        return new WwwGenerator
        {
            url = url,
            headers = headers,
            data = post,
        };
    }

    /// <summary>
    /// Query values are appended unescaped, so callers must pass them already encoded.
    /// </summary>
    public WwwGenerator Generate(Dictionary<string, string> getparams, Dictionary<string, string> addheaders = null)
    {
        var headers = new Dictionary<string, string>();
        if (addheaders != null)
        {
            foreach (var kv in addheaders)
            {
                headers.Add(kv.Key, kv.Value);
            }
        }

        string url = settings.GetServerUrl() + endpoint;
        if (addTimestamp)
        {
            url = AddTimeStampToUrl(url);
        }
        if (getparams != null && getparams.Count > 0)
        {
            foreach (var kv in getparams)
            {
                url = AddParamToUrl(url, kv.Key + "=" + kv.Value);
            }
        }

        settings.PreCall(this, headers, url);
        if (!noLog && Debug.isDebugBuild)
        {
            log.Log("[ServerCall] " + url);
            if (headers != null)
                log.Log("[ServerCall] headers: " + string.Join(";", headers.Select(x => x.Key + "=" + x.Value).ToArray()));
        }

        return new WwwGenerator
        {
            url = url,
            headers = headers,
            data = null,
        };
    }

    public WwwGenerator GenerateJson(Dictionary<string, object> jsoncall, Dictionary<string, string> addheaders = null)
    {
        return GenerateJson(JsonConvert.SerializeObject(jsoncall), addheaders);
    }

    /// <summary>
    /// When addheaders is given, that same dictionary receives Accept and Content-Type, so the
    /// caller's instance is changed; Generate then copies it.
    /// </summary>
    public WwwGenerator GenerateJson(string jsoncall, Dictionary<string, string> addheaders = null)
    {
        var headers = new Dictionary<string, string>();
        if (addheaders != null)
        {
            headers = addheaders;
        }
        headers["Accept"] = "application/json";
        headers["Content-Type"] = "application/json";

        byte[] post = System.Text.Encoding.UTF8.GetBytes(jsoncall);
        return Generate(post, headers);
    }

    /// <summary>
    /// Only a request that is still unfinished when the wait ends is retried; one that completes,
    /// with any status, ends the loop. A maxRetries of 0 means no limit; otherwise the attempt
    /// whose TryCount reaches maxRetries gives up with 408 and 'Timeout'. Before each retry it
    /// waits TryCount squared seconds: with maxRetries 3, waits of 1 s and 4 s come before the
    /// second and third tries.
    /// </summary>
    public IEnumerator RunWww(WwwRun run)
    {
        while (true)
        {
            var www = run.Generator.CreateWWW();
            ++run.TryCount;
            // With a timeout the request is polled every 0.1 s until it finishes or the real-time
            // deadline passes; without one the coroutine waits for the WWW however long it takes.
            if (timeout > 0)
            {
                var endTime = Time.realtimeSinceStartup + timeout;
                while (!www.isDone && Time.realtimeSinceStartup < endTime)
                {
                    yield return new WaitForSeconds(0.1f);
                }

            }
            else
            {
                yield return www;
            }

            if (!www.isDone)
            {
                if (maxRetries == 0 || run.TryCount < maxRetries)
                {
                    QualeniaLogger.LogWarning(string.Format("WwwCall Timeout {0} {1}",
                        www.url,
                        run.TryCount));
                    www.Dispose();

                    yield return new WaitForSeconds(run.TryCount * run.TryCount);
                    continue;
                }
                else
                {
                    run.Error = "Timeout";
                    run.ResponseCode = 408;
                    run.IsDone = true;
                    run.Text = string.Empty;

                    yield break;
                }
            }

            run.IsDone = true;

            // The value stays -1 only when STATUS is absent. A failed int.TryParse writes 0 to its
            // out argument, so a line such as 'HTTP/1.1 404 Not Found' first sets 0 and then the
            // second token sets 404; if that also fails, the code stays 0.
            run.ResponseCode = -1;
            if (www.responseHeaders != null && www.responseHeaders.ContainsKey("STATUS"))
            {
                log.Log(www.responseHeaders["STATUS"]);

                if (!int.TryParse(www.responseHeaders["STATUS"], out run.ResponseCode))
                {
                    var statusParts = www.responseHeaders["STATUS"].Split(' ');
                    if (statusParts.Length > 1)
                    {
                        if (!int.TryParse(statusParts[1], out run.ResponseCode))
                            QualeniaLogger.LogWarning("Cannot get response code from [" + www.responseHeaders["STATUS"] + "]");
                    }
                    else
                    {
                        QualeniaLogger.LogWarning("Cannot get response code from [" + www.responseHeaders["STATUS"] + "]");
                    }
                }
            }
            else
            {
                QualeniaLogger.LogError("Response headers has no STATUS.");
            }
            run.Text = www.isDone ? www.text : string.Empty;
            if (run.ResponseCode != 200)
            {
                // Falls back to a message built from the code and body when the WWW gives no error
                // text.
                run.Error = www.error;
                if (string.IsNullOrEmpty(run.Error))
                {
                    run.Error = string.Format("{0} ({1}) {2}", www.error, run.ResponseCode, run.Text);
                }
                
                QualeniaLogger.LogWarning("WWWRun error: " + WwwRun.StripError(run.Error));
            }
            yield break;
        }
    }

    public static string AddTimeStampToUrl(string url)
    {
        // IndexOf greater than 0 chooses between '&' and '?'. The stamp is local time as fourteen
        // digits, from year down to second.
        if (url.IndexOf('?') > 0)
        {
            url += "&";
        }
        else
        {
            url += "?";
        }

        url += "ts=" + DateTime.Now.ToString("yyyyMMddHHmmss");
        return url;
    }

    public string AddParamToUrl(string url, string param)
    {
        if (url.IndexOf('?') > 0)
        {
            url += "&";
        }
        else
        {
            url += "?";
        }

        url += param;
        return url;
    }

    /// <summary>
    /// Fills the headers dictionary the caller passes in, which the caller then sends with the
    /// request, and returns the URL; message is used only in the debug log.
    /// </summary>
    string SetupCallUrl(Dictionary<string, string> headers, string message, Dictionary<string, string> addheaders = null, Dictionary<string, string> getparams = null)
    {
        if (addheaders != null)
        {
            foreach (var kv in addheaders)
            {
                headers.Add(kv.Key, kv.Value);
            }
        }

        string url = settings.GetServerUrl() + endpoint;
        if (addTimestamp)
        {
            url = AddTimeStampToUrl(url);
        }
        if (getparams != null && getparams.Count > 0)
        {
            foreach (var kv in getparams)
            {
                url = AddParamToUrl(url, kv.Key + "=" + kv.Value);
            }
        }

        settings.PreCall(this, headers, url);

        if (!noLog && Debug.isDebugBuild)
            log.Log("ServerCall {0} {1} {2}", url, string.Join(";", headers.Select(x => x.Key + "=" + x.Value).ToArray()), message);

        return url;
    }

    public UniRx.IObservable<string> PostJson(object jsonobj, Dictionary<string, string> addheaders = null)
    {
        var headers = new Dictionary<string, string>();

        string message = JsonConvert.SerializeObject(jsonobj);
        string url = SetupCallUrl(headers, message, addheaders, null);

        var ret = UniRx.ObservableWWW.Post(url, System.Text.Encoding.UTF8.GetBytes(message), headers, null);
        // Timeout ends the observable with an error if no result arrives within timeout seconds;
        // this path has no retry.
        if (this.timeout > 0)
        {
            ret = ret.Timeout(TimeSpan.FromSeconds(timeout));
        }

        return ret;
    }

    public UniRx.IObservable<string> GetRequest(Dictionary<string, string> getparams, Dictionary<string, string> addheaders = null)
    {
        var headers = new Dictionary<string, string>();

        string url = SetupCallUrl(headers, "GET", addheaders, getparams);

        var ret = UniRx.ObservableWWW.Get(url, headers, null);
        if (this.timeout > 0)
        {
            ret = ret.Timeout(TimeSpan.FromSeconds(timeout));
        }
        return ret;
    }

}
