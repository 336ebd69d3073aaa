/*
 * Waits for the WWW request held in www, then destroys its own GameObject and swaps in
 * OnlineMainMenu whether the request failed or not. Only on success does it store the device's
 * unique identifier and mark the device checked.
 */
using UnityEngine;
using System.Collections;

public class WwwDeviceRegister : MonoBehaviour
{
    public UiNavManager nav;
    public WWW www;

    public void StartWebRequest()
    {
        Debug.Log("Start called");
        StartCoroutine(WwwWait(www));
    }

    public IEnumerator WwwWait (WWW www)
    {
        Debug.Log("hitting url");
        // Polls once per frame until the request completes.
        while (!www.isDone)
        {
            yield return null;
        }

        if (www.error != null)
        {
            Debug.Log("Error : " + www.error);
            // Destroy takes effect at the end of the frame, so the navigation call on the next
            // line still runs.
            Destroy(gameObject);
            nav.PopAndPushScreen("OnlineMainMenu", new System.Collections.Hashtable(), 1);
        }
        else
        {
            Debug.Log("Success" + www.text);
            DeviceInfo.Instance.DeviceID = SystemInfo.deviceUniqueIdentifier;
            DeviceInfo.Instance.isDeviceChecked = true;
            Destroy(gameObject);
            nav.PopAndPushScreen("OnlineMainMenu", new System.Collections.Hashtable(), 1);
        }
    }
}
