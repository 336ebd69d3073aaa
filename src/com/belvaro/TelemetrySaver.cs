/*
 * Sends events and traces as JSON to the server through two WwwCall components. Each static entry
 * point loads the TelemetrySaverPrefab resource, creates a fresh copy, may add app version and
 * platform to the payload's properties, and starts a coroutine on that copy. The copy survives
 * scene loads and destroys itself once its single request ends, whatever the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace com.belvaro {
public class TelemetrySaver : MonoBehaviour {
    public WwwCall                  wwwEventSaveCall;
    public WwwCall                  wwwTraceSaveCall;

    /// <summary>
    /// Unlike the other entry points it has no try/catch, so a missing prefab throws out to the
    /// caller. Version and platform go into top-level fields here rather than into properties.
    /// </summary>
    public static void SaveException(Exception ex, string source) {
        Dictionary<string,string> d = new Dictionary<string,string>();
        d.Add("message", ex.ToString());
        d.Add("source", source);
        d.Add("appversion", QualeniaVersionNumber.Instance.ToString());
        d.Add("platform", Application.platform.ToString());
        TelemetrySaver saver = GetSaverObject();
        saver.SaveTraceJson(d);
    }

    /// <summary>
    /// An empty stack trace is replaced by the current one. The source goes into properties as
    /// 'method', and the dictionary overload then adds version and platform next to it.
    /// </summary>
    public static void SaveTraceOnServer(string message, string stackTrace, string source, bool includeStatsProperties = true) {
        try {
            if (string.IsNullOrEmpty(stackTrace)) {
                stackTrace = UnityEngine.StackTraceUtility.ExtractStackTrace();
            }
            string messageToSend = string.Format("M:{0} | ST:{1}", message, stackTrace);
            QualeniaLogger.LogWarning(string.Format("[TelemetrySaver] [SaveTraceOnServer] messageToSend: '{0}', source: '{1}'", messageToSend, source));
            Dictionary<string, object> json = new Dictionary<string, object>();
            json.Add("message", messageToSend);

            Dictionary<string, object> innerDict = new Dictionary<string, object>();
            innerDict.Add("method", source);
            json.Add("properties", innerDict);

            TelemetrySaver.SaveTraceOnServer(json, includeStatsProperties);
        } catch (Exception e) {
            QualeniaLogger.LogException(e);
        }
    }

    /// <summary>
    /// A payload without a 'properties' entry is still sent; AddStatsProperties only logs an error.
    /// </summary>
    public static void SaveEventOnServer(Dictionary<string, object> jsoncall, bool includeStatsProperties = true) {
        try {
            TelemetrySaver saver = GetSaverObject();
            if (saver != null) {
                if (includeStatsProperties) {
                    AddStatsProperties(jsoncall);
                }
                saver.SaveEventJson(jsoncall);
            }
            else {
                QualeniaLogger.LogError("[TelemetrySaver] [SaveEventOnServer] Cannot find component 'WwwJsonSaver' on GameObject");
            }
        } catch (Exception e) {
            QualeniaLogger.LogException(e);
        }
    }

    /// <summary>
    /// props is a string dictionary, so AddStatsProperties writes appversion and platform into the
    /// caller's own props; a null props gets neither.
    /// </summary>
    public static void SaveEvent(string name, Dictionary<string, string> props, Dictionary<string, float> metrics) {
        Dictionary<string, object> e = new Dictionary<string, object>();
        e.Add("name", name);
        e.Add("properties", props);
        e.Add("metrics", metrics);
        try {
            TelemetrySaver saver = GetSaverObject();
            if (saver != null) {
                AddStatsProperties(e);
                saver.SaveEventJson(e);
            }
            else {
                QualeniaLogger.LogError("[TelemetrySaver] [SaveTraceOnServer] Cannot find component 'WwwJsonSaver' on GameObject");
            }
        } catch (Exception exception) {
            QualeniaLogger.LogException(exception);
        }
    }

    public static void SaveTraceOnServer(Dictionary<string, object> jsoncall, bool includeStatsProperties = true) {
        try {
            TelemetrySaver saver = TelemetrySaver.GetSaverObject();
            if (saver != null) {
                if (includeStatsProperties) {
                    AddStatsProperties(jsoncall);
                }
                saver.SaveTraceJson(jsoncall);
            }
            else {
                QualeniaLogger.LogError("[TelemetrySaver] [SaveTraceOnServer] Cannot find component 'WwwJsonSaver' on GameObject");
            }
        } catch (Exception e) {
            QualeniaLogger.LogException(e);
        }
    }

    /// <summary>
    /// Each call creates a new GameObject. A missing prefab throws, and null comes back only when
    /// the prefab lacks a TelemetrySaver component.
    /// </summary>
    static TelemetrySaver GetSaverObject() {
        var prefab = Resources.Load<GameObject>("TelemetrySaverPrefab");
        if (prefab == null) {
            throw new UnityException("[TelemetrySaver] [GetSaverObject] Cannot find prefab by name 'WwwJsonSaverPrefab'");
        }
        GameObject saverObject = GameObject.Instantiate(prefab);
        return saverObject.GetComponent<TelemetrySaver>();
    }

    /// <summary>
    /// Handles properties stored either as Dictionary&lt;string, object&gt; or as
    /// Dictionary&lt;string, string&gt;. Any other type or a null value is left unchanged without a
    /// message, while a missing key is logged.
    /// </summary>
    private static void AddStatsProperties(Dictionary<string, object> json) {
        
        if (!json.ContainsKey("properties")) {
            QualeniaLogger.LogError("[TelemetrySaver] [AddStatsProperties] Cannot find 'properties' field");
            return;
        }

        Dictionary<string, object> props = json["properties"] as Dictionary<string, object>;
        if (props == null) {
            Dictionary<string, string> stringProps = json["properties"] as Dictionary<string, string>;
            if (stringProps != null) {
                stringProps["appversion"] = QualeniaVersionNumber.Instance.ToString();
                stringProps["platform"] = Application.platform.ToString();
            }
            return;
        }
        props["appversion"] = QualeniaVersionNumber.Instance.ToString();
        props["platform"] = Application.platform.ToString();
    }

    public void SaveEventJson(Dictionary<string, object> jsoncall) {
        WwwRun wwwRun = new WwwRun(wwwEventSaveCall.GenerateJson(jsoncall));
        StartCoroutine(Call(wwwRun, wwwEventSaveCall));
    }
    public void SaveTraceJson(Dictionary<string, object> jsoncall) {
        WwwRun wwwRun = new WwwRun(wwwTraceSaveCall.GenerateJson(jsoncall));
        StartCoroutine(Call(wwwRun, wwwTraceSaveCall));
    }
    /// <summary>
    /// Serializes the object itself and sends the resulting string through the string overload of
    /// GenerateJson.
    /// </summary>
    public void SaveTraceJson(object jsoncall) {
        WwwRun wwwRun = new WwwRun(wwwTraceSaveCall.GenerateJson(Newtonsoft.Json.JsonConvert.SerializeObject(jsoncall)));
        StartCoroutine(Call(wwwRun, wwwTraceSaveCall));
    }

    /// <summary>
    /// Yielding the RunWww enumerator makes Unity run it to the end before the log line. The object
    /// is destroyed after success and failure alike.
    /// </summary>
    IEnumerator Call(WwwRun wwwRun, WwwCall call) {
        yield return call.RunWww(wwwRun);
        QualeniaLogger.Log("[TelemetrySaver] [Call] www.text = " + wwwRun.TextOrError);
        var errorMessage = "Error: ";

        if (wwwRun.IsGood) {
            Done();
            yield break;
        }

        errorMessage += wwwRun.TextOrError;

        QualeniaLogger.LogError("[TelemetrySaver] [Call] An error has occurred: " + errorMessage);
        Done();
    }

    private void Done() {
        Destroy(gameObject);
    }

    /// <summary>
    /// Keeps the copy alive across scene loads until Done destroys it.
    /// </summary>
    void Start() {
        DontDestroyOnLoad(gameObject);
    }
} // end class
} // end namespace
