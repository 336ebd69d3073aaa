/*
 * Fetches a notification registration id from the server once, when none is stored, and keeps it
 * in a preference.
 */
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class NotifyRegistrationManager : MonoBehaviour
{
    public ServerWwwCall networkCall;

    private PrefString mRegId = new PrefString("NotifyRegistrationManager.RegistrationId", true);

    public string RegistrationId
    {
        get { return mRegId.StringValue; }
    }

	// Use this for initialization
	void Start ()
	{
	    if (string.IsNullOrEmpty(RegistrationId))
	    {
	        WwwManager.Find().Submit
	            (networkCall.Generate(" "),
	            w =>
	            {
	                // Stored and flushed at once so later launches skip the request.
	                var regid = w["RegistrationId"].ToString();
                    Debug.Log("RegistrationId:" + regid);
	                mRegId.StringValue = regid;
                    PlayerPrefs.Save();
	            });
	    }
	}
}
