/*
 * A ScriptableObject of small helper actions that can be wired to events without a scene instance:
 * play a clip at the main camera's position, log a message, quit, enable a script, or switch a
 * GameObject on or off.
 */
using UnityEngine;
using com.belvaro;


public class GlobalClick : ScriptableObject
{
    public void PlayClip(AudioClip clip)
    {
        AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position); 
    }

    public void DebugLog(string msg)
    {
        QualeniaLogger.Log(msg);
    }

    public void EnableScript(MonoBehaviour b)
    {
        b.enabled = true;
    }

    public void QuitApplication()
    {
        Application.Quit();
    }

    public void EnableObject(GameObject o)
    {
        o.SetActive(true);
    }

    public void DisableObject(GameObject o)
    {
        o.SetActive(false);
    }
}
