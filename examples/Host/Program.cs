// The start: does the engine's part and no more. It reads the settings, makes what the first scenes hold
// (as the editor would have: the scenes themselves are engine assets), runs the frame loop and prints the log.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Host
{
    public static int Main(string[] args)
    {
        // Defaults used when the matching flag is absent.
        int frames = 300;
        string server = "http://127.0.0.1:8080/";
        // Arguments are read as flag and value pairs. An unknown flag is skipped with its value, a
        // final unpaired argument is ignored, and a non-numeric frame count makes int.Parse throw.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
            else if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--data") Application.persistentDataPath = args[i + 1];
        }
        // Boot must come first, because it hooks the scene-loaded handler and loads the boot scene
        // before any frame runs.
        Boot(server);
        Frame.Run(frames);
        // MainSceneUI exists only if MainScene was loaded during those frames; otherwise "(none)"
        // is printed.
        var main = Object.FindObjectOfType<MainSceneUI>();
        Debug.Log("Scene " + SceneManager.GetActiveScene().name + ", version " + (main ? main.versionText.text : "(none)"));
        return 0;
    }

    // The boot scene, and the main scene made when the game loads it.
    public static UiNavManager Boot(string server)
    {
        // The server URL is set before any call object exists.
        ServerWwwCall.ServerUrl = server;

        var nav = new UiNavManager();
        nav.name = "UiNavManager";
        nav.StandaloneLevels = new[] { "MainScene", "battleboard" };
        nav.backdropLevel = "Backdrop";
        nav.fadeInPrefab = Fader("FadeIn", FullScreenFader.StartMode.FadeIn);
        nav.fadeOutPrefab = Fader("FadeOut", FullScreenFader.StartMode.FadeOut);
        // The global objects are inactive templates made by Prefab, so the nav manager holds them
        // as prefabs.
        nav.globals = new[] { Prefab<LoginInfo>("LoginInfo").gameObject };
        var music = Prefab<com.belvaro.MusicManager>("MusicManager");
        music.source = music.gameObject.AddComponent<AudioSource>();
        music.mixer = new UnityEngine.Audio.AudioMixer();
        music.intro = new com.belvaro.MusicInfo { id = "intro", clip = Resources.Load<AudioClip>("intro") };
        music.musicClips = new com.belvaro.MusicInfo[0];
        nav.psGlobals = new[] { new PlatformSpecificInst { gObject = music.gameObject, Keep = true } };

        // The handler is hooked before the first load, and it builds a fresh controller and UI on
        // every load of MainScene.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name != "MainScene") return;
            new GameObject("MainController").AddComponent<MainController>();
            var ui = new GameObject("MainSceneUI");
            // The object stays inactive while its fields are set, so MainSceneUI's Awake and
            // OnEnable run only after navManager and versionText are assigned.
            ui.SetActive(false);
            var main = ui.AddComponent<MainSceneUI>();
            main.navManager = nav;
            main.versionText = new GameObject("versionText").AddComponent<Text>();
            main.versionText.transform.SetParent(ui.transform);
            ui.SetActive(true);
        };

        SceneManager.LoadScene("Boot");
        var boot = new GameObject("AssetLoading");
        // The object is built inactive for the same reason, so AssetLoading starts with its
        // downloader already set.
        boot.SetActive(false);
        boot.AddComponent<AssetLoading>().googlePlayDownloader = boot.AddComponent<GooglePlayDownloader>();
        boot.SetActive(true);
        return nav;
    }

    // The screens that do nothing except fade, as the nav manager's asset holds them.
    private static GameObject Fader(string name, FullScreenFader.StartMode mode)
    {
        var fader = Prefab<FullScreenFader>(name);
        fader.startMode = mode;
        fader.image = fader.gameObject.AddComponent<Image>();
        fader.canvasGroup = fader.gameObject.AddComponent<CanvasGroup>();
        return fader.gameObject;
    }

    private static T Prefab<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        // Inactive, so the template's own Awake and Start never run while it only serves as a
        // prefab.
        go.SetActive(false);
        var component = go.AddComponent<T>();
        Resources.Register(name, go);
        return component;
    }
}
