/*
 * Fetches a platform-specific XML ad list, turns each ad element into an AdData, and rotates
 * through the ads, raising show and hide events around each one. FetchAdData and RotateAds start
 * together in Start. RotateAds polls once a second until LoadAdFile has filled mAds, which
 * LoadAdFile rebuilds from the AddInitAd ads plus the parsed ones. An ad's image is downloaded the
 * first time that ad comes up, and clicks go to analytics and then to a custom handler or the
 * browser.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// One ad; FilterAd listeners may clear IsEnabled to drop it, and showTime is in seconds.
/// </summary>
[Serializable]
public class AdData
{
    public string url;
    public bool IsEnabled = true;
    public Texture2D image = null;
    public string md5 = null;
    public string title = null;
    public string description = null;
    public float showTime = 0;
    public string imageUrl;
}

[Serializable]
public class HandleAdEvent : UnityEngine.Events.UnityEvent<AdData> { }

namespace com.belvaro
{
    public class QualeniaAdScript : MonoBehaviour
    {
        public string AdUrl;
        public HandleAdEvent HandleShowAd;
        public HandleAdEvent HandleHideAd;
        /// <summary>
        /// Invoked for each parsed ad before it is added, so listeners can change it or disable it.
        /// </summary>
        public HandleAdEvent FilterAd;
        public HandleAdEvent HandleCustomAdClick;
        [NonSerialized]
        List<AdData> mAds = new List<AdData>();
        [NonSerialized]
        List<AdData> mInitAds = new List<AdData>();

        public float noAdTime = 3;
        public float defaultShowAdTime = 5;

        public AdData ActiveAd { get; set; }



        public void AddInitAd(AdData ad)
        {
            mInitAds.Add(ad);
        }

        /// <summary>
        /// Starts again from the AddInitAd list, so ads added later appear only after the next
        /// load. A missing url attribute throws and stops parsing, but ads read before it stay in
        /// the list. An ad with a title takes its description from its first child's inner text,
        /// and a showTime that is absent, unparsable or zero becomes defaultShowAdTime.
        /// </summary>
        void LoadAdFile(string adtext)
        {
            mAds.Clear();
            mAds.AddRange(mInitAds);
            if (adtext.Length > 0)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // No resolver is set, so the parser fetches no external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.LoadXml(adtext);
                    XmlNodeList roots = doc.DocumentElement.GetElementsByTagName("ad");
                    for (var j = 0; j < roots.Count; j++)
                    {
                        XmlNode x = roots.Item(j);
                        AdData ad = new AdData();
                        ad.url = x.Attributes["url"].Value;
                        if (x.Attributes["image"] != null)
                        {
                            ad.imageUrl = x.Attributes["image"].Value;
                        }
                        if (x.Attributes["md5"] != null)
                        {
                            ad.md5 = x.Attributes["md5"].Value;
                        }
                        if (x.Attributes["title"] != null)
                        {
                            ad.title = x.Attributes["title"].Value;
                            ad.description = x.FirstChild.InnerText;
                        }
                        float time;
                        if (x.Attributes["showTime"] != null && float.TryParse(x.Attributes["showTime"].Value, out time))
                        {
                            ad.showTime = time;
                        }
                        if (ad.showTime == 0)
                        {
                            ad.showTime = defaultShowAdTime;
                        }
                        ad.IsEnabled = true;

                        FilterAd.Invoke(ad);
                        if (ad.IsEnabled)
                            addAd(ad);


                    }

                }
                catch (Exception e)
                {
                    QualeniaLogger.LogWarning("Error in parsing ads: " + e.Message);
                }
            }


        }

        string AdFileName
        {
            get
            {
                return Application.persistentDataPath + "/ads.xml";
            }
        }

        /// <summary>
        /// Overwrites ads.xml in the persistent data folder with the given text.
        /// </summary>
        void SaveAdFile(string textww)
        {
            File.WriteAllText(AdFileName, textww);
        }

        // Use this for initialization
        void Start()
        {
            StartCoroutine(FetchAdData());
            StartCoroutine(RotateAds());
        }

        void addAd(AdData ad)
        {
            mAds.Add(ad);
        }

        /// <summary>
        /// The 4x4 texture is only a placeholder that LoadImage replaces; bytes it cannot decode
        /// give null.
        /// </summary>
        Texture2D LoadTexture(byte[] bytes)
        {
            var t = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            if (t.LoadImage(bytes))
            {
                return t;
            }
            else
            {
                return null;
            }
        }

        IEnumerator LoadAdImage(AdData ad)
        {
            if (ad.image != null)
            {
                yield break;
            }
            WWW adwww = new WWW(ad.imageUrl);
            yield return adwww;
            if (adwww.error == null)
            {
                ad.image = LoadTexture(adwww.bytes);
            }
            else
            {
                QualeniaLogger.Log("Error loading {0}: {1}", ad.imageUrl, adwww.error);
            }
        }

        /// <summary>
        /// The first pick is random. After that the ad following the current one is chosen,
        /// wrapping around: with three ads and the current at index 2, the next is (2+1)%3 = 0. If
        /// a reload removed the current ad, IndexOf gives -1 and a random pick is made again. An ad
        /// whose image fails to load is skipped after one second without being shown.
        /// </summary>
        IEnumerator RotateAds()
        {
            while (true)
            {
                while (mAds.Count == 0)
                {
                    yield return new WaitForSeconds(1);
                }
                int curidx = -1;
                if (ActiveAd != null)
                {
                    curidx = mAds.IndexOf(ActiveAd);
                }
                if (curidx < 0)
                {
                    ActiveAd = mAds[UnityEngine.Random.Range(0, mAds.Count)];
                }
                else
                {
                    ActiveAd = mAds[(curidx + 1) % mAds.Count];
                }
                if (!string.IsNullOrEmpty(ActiveAd.imageUrl))
                {
                    yield return StartCoroutine(LoadAdImage(ActiveAd));
                    if (ActiveAd.image == null)
                    {
                        yield return new WaitForSeconds(1.0f);
                        continue;
                    }
                }

                HandleShowAd.Invoke(ActiveAd);
                // The ad is shown for its own time, then hidden, then noAdTime seconds pass with
                // no ad before the next one.
                yield return new WaitForSeconds(ActiveAd.showTime);
                HandleHideAd.Invoke(ActiveAd);
                yield return new WaitForSeconds(noAdTime);
            }

        }

        /// <summary>
        /// On a load error only the message is logged, and mAds is left as it was.
        /// </summary>
        IEnumerator FetchAdData()
        {
            string url = AdUrl;

            // Example: on Android the request goes to AdUrl + '-android.xml?t=' followed by the
            // current tick count.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                url += "-ios";
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                url += "-android";
            }
            else
            {
                url += "-steam";
            }

            url += ".xml?t=" + System.DateTime.UtcNow.Ticks;   ///  timestamp to address bypass proxy/cache

            QualeniaLogger.Log("Fetching {0}", url);
            WWW adWww = new WWW(url);
            while (!adWww.isDone) yield return null;

            if (adWww.error != null)
            {
                QualeniaLogger.Log("Error loading {0}: {1}", url, adWww.error);
            }
            else
            {
                LoadAdFile(adWww.text);
            }
        }

        /// <summary>
        /// The click is sent to analytics even when the URL is empty. A URL starting with '#' goes
        /// to HandleCustomAdClick instead of the browser.
        /// </summary>
        public void OnAdClick()
        {
            if (ActiveAd == null)
            {
                return;
            }
            Analytics.CustomEvent("ad", new Dictionary<string, object>{
            { "click" , ActiveAd.url},
            });

            if (string.IsNullOrEmpty(ActiveAd.url))
                return;

            if (ActiveAd.url.StartsWith("#"))
            {
                HandleCustomAdClick.Invoke(ActiveAd);
                return;
            }

            Application.OpenURL(ActiveAd.url);

        }

    }
}
