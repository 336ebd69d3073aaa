/*
 * Posts a form body to a ServerWwwCall endpoint and retries on error with growing delays. Submit
 * stores the form and resets the try count. Update watches the request, and on error schedules
 * Resubmit after mTry squared seconds, so 1, 4, then 9 seconds.
 */
using UnityEngine;

public class SubmitWww : MonoBehaviour
{
	private WWWForm mSubmitForm;
	private WWW www;

	public ServerWwwCall call;

	private int mTry;

	public void Submit(WWWForm form)
	{
		this.mSubmitForm = form;
		this.mTry = 0;

		this.Resubmit();
	}

	void Resubmit()
	{
		if (www != null)
		{
			www.Dispose();
		}
		var gen = call.Generate();
		// The form's bytes become the body; the form's own headers are not used.
		gen.data = this.mSubmitForm.data;
		www = gen.CreateWWW();
		Debug.Log("Submitting " + www.url);
	}

	public void Update()
	{
		if (this.www == null)
		{
			return;
		}
		if (this.www.isDone)
		{
			if (this.www.error != null)
			{
				Debug.LogError(string.Format("Error submitting {0}: {1}", www.url, this.www.error));
				this.mTry++;
				www.Dispose();
				www = null;
				this.Invoke("Resubmit", this.mTry * this.mTry);
			} else
			{
				Debug.Log("Submitted " + www.url);
				this.www.Dispose();
				this.www = null;
				this.mSubmitForm = null;
			}
		}
	}
}
