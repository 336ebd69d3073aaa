/*
 * Loads XML UI markup from a URL, a form post or literal text and builds it into Unity objects
 * under _target. Each load coroutine fetches the text, stops on a network error, parses it once to
 * check the XML, downloads any http or https images missing from the disk cache, and then hands
 * the text to LoadDocument, which clears the target and runs the context's decorators before and
 * after Uxml.Generate. Clicks in the generated UI come back through HandleClicks, which acts on
 * prefixed commands such as go:, post: and url: and passes any other string on to ClickHandler and
 * ClickHandlerEvent. SetLoading, ShowError and HideError switch the loading and error views, and
 * _currentUrl keeps the last fetched URL for RefreshUrl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using qualenia.Functional;
using Debug = UnityEngine.Debug;

namespace qualenia.uxml
{
    public class UxmlBrowser : MonoBehaviour
    {
        [Header("Startup")]
        public string _startUrl;

        /// <summary>
        /// When set, CreateWWW passes every URL through WwwCall.AddTimeStampToUrl before requesting
        /// it.
        /// </summary>
        public bool addTimestamp;

        /// <summary>
        /// Markup that Start loads when _startUrl is empty or _forceStartContent is set; if this is
        /// empty too, nothing loads at start.
        /// </summary>
        [TextArea(3, 20)]
        public string _startContent;

        /// <summary>
        /// Makes Start ignore _startUrl even when it is filled in.
        /// </summary>
        public bool _forceStartContent;

        [Header("UXML")]
        public GameObject _target;
        /// <summary>
        /// Supplies prefabs, sprites and decorators for the build; LoadDocument installs
        /// HandleClicks as its ClickHandler on every build.
        /// </summary>
        public UxmlContext _context;
        /// <summary>
        /// If assigned, CreateWWW lets it add request headers, and Start uses its GetServerUrl to
        /// complete a relative start URL.
        /// </summary>
        public WwwCallSettings CallSettings;

        [Header("Loading")]
        public CanvasGroup _loadCanvasGroup;
        public GameObject _loadIndicator;
        /// <summary>
        /// When true, the old UI is deleted as soon as a load starts instead of only when the new
        /// document is built.
        /// </summary>
        public bool _clearOnLoad;
        /// <summary>
        /// Each of these lists may be null; SetLoading, ShowError and HideError skip a null list.
        /// </summary>
        public List<GameObject> _showWhileLoading;
        /// <summary>
        /// Hidden when a load starts; nothing in this class shows them again.
        /// </summary>
        public List<GameObject> _hideOnLoad;
        /// <summary>
        /// Shown by ShowError and hidden by HideError.
        /// </summary>
        public List<GameObject> _showOnError;

        /// <summary>
        /// _statusText and _statusObject must be assigned: HideError, run by Start and by every
        /// load, uses them without a null check.
        /// </summary>
        [Header("Status")]
        public Text _statusText;
        public GameObject _statusObject;

        [Serializable]
        class StringEvent : UnityEvent<string> { }

        /// <summary>
        /// Raised with the finished request once a URL load has no network error, before its XML is
        /// parsed, so it also fires for a body that turns out not to be XML.
        /// </summary>
        public event Action<WWW> WwwLoaded;
        /// <summary>
        /// Together with ClickHandlerEvent, receives every click string that none of the built-in
        /// prefixes in HandleClicks match.
        /// </summary>
        public Action<string> ClickHandler;
        [SerializeField]
        StringEvent ClickHandlerEvent;
        /// <summary>
        /// Set only when a URL load returns without a network error; text loads leave it as it was,
        /// so RefreshUrl reloads the last fetched URL.
        /// </summary>
        string _currentUrl;

        /// <summary>
        /// With CallSettings, PreCall fills a fresh header dictionary and the request is built with
        /// those headers plus postData, which may be null; without it, postData decides between a
        /// plain request and one carrying that body.
        /// </summary>
        public WWW CreateWWW(string url, byte[] postData = null)
        {
            if (addTimestamp)
            {
                url = WwwCall.AddTimeStampToUrl(url);
            }
            if (CallSettings != null)
            {
                var headers = new Dictionary<string, string>();
                CallSettings.PreCall(null, headers, url);
                return new WWW(url, postData, headers);
            }
            return postData != null ? new WWW(url, postData) : new WWW(url);
        }

        public void RefreshUrl()
        {
            LoadUrl(_currentUrl);
        }
        /// <summary>
        /// Each call starts its own coroutine and nothing cancels an earlier one, so with
        /// overlapping loads the one that finishes last builds the UI.
        /// </summary>
        public void LoadUrl(string url)
        {
            StartCoroutine(Load(CreateWWW(url), url));
        }
        public void LoadText(string text)
        {
            StartCoroutine(Load(text));
        }

        public void Start()
        {
            // Clears any error view left visible in the scene before the first load.
            HideError();
            if (!string.IsNullOrEmpty(_startUrl) && !_forceStartContent)
            {
                LoadUrl(Option.Some(CallSettings).Match(
                    c =>
                    {
                        // Any URL starting with "http" is used as it is; otherwise it is appended
                        // to the server URL, so "menu.xml" becomes GetServerUrl() followed by
                        // "menu.xml".
                        return _startUrl.StartsWith("http")
                            ? _startUrl
                            : c.GetServerUrl() + _startUrl;
                    },
                    () => _startUrl)
                );
            }
            else if (!string.IsNullOrEmpty(_startContent))
            {
                LoadText(_startContent);
            }
        }

        /// <summary>
        /// Destroy only takes effect at the end of the frame, so the children are also detached at
        /// once; the target then reports no children to a build that runs in the same frame.
        /// </summary>
        static void DeleteChildren(GameObject parent)
        {
            for (var i = 0; i < parent.transform.childCount; i++)
            {
                Destroy(parent.transform.GetChild(i).gameObject);
            }
            parent.transform.DetachChildren();
        }

        /// <summary>
        /// Example: "log:hi|go:next.xml" splits into "log:hi" and "go:next.xml", each handled in
        /// turn by a recursive call; a string without '|' falls through to the prefix checks.
        /// </summary>
        void HandleClicks(string s)
        {
            var split = s.Split(new[] { '|' });
            if (split.Count() > 1)
            {
                split.ToList().ForEach(e => HandleClicks(e));
                return;
            }

            // Each branch cuts its prefix with a fixed Substring length: go: 3, post: 5,
            // postempty: 10, popandpush: 11, log: and url: 4.
            if (s.StartsWith("go:"))
            {
                com.belvaro.QualeniaLogger.Log("Link clicked: {0}", s.Substring(3));
                LoadUrl(s.Substring(3));
            }
            else if (s.StartsWith("post:"))
            {
                // Collects name and value pairs from the active input fields, dropdowns and
                // toggles under _target and posts them as a form to the URL after the prefix.
                var form = new WWWForm();
                foreach (var kv in UxmlForm.GetFormParameters(_target))
                {
                    form.AddField(kv.Key, kv.Value);
                    Debug.Log(kv.Key + "=" + kv.Value);
                }
                var www = CreateWWW(s.Substring(5), form.data);
                com.belvaro.QualeniaLogger.Log("Link clicked: {0}", www.url);
                StartCoroutine(Load(www, s.Substring(5)));
            }
            else if (s.StartsWith("postempty:"))
            {
                // A one-byte body makes the request carry a body even though there are no form
                // fields to send.
                var www = CreateWWW(s.Substring(10), new[] { (byte)0x41 });
                StartCoroutine(Load(www, s.Substring(10)));
            }
            else if (s == "popscreen")
            {
                // Acts on the first UiScreen that FindObjectOfType returns from the scene.
                var screenOpt = Option.Some(FindObjectOfType<UiScreen>());
                screenOpt.MatchAction(screen =>
                {
                    screen.PopScreen();
                });
            }
            else if (s.StartsWith("popandpush:"))
            {
                var screenOpt = Option.Some(FindObjectOfType<UiScreen>());
                screenOpt.MatchAction(screen =>
                {
                    // The screen name after the prefix is pushed with an empty parameter table.
                    screen.navManager.PopAndPushScreen(s.Substring(11), new Hashtable());
                });
            }
            else if (s.StartsWith("log:"))
            {
                com.belvaro.QualeniaLogger.Log(s.Substring(4));
            }
            else if (s.StartsWith("url:"))
            {
                Application.OpenURL(s.Substring(4));
            }
            else
            {
                // Both the code handler and the inspector event are called when each is present,
                // in that order.
                if (ClickHandler != null)
                {
                    ClickHandler(s);
                }
                if (ClickHandlerEvent != null)
                {
                    ClickHandlerEvent.Invoke(s);
                }
            }
        }

        /// <summary>
        /// Replaces the generated UI with the message: the children are deleted and the target
        /// stays inactive until a later LoadDocument succeeds.
        /// </summary>
        void ShowError(string msg)
        {
            _statusObject.SetActive(true);
            _statusText.text = msg;
            DeleteChildren(_target);
            _target.SetActive(false);
            if (_showOnError != null)
                _showOnError.ForEach(go => go.SetActive(true));
        }
        void HideError()
        {
            _statusText.text = string.Empty;
            _statusObject.SetActive(false);
            if (_showOnError != null)
                _showOnError.ForEach(go => go.SetActive(false));
        }
        /// <summary>
        /// While loading, the canvas group stops taking input and the indicator and
        /// _showWhileLoading objects show; ending a load reverses these but leaves _hideOnLoad
        /// objects hidden.
        /// </summary>
        void SetLoading(bool f)
        {
            if (f && _clearOnLoad)
            {
                DeleteChildren(_target);
            }
            if (_loadCanvasGroup != null)
                _loadCanvasGroup.interactable = !f;
            if (_loadIndicator != null)
                _loadIndicator.SetActive(f);
            if (_showWhileLoading != null)
                _showWhileLoading.ForEach(go => go.SetActive(f));
            if (f && _hideOnLoad != null)
                _hideOnLoad.ForEach(go => go.SetActive(false));
        }

        /// <summary>
        /// Every failure path calls SetLoading(false) before ShowError, so the loading view is
        /// closed and only the error view is left.
        /// </summary>
        IEnumerator Load(WWW www, string url)
        {
            HideError();
            SetLoading(true);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                SetLoading(false);
                ShowError(www.error);
                yield break;
            }

            // Stored before the XML is parsed, so RefreshUrl retries a URL whose body failed to
            // parse.
            _currentUrl = url;

            if (WwwLoaded != null)
            {
                WwwLoaded(www);
            }

            // This parse serves only to check the markup and to find image links; LoadDocument
            // parses the text again to build from it.
            var xmldoc = new XmlDocument();
            try
            {
                xmldoc.LoadXml(www.text);
            }
            catch (XmlException e)
            {
                SetLoading(false);
                ShowError(e.Message);
                yield break;
            }
            // Images download one at a time, each awaited before the next; the first failed
            // download aborts the load and the page is not built.
            foreach(var image in UxmlImages.ParseImageLinks(_context, xmldoc.DocumentElement))
            {
                if (!UxmlImages.IsImageCached(_context, image))
                {
                    // Image requests use plain WWW, without the timestamp or the CallSettings
                    // headers that CreateWWW adds.
                    var loadwww = new WWW(image);
                    yield return loadwww;
                    if (!string.IsNullOrEmpty(loadwww.error))
                    {
                        SetLoading(false);
                        ShowError(loadwww.error);
                        yield break;
                    }
                    UxmlImages.CacheImage(_context, image, loadwww.bytes);
                }
            }

            // The loading view closes only after all images are cached, so the build that follows
            // finds them on disk.
            SetLoading(false);

            LoadDocument(www.text);
        }

        /// <summary>
        /// The same checking and image prefetch as the URL version, but with no request, no
        /// WwwLoaded event and no change to _currentUrl.
        /// </summary>
        IEnumerator Load(string text)
        {
            HideError();
            SetLoading(true);

            var xmldoc = new XmlDocument();
            try
            {
                xmldoc.LoadXml(text);
            }
            catch (XmlException e)
            {
                SetLoading(false);
                ShowError(e.Message);
                yield break;
            }
            foreach (var image in UxmlImages.ParseImageLinks(_context, xmldoc.DocumentElement))
            {
                if (!UxmlImages.IsImageCached(_context, image))
                {
                    var loadwww = new WWW(image);
                    yield return loadwww;
                    if (!string.IsNullOrEmpty(loadwww.error))
                    {
                        SetLoading(false);
                        ShowError(loadwww.error);
                        yield break;
                    }
                    UxmlImages.CacheImage(_context, image, loadwww.bytes);
                }
            }

            SetLoading(false);

            LoadDocument(text);
        }

        /// <summary>
        /// Builds straight away from the text given, with no image prefetch of its own; the Load
        /// coroutines call it once their images are cached.
        /// </summary>
        public void LoadDocument(string text)
        {
            HideError();
            SetLoading(false);

            try
            {
                var xmldoc = new XmlDocument();
                xmldoc.LoadXml(text);
                // The old UI is cleared only after the new text parses; on any exception the
                // catch's ShowError clears the target as well.
                DeleteChildren(_target);
                // Setting this on every build routes clicks from the new elements back into
                // HandleClicks.
                _context.ClickHandler = HandleClicks;
                // Each decorator's PreprocessUxml runs on the parsed tree before generation and
                // PostprocessUxml after it, both in the order of _context.Decorators.
                foreach (var decorator in _context.Decorators)
                {
                    decorator.PreprocessUxml(_context, xmldoc.DocumentElement);
                }
                Uxml.Generate(_context, xmldoc.DocumentElement, _target);
                foreach (var decorator in _context.Decorators)
                {
                    decorator.PostprocessUxml(_context, xmldoc.DocumentElement);
                }
                // Reactivates the target after ShowError may have disabled it during an earlier
                // failed load.
                _target.SetActive(true);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                ShowError(e.Message);
            }
        }
    }
}
