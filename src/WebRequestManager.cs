/*
 * Queues web requests and retries them until the server answers with Result OK. WwwManager keeps
 * one cached component instance, and Update polls the queue each frame. HandleWww starts, checks
 * and parses each request and passes the parsed JSON to the handler on success. Failed requests
 * are recreated from their generator after a delay that grows with each attempt.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;


public class WwwSubmission
{
	public WWWGenerator	NetworkCall;
	public Action<JObject>	Handler;
	public WWW	www;
	public int	Attempt;
	public float NextStart;
	public void	Restart()
	{
		www.Dispose();
		www = null;
		Attempt++;
		// The delay grows with the square of the attempt count, so the third retry waits 9 seconds
		// past Time.time.
		NextStart = Time.time + Attempt * Attempt;
	}
}

public class WwwManager : MonoBehaviour
{
	private static WwwManager	mMgr;

	public List<WwwSubmission>	mSubmits = new List<WwwSubmission>();

	public void	Submit(WWWGenerator gen, Action<JObject> handler)
	{
		mSubmits.Add(new WwwSubmission { www = gen.CreateWWW(), NetworkCall = gen, Handler = handler });
	}

	public static WwwManager	Find()
	{
		if (mMgr == null)
		{
			// Created on first call and cached; Unity makes a destroyed object compare equal to
			// null, so one would be created again.
			mMgr = new GameObject("WwwManager").AddComponent<WwwManager>();
		}
		return mMgr;
	}

	private bool	HandleWww(WwwSubmission sub)
	{
		if (sub.www == null)
		{
			if (Time.time > sub.NextStart)
			{
				sub.www = sub.NetworkCall.CreateWWW();
			}
			else
			{
				return false;
			}
		}
		if (!sub.www.isDone)
		{
			return false;
		}
		if (sub.www.error != null)
		{
			Debug.Log(string.Format("WwwSubmission {0} error: {1}", sub.www.url, sub.www.error));
			sub.Restart();
			return false;
		}
		try
		{
			var obj = JObject.Parse( sub.www.text);
			// A reply without Result OK, or a body that fails to parse, goes through the catch and
			// is retried.
			if(obj["Result"].ToString() == "OK")
			{
				sub.Handler(obj);
				sub.www.Dispose();
				return true;
			}
			else
			{
				throw new Exception(obj["Message"].ToString());
			}
		}
		catch (Exception e)
		{
			Debug.Log(string.Format("WwwSubmission {0} error: {1}", sub.www.url, e.Message));
			sub.Restart();
			return false;
		}
	}

	public void	Update()
	{
		if (mSubmits.Count == 0)
			return;
		for (int i = 0; i < mSubmits.Count; i++)
		{
			if (HandleWww(mSubmits[i]))
			{
				// At most one finished request is removed per frame; the break avoids skipping the
				// element that shifts into index i.
				mSubmits.RemoveAt(i);
				break;
			}
		}
	}
}
