/*
 * In-game log console. When enabled for the platform, it captures Unity log messages and
 * QualeniaLogger entries and colours each by severity. It appends each entry to a Text bounded by
 * maxLength and keeps every formatted entry in _allText for LastNRecords. inputKey toggles the
 * canvas, disabling active QualeniaKeyMap objects while it is open. Submitted input is broadcast
 * to every ConsoleInput in the scene, and then the console closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using com.belvaro;

namespace qualenia.cardsystem
{
    public class Console : MonoBehaviour
    {
        public KeyCode inputKey;
        public GameObject canvasRoot;
        public Text text;
        private System.Collections.Generic.List<string> _allText;
        public InputField input;
        public ScrollRect scrollRect;
        public Color defaultColor = Color.white;
        public Color errorColor = Color.red;
        public Color warnColor = Color.yellow;
        /// <summary>
        /// Limits only the displayed text; _allText keeps entries dropped from the display.
        /// </summary>
        public int maxLength = 5000;

        public GameObject bugReporterPrefab;
        private System.Collections.Generic.List<GameObject> _deactivatedKeyInputs;

        private void Start()
        {
            _allText = new System.Collections.Generic.List<string>();

            if (PlatformSpecificObject.IsConsoleEnabled)
            {
                //subscribe to Unity debug log callback handler
                Application.logMessageReceived += logcallback;
                // Both sources share logcallback. OnDestroy removes the handlers even if they were
                // never added, which C# events allow.
                QualeniaLogger.LogEntryAdded += logcallback;
                QualeniaLogger.Log("Capturing QualeniaLogger.Log() messages");
            }
        }

        public string LastNRecords(int n)
        {
            // Returns up to the last n entries: with 10 entries and n = 3, 7 are skipped. Each
            // entry already ends in a newline and keeps its color tags.
            return string.Join(System.Environment.NewLine,  _allText.Skip(System.Math.Max(0, _allText.Count() - n)).ToArray());
        }
        
        private IEnumerator ScrollToEnd()
        {
            // Waits one frame so the layout includes the new text before scrolling to the bottom.
            yield return 0;
            scrollRect.verticalNormalizedPosition = 0;
        }

        private string ColorToHex(Color32 color)
        {

            // Produces the RRGGBBAA form used in rich-text color tags; Color.red gives FF0000FF.
            var hex = color.r.ToString("X2") +
                      color.g.ToString("X2") +
                      color.b.ToString("X2") +
                      color.a.ToString("X2");
            return hex;
        }

        //runs every time a message is received
        void logcallback(string msg, string stack, LogType logType)
        {
            if (text == null)
            {
                Debug.LogError("Console is not inited");
                return;
            }
            Color col = defaultColor;
            if (logType == LogType.Error || logType == LogType.Exception)
            {
                col = errorColor;
            }

            if (logType == LogType.Warning)
            {
                col = warnColor;
            }

            string myStr = string.Format("<color=#{0}>{1}{2}</color>\n", ColorToHex(col), msg, (logType == LogType.Exception ? "\n" + stack : string.Empty));
            string mytext = text.text + myStr;
            _allText.Add(myStr);
            while (mytext.Length >= maxLength && mytext.Length > myStr.Length)
            {
                // Trims whole entries from the front. The cut goes just past the first
                // "</color>\n" (9 characters) at or after Length - maxLength: with 5200 characters
                // and maxLength 5000, the search starts at 200.
                int pos = mytext.IndexOf("</color>\n", mytext.Length - maxLength);
                if (pos >= 0)
                {
                    // Min keeps the newest message whole; the loop also stops once only that
                    // message remains.
                    mytext = mytext.Substring(System.Math.Min(pos + 9, mytext.Length - myStr.Length));
                }
            }
            text.text = mytext;

            if (canvasRoot.activeSelf)
            {
                StartCoroutine(ScrollToEnd());
            }
        }

        public void ToggleConsole()
        {
            canvasRoot.SetActive(!canvasRoot.activeSelf);
            // Disables QualeniaKeyMap objects when the console opens and re-enables them when it
            // closes.
            ToggleKeyInputs(canvasRoot.activeSelf);
            if (canvasRoot.activeSelf)
            {
                try
                {
                    input.Select();
                }
                catch (System.Exception)
                {
                }

                scrollRect.verticalNormalizedPosition = 0;
            }
        }

        private void ToggleKeyInputs(bool deactivate)
        {
            if (deactivate)
            {
                // The list is rebuilt on every open and holds only objects that were active, so
                // objects already disabled stay off on close.
                _deactivatedKeyInputs = new System.Collections.Generic.List<GameObject>();
                var keyInputs = FindObjectsOfType<QualeniaKeyMap>();
                keyInputs.ToList().ForEach((k)=>
                {
                    if (k.isActiveAndEnabled)
                    {
                        _deactivatedKeyInputs.Add(k.gameObject);
                        k.gameObject.SetActive(false);
                    }
                    
                });
            }
            else
            {
                _deactivatedKeyInputs?.ForEach((o) =>
                {
                    o.SetActive(true);
                });
            }
        }

        public void ShowBugReporter()
        {
            if (bugReporterPrefab != null)
            {
                // Toggling first closes the console if it is open, before the reporter is created.
                ToggleConsole();
                GameObject.Instantiate(bugReporterPrefab);
            }
            else
            {
                QualeniaLogger.LogWarning("BugReporter is not provided");
            }
        }

        void Update()
        {
            if (Input.GetKeyDown(inputKey))
            {
                ToggleConsole();
            }

        }

        public void ConsoleInput(string text)
        {
            // Blank input is dropped first, which makes indexing safe. Input whose first character
            // code equals inputKey's numeric value is also dropped.
            if (text.Trim().Length == 0 || text.ToCharArray()[0] == (int)inputKey)
            {
                return;
            }

            input.text = string.Empty;
            // Every ConsoleInput gets the whole text and splits it on semicolons itself.
            var objs = FindObjectsOfType<ConsoleInput>();
            foreach (var i in objs)
            {
                i.OnConsoleInput(text);
            }

            ToggleConsole();
        }


        void OnDestroy()
        {
            Application.logMessageReceived -= logcallback;
            QualeniaLogger.LogEntryAdded -= logcallback;
        }
    }
}
