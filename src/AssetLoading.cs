/*
 * Waits for the Google Play download to finish, then loads the scene named in NextScene.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using com.belvaro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;


public class AssetLoading : MonoBehaviour
{
    public GooglePlayDownloader googlePlayDownloader;
    public string NextScene = "MainScene";

    public IEnumerator Start()
    {
        QualeniaLogger.Log("LoadAssetsScript Start");

        // Records whether a download was still running at start. If it was, one more frame passes
        // after it completes before the scene loads.
        var waitAfterDownload = !googlePlayDownloader.IsComplete;
        while (!googlePlayDownloader.IsComplete)
        {
            yield return null;
        }

        if (waitAfterDownload)
        {
            yield return null;
        }
        
        QualeniaLogger.Log("LoadAssetsScript -> " + NextScene + ".");
        SceneManager.LoadScene(NextScene);
    }
}
