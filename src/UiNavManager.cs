/*
 * A ScriptableObject asset that keeps a stack of screen names, each with its arguments, and drives
 * scene transitions between them. Each screen calls ScreenAwake from its Awake. The first call
 * creates the helper that hosts coroutines and the global objects. Push and pop calls first edit
 * the stack, then LoadScreen picks either a full level load or an additive screen swap over a
 * backdrop scene, and runs it on the helper under a lock. At least one screen must have awoken
 * before any push or pop, because only then does the helper exist.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using com.belvaro;

public class UiNavManager : ScriptableObject {

    public string[] StandaloneLevels;
    public GameObject[] globals;
    public PlatformSpecificInst[] psGlobals;
    public string backdropLevel;
    public GameObject fadeInPrefab; // these must be screens that do nothing except fade
    public GameObject fadeOutPrefab;

	/// <summary>
	/// Set for the whole transition coroutine. Every navigation entry point returns early while it
	/// is set, so calls made mid-transition are dropped, not queued.
	/// </summary>
	private bool transitionLock = false;
    
    /// <summary>
    /// The screen that last reported through ScreenAwake; the helper fades this screen out.
    /// </summary>
    [NonSerialized] private UiScreen mTopScreen;

    /// <summary>
    /// The stack top at the moment that screen awoke, or null for the first screen. LoadScreen uses
    /// it to tell whether the screen being left was standalone.
    /// </summary>
    [NonSerialized] private UiNavManager.NavStackItem mOldTop;

    public float fadeInTime = 1.0f;
    public float fadeOutTime = 1.0f;

    [NonSerialized] private volatile bool mInitialized = false;

	/// <summary>
	/// Names marked standalone at run time by PushUiLevel; they are checked alongside
	/// StandaloneLevels.
	/// </summary>
	HashSet<string> runtimeStandalones = new HashSet<string>();

    public void Lock()
    {
        transitionLock = true;
    }
    public void Unlock()
    {
        transitionLock = false;
    }
    public bool IsLocked() {
        return transitionLock;
    }

    /// <summary>
    /// Keeps a screen's args on its entry, so popping back to it restores the earlier values.
    /// </summary>
    class NavStackItem
    {
        public string name;
        public Hashtable args;
        public NavStackItem(string name, Hashtable arg)
        {
            this.name = name;
            this.args = arg;
        }
    }
    
    [NonSerialized]
    List<NavStackItem> mStack = new List<NavStackItem>();

    [NonSerialized]
    public volatile bool backdropLoaded = false;

    private void PushStack(NavStackItem screen)
    {
        mStack.Add(screen);
    }

    [NonSerialized]
    public volatile UiNavManagerHelper helper;

    NavStackItem TopStack
    {
        get
        {
            return (mStack.Count == 0) ? null : mStack[mStack.Count - 1];
        }
    }

    private void PopStack()
    {
        mStack.RemoveAt(mStack.Count - 1);
    }

    public int ScreensInStack
    {
        get
        {
            return mStack.Count;
        }
    }

    public bool IsStandalone(string screen)
    {
        string check = screen.ToLowerInvariant();
        // The comparison ignores case, so "Menu" and "menu" count as the same level.
        return StandaloneLevels.Any(l => l.ToLowerInvariant() == check) || runtimeStandalones.Any(l => l.ToLowerInvariant() == check);
    }
    
    public Hashtable ScreenAwake(UiScreen screen, Hashtable defaultArgs = null)
    {
        string theName;
        // An empty stack means the app started directly in this scene, so the active scene's name
        // is used for logging and the backdrop check.
        if (TopStack == null)
        {
            QualeniaLog.InitLogger();
            theName = SceneManager.GetActiveScene().name;
        }
        else
        {
            theName = TopStack.name;
        }
        Debug.Log("ScreenAwake " + theName);

        // Runs once per session: creates the helper, then instantiates the globals, keeping them
        // across scene loads. Platform-specific globals are created only when Keep is set.
        if (!mInitialized)
        {
            Debug.Log("Initializing Globals");
            
            GameObject o = new GameObject("UiNavManagerHelper");
            helper = o.AddComponent<UiNavManagerHelper>();
            helper.navManager = this;
			foreach(GameObject go in globals) {
				Debug.Log("Going to instantiate '" + go.name + "'");
				GameObject o2 = GameObject.Instantiate(go);
				DontDestroyOnLoad(o2);
			}

			foreach(PlatformSpecificInst psg in psGlobals) {
				Debug.Log("Going to instantiate '" + psg.gObject.name + "' keep=" + psg.Keep);
				if (psg.Keep) {
					GameObject go = GameObject.Instantiate(psg.gObject);
					DontDestroyOnLoad(go);
				}
			}

            mInitialized = true;
        }

        // A non-standalone screen needs the backdrop scene beneath it. The flag is set even when
        // no backdrop is configured, so the load is not attempted again.
        if (!IsStandalone(theName) && !backdropLoaded)
        {
            if (!string.IsNullOrEmpty(backdropLevel))
            {
                SceneManager.LoadScene(backdropLevel, LoadSceneMode.Additive);
            }
            backdropLoaded = true;
        }
        
        // fade in
        CanvasGroup cg = screen.rootGroup;
        if (cg != null)
        {
            cg.alpha = 0.0f;
            DOTween.To(() => cg.alpha, x => cg.alpha = x, 1.0f, fadeInTime);
        }

        mTopScreen = screen;
        mOldTop = TopStack;
        
        // The first screen pushes an entry for itself. Later screens find their entry already
        // pushed by the navigation calls and only fill in missing args.
        if (mStack.Count == 0)
        {
            PushStack(new NavStackItem(SceneManager.GetActiveScene().name, defaultArgs));
        } else if (TopStack.args == null)
        {
            TopStack.args = defaultArgs;
        }

        return TopStack.args;
    }

    private void LoadScreen(string newname) {
        if (transitionLock) {
            return;
        }
        // Leaving or entering a standalone level replaces the whole scene; any other move swaps
        // only the screen scene over the backdrop.
        bool topStandalone = (mOldTop == null) ? false : IsStandalone(mOldTop.name);
        if (topStandalone || IsStandalone(newname)) {
            QualeniaLogger.Log("Loading new level " + newname + " topIsStanadlone=" + topStandalone + " mTopScreen=" + mTopScreen);
            helper.StartCoroutine(LoadLevelCoroutine(mTopScreen, newname));
        } else {
            helper.StartCoroutine(LoadScreenCoroutine(mTopScreen, newname));
        }
    }

    IEnumerator LoadLevelCoroutine(UiScreen mTopScreen, string newname) {
        Lock();
        yield return helper.StartCoroutine(helper.LoadLevelCoroutine(mTopScreen, newname));
        Unlock();
    }

    IEnumerator LoadScreenCoroutine(UiScreen mTopScreen, string newname) {
        Lock();
        yield return helper.StartCoroutine(helper.LoadScreenCoroutine(mTopScreen, newname));
        Unlock();
    }

    public void PushScreen(string name) {
        if (transitionLock) {
            return;
        }
        PushScreen(name, new Hashtable());
    }
    
	public void PushUiLevel(string name, Action startAction) {
		if (transitionLock) {
			return;
		}
		Hashtable p = new Hashtable();
		p["@startup"] = startAction;
		PushStack(new NavStackItem(name, p));
		runtimeStandalones.Add(name);
        helper.StartCoroutine(LoadLevelCoroutine(mTopScreen, name));
	}
	
    public void PushScreen(string newname, Hashtable args)
    {
        if (transitionLock) {
            return;
        }
        // Only the current top is compared, so the same name may still appear deeper in the stack.
        if (TopStack != null && newname == TopStack.name)
        {
            QualeniaLogger.LogWarning("[UiNavManager] Attempt to add duplicate screen '" + newname + "'");
            return;
        }
        
        PushStack(new NavStackItem(newname, args));
        LoadScreen(newname);
    }
    
    public void PopScreen()
    {
        PopScreen(1);
    }

    public void PopScreen(int count)
    {
        if (transitionLock) {
            return;
        }
        // At least one entry must remain: popping 2 from a stack of 2 is refused with a warning,
        // while popping 1 of 2 leaves the bottom entry.
        if (mStack.Count <= count)
        {
            QualeniaLogger.LogWarning("Not enough screens to pop");
            return;
        }

        for (int i = 0; i < count; i++)
        {
            PopStack();
        }
        
        LoadScreen(TopStack.name);
    }
    
    public void PopScreenTo(string screenName)
    {
        if (transitionLock) {
            return;
        }
        if (mStack.Count == 0)
        {
            QualeniaLogger.LogWarning("No screens to pop");
            return;
        }

        // Pops at least once and stops when an entry named screenName is on top; if there is none,
        // it stops at the bottom entry. Example: [A, B, C] with "A" pops C and then B.
        while (mStack.Count > 1)
        {
            PopStack();
            if (TopStack.name == screenName)
            {
                break;
            }
        }
        
        LoadScreen(TopStack.name);
    }

    public void PopAndPushScreen(string name, Hashtable args = null, int count = 1) {
        if (transitionLock) {
            return;
        }
        // Unlike PopScreen, this throws on too few entries, and it allows popping every entry
        // because a push follows.
        if (mStack.Count < count)
        {
            throw new UnityException("Not enough screens to pop");
        }

        for (int i = 0; i < count; i++)
        {
            PopStack();
        }

        PushScreen(name, args);
    }

    /// <summary>
    /// Replaces the args of the top entry; the name must match that entry or an exception is
    /// thrown.
    /// </summary>
    public void SetArgs(string name, Hashtable newargs)
    {
        if (name != TopStack.name)
        {
            throw new UnityException("Screen name mismatch stack=" + TopStack.name + " given=" + name);
        }
        TopStack.args = newargs;
    }

    /// <summary>
    /// Rebuilds the stack from the names, bottom first, with no args, and loads nothing.
    /// </summary>
    public void ResetNav(params string[] names)
    {
        mStack.Clear();
        for (int i = 0; i < names.Length; i++)
        {
            PushStack(new NavStackItem(names[i], null));
        }
    }
}
