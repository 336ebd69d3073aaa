/*
 * Hosts UiNavManager's transition coroutines on an object kept across scene loads.
 * LoadLevelCoroutine covers the screen with fader prefabs and replaces every scene with a
 * standalone level, or with the backdrop plus the new screen. LoadScreenCoroutine replaces only
 * the active screen scene while fading out the old screen. Both disable the EventSystem first, so
 * input is ignored during a transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;
using com.belvaro;
using com.belvaro.gui;

public class UiNavManagerHelper : MonoBehaviour {

	public UiNavManager navManager;
	
    void Start() {
        DontDestroyOnLoad(this);
    }

    void DisableEvents() {
        var eventSystem = FindObjectOfType<EventSystem>();
        if (eventSystem != null) {
            eventSystem.enabled = false;
        } else {
            QualeniaLogger.LogWarning("[UiNavManagerHelper] [DisableEvents] Cannot find EventSystem on the scene");
        }
    }

    void EnableEvents() {
        var eventSystem = FindObjectOfType<EventSystem>();
        if (eventSystem != null) {
            eventSystem.enabled = true;
        }
    }

    /// <summary>
    /// Waits for the end of a frame before each instantiation, spreading creation over frames;
    /// CreatePSGlobals waits only after each kept object.
    /// </summary>
    public IEnumerator CreateGlobals(GameObject[] globals) {
        yield return new WaitForEndOfFrame();
        foreach(GameObject go in globals) {
            Debug.Log("Going to instantiate '" + go.name + "'");
            yield return new WaitForEndOfFrame();
            GameObject o = GameObject.Instantiate(go);
            DontDestroyOnLoad(o);
        }
    }

    public IEnumerator CreatePSGlobals(PlatformSpecificInst[] psGlobals) {
        foreach(PlatformSpecificInst psg in psGlobals) {
            Debug.Log("Going to instantiate '" + psg.gObject.name + "'");
            if (psg.Keep) {
                GameObject go = GameObject.Instantiate(psg.gObject);
                DontDestroyOnLoad(go);
                yield return new WaitForEndOfFrame();
            }
        }
    }
    
    public IEnumerator LoadLevelCoroutine(UiScreen topScreen, string newname) {
        bool isstandalone = navManager.IsStandalone(newname);
        DisableEvents();

        // A screen with its own fade runs it fully before the shared fader starts.
        if (topScreen is ICustomScreenFade) {
            yield return StartCoroutine((topScreen as ICustomScreenFade).CustomFadeOut(isstandalone));
        }

        // fire up the fader (out)
        var fadeoutNext = Instantiate(navManager.fadeOutPrefab);
        IScreenFader fadeout = fadeoutNext.GetComponent<IScreenFader>();
        fadeout.StartFader();
        // Polls each frame until the fade-out fader reports IsFadedOut, so the view is covered
        // before any scene is replaced.
        while (!fadeout.IsFadedOut) {
            yield return 0;
        }
        
       IScreenFader fadein = (Instantiate(navManager.fadeInPrefab)).GetComponent<IScreenFader>();
       // The fade-in fader must survive the single-mode load below, which unloads all current
       // scenes.
       DontDestroyOnLoad((fadein as MonoBehaviour).gameObject);

        AsyncOperation load = SceneManager.LoadSceneAsync(isstandalone ? newname : navManager.backdropLevel);
        if (!load.isDone)
        {
            yield return load;
        }
        
        if (isstandalone)
        {
            // backdropLoaded records whether the backdrop scene is present; ScreenAwake reads it
            // before adding the backdrop.
            navManager.backdropLoaded = false;
        }
        else
        {
            navManager.backdropLoaded = true;
            
            load = SceneManager.LoadSceneAsync(newname, LoadSceneMode.Additive);
            if (!load.isDone)
            {
                yield return load;
            }

            Scene currentScene = SceneManager.GetSceneByName(newname);
            // Made active so that the next LoadScreenCoroutine unloads this screen scene rather
            // than the backdrop.
            SceneManager.SetActiveScene(currentScene);
        }
        fadein.StartFader();
    }

    IEnumerator FadeOutScreen(UiScreen screen)
    {
        if (screen is ICustomScreenFade) {
            yield return StartCoroutine((screen as ICustomScreenFade).CustomFadeOut(false));
        } else if (screen.rootGroup != null)
        {
            screen.rootGroup.interactable = false;
            // interactable is off while blocksRaycasts stays on, so clicks land on the fading
            // screen without activating it or anything beneath it.
            screen.rootGroup.blocksRaycasts = true;
            Tweener tween = DOTween.To(() => screen.rootGroup.alpha, (x) => screen.rootGroup.alpha = x, 0, navManager.fadeOutTime);
            yield return tween.WaitForCompletion();
        } else
        {
            yield return 0;
        }
    }

    public IEnumerator LoadScreenCoroutine(UiScreen oldTopScreen, string newname)
    {
        DisableEvents();
        
        Scene prevScene = SceneManager.GetActiveScene();
        // The unload and the load both start before the fade-out, so loading overlaps the fade.
        SceneManager.UnloadSceneAsync(prevScene);
        AsyncOperation load = SceneManager.LoadSceneAsync(newname, LoadSceneMode.Additive);
        
        if (oldTopScreen != null) {
            yield return FadeOutScreen(oldTopScreen);
            
            if (oldTopScreen != null) {
                Destroy(oldTopScreen.gameObject);
			}
        }

        if (!load.isDone) {
            yield return load;
        }
        
        Scene currentScene = SceneManager.GetSceneByName(newname);
        SceneManager.SetActiveScene(currentScene);

        // Input is restored only once the new screen scene is active.
        EnableEvents();
    }
}
