/*
 * Sends analytics events as JSON posts to a send URL obtained from a token server. Awake gathers
 * fixed properties (platform, version, OS, device, inspector StaticProps) and loads a cached send
 * URL and auth from PlayerPrefs. If either is missing, it starts FetchAuth, which retries every 10
 * s until both are stored. Submit merges those properties with the event's key/value pairs and
 * posts them with the auth header; events are dropped while no token exists. Instance locates the
 * scene component, or hands out a no-op NullTelemetry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.belvaro
{
    [Serializable]
    public class TelemetryProp
    {
        public string Key;
        public string Value;
    }

    /// <summary>
    /// A do-nothing implementation returned by Instance when no Telemetry exists in the scene, so
    /// callers need no null check.
    /// </summary>
    public class NullTelemetry : ITelemetry
    {
        public void SetProp(string key, string v)
        {
        }

        public void Submit(string eventname, params System.Object[] parms)
        {            
        }
    }

    public class Telemetry : MonoBehaviour, ITelemetry
    {
        private static Telemetry mInstance;
        public string ServerUrl;
        public string PrefPrefix = "telemetry";
        public TelemetryProp[] StaticProps;

        [NonSerialized]
        private Dictionary<string, string> mProps = new Dictionary<string, string>();

        [NonSerialized]
        private string mSendUrl;
        [NonSerialized]
        private string mAuth;

        public static ITelemetry Instance
        {
            get
            {
                // While none is found, each call returns a fresh NullTelemetry and mInstance stays
                // null, so a Telemetry added later is picked up on a later call.
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<Telemetry>();
                    if (mInstance == null)
                    {
                        return new NullTelemetry();
                    }
                }
                return mInstance;
            }
        }

        IEnumerator SubmitWww(WWW www)
        {
            yield return www;
            // Failures are logged only in debug builds or the editor, and a failed event is not
            // retried.
            if (Debug.isDebugBuild || Application.isEditor)
            {
                if (www.error != null)
                {
                    QualeniaLogger.LogWarning("Error submitting "+www.url+":"+www.error);
                }
            }
        }

        public void Log(string msg, params string[] args)
        {
            if (Debug.isDebugBuild || Application.isEditor)
            {
                QualeniaLogger.Log(string.Format(msg, args));
            }
        }

        IEnumerator FetchAuth()
        {
            var server = ServerUrl;
            // Giving WWW a body (a single space) makes the token request a POST.
            string txt = " ";
            var bytes = System.Text.Encoding.UTF8.GetBytes(txt);
            while (true)
            {
                WWW www = new WWW(server, bytes);
                yield return www;
                try
                {
                    if (www.error != null)
                    {
                        throw new Exception(www.error);
                    }
                    // Expects a reply shaped like {"token":{"sendUrl":...,"auth":...}}. A missing
                    // key throws into the catch below, which leads to another attempt after 10 s.
                    JObject json = JsonConvert.DeserializeObject<JObject>(www.text);
                    JObject token = json["token"] as JObject;
                    mSendUrl = token["sendUrl"].ToString();
                    mAuth = token["auth"].ToString();

                    PlayerPrefs.SetString(PrefPrefix + ".sendurl", mSendUrl);
                    PlayerPrefs.SetString(PrefPrefix + ".auth", mAuth);
                    // Persisted so that Awake on later launches finds both values and skips the
                    // fetch.
                    PlayerPrefs.Save();
                    
                    Log("Telemetry sendurl={0}", mSendUrl);
                    break;
                }
                catch (System.Exception exn)
                {
                    if (Debug.isDebugBuild || Application.isEditor)
                    {
                        QualeniaLogger.LogException(exn);
                    }
                }
                // Reached only on failure, because success breaks out of the loop.
                yield return new WaitForSeconds(10);
            }
        }

        bool HasToken { get { return (!String.IsNullOrEmpty(mSendUrl) && !String.IsNullOrEmpty(mAuth));} }

        public void SetProp(string key, string v)
        {
            mProps[key] = v;
        }

        public void Awake()
        {
            UnityEngine.Object.DontDestroyOnLoad(gameObject);

            // Dictionary.Add throws on a duplicate key. A StaticProps entry named like a built-in
            // key (for example "OS"), or a repeated one, therefore makes Awake throw before the
            // cached token is loaded.
            mProps.Add("Platform", Application.platform.ToString());
            mProps.Add("AppVersion", QualeniaVersionNumber.Instance.ToString());
            mProps.Add("OS", SystemInfo.operatingSystem);
            mProps.Add("Device", SystemInfo.deviceModel);

            foreach (TelemetryProp p in StaticProps)
            {
                mProps.Add(p.Key, p.Value);
            }

            mSendUrl = PlayerPrefs.GetString(PrefPrefix + ".sendurl");
            mAuth = PlayerPrefs.GetString(PrefPrefix + ".auth");

            Log("telemetry.sendurl=" + mSendUrl);

            if (!HasToken)
            {
                StartCoroutine(FetchAuth());
            }
        }

        public void Submit(string eventname, params System.Object[] parms)
        {
            try
            {
                // Events submitted before a token is available are lost, not queued.
                if (!HasToken)
                {
                    Log("Telemetry: no token");
                    return;
                }
                var json = new JObject();
                json.Add("event", eventname);
                foreach (var p in mProps)
                {
                    json.Add(p.Key, p.Value);
                }
                // parms alternates key, value, and an odd trailing item is ignored. For example,
                // Submit("lvl", 3, "time", 1.5) gives "lvl":"3" (non-floating values become
                // strings) and "time":1.5. A key equal to a property key makes JObject.Add throw,
                // so the whole event is dropped by the catch.
                for (int i = 0; i < parms.Length/2; i++)
                {
                    var key = parms[i*2].ToString();
                    var v = parms[i*2+1];

                    if (v == null)
                    {
                        // A null value is written as JSON null.
                        json.Add(key, (int?) null);
                    }
                    else if (v is double)
                    {
                        json.Add(key, Convert.ToDouble(v));
                    }
                    else if (v is float)
                    {
                        json.Add(key, Convert.ToSingle(v));
                    }
                    else
                    {
                        json.Add(key, v.ToString());
                    }
                }
                var txt = JsonConvert.SerializeObject(json);
                var bytes = System.Text.Encoding.UTF8.GetBytes(txt);

                Log("Telemetry: {0}", txt);

                var headers = new Dictionary<string, string>();
                headers["Content-Type"] = "application/atom+xml;type=entry;charset=utf-8";
                // The auth string from the token reply is sent unchanged as the Authorization
                // header.
                headers["Authorization"] = mAuth;

                WWW www = new WWW(mSendUrl, bytes, headers);
                // The coroutine only waits for the response so that errors can be logged.
                StartCoroutine(SubmitWww(www));
            }
            catch (System.Exception exn)
            {
                if (Debug.isDebugBuild || Application.isEditor)
                {
                    QualeniaLogger.LogException(exn);
                }
            }
        }
    }
}
