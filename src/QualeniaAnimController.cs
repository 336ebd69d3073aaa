/*
 * Plays animation steps one at a time, and also defines a step that builds its real animation only
 * when started. Add starts a step at once when idle and otherwise queues it. Update ticks the
 * running step, then pulls from the queue until one stays running. An exception from a step's
 * Start, Tick or IsEnded drops that step with a warning so the queue keeps moving. With debugAnim
 * set, each added step gets a child debug GameObject that is destroyed when the step ends.
 */
using com.belvaro;
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

public class QualeniaAnimController : MonoBehaviour
{
	private List<IQualeniaAnim> mAnimQueue = new List<IQualeniaAnim>();
	private IQualeniaAnim mExecutingAnim = null;

	public bool IsPrimary = true;
	private Dictionary<IQualeniaAnim, GameObject> mDebugObjects = new Dictionary<IQualeniaAnim, GameObject>();
	public bool debugAnim;

	private com.belvaro.QualeniaLog mLog = QualeniaLogger.GetLog("anim");

	public static QualeniaAnimController Primary
	{
		get
		{
			// First throws InvalidOperationException when no controller in the scene has IsPrimary
			// set.
			return UnityEngine.Object.FindObjectsOfType<QualeniaAnimController>().First(a => a.IsPrimary);
		}
	}

	public bool Executing
	{
		get
		{
			return mExecutingAnim != null;
		}
	}

	void StartExecutingAnim()
	{
		if (debugAnim)
			mLog.Log("StartExecutingAnim {0}", mExecutingAnim);
		try
		{
			mExecutingAnim.Start();
		}
		catch (Exception ex)
		{
			mExecutingAnim = null;
			mLog.LogWarning("animation failed to start");
			mLog.LogException(ex);
		}
		// Ticking right after Start lets an instantly ending step, such as a callback, finish
		// within this same call.
		if (mExecutingAnim != null)
		{
			TickAnim();
		}
	}

	void TickAnim()
	{
		try
		{
			mExecutingAnim.Tick();

			if (mExecutingAnim.IsEnded)
			{
				if (debugAnim)
				{
					mLog.Log("AnimEnded {0}", mExecutingAnim);
					GameObject debugObj;
					if (mDebugObjects.TryGetValue(mExecutingAnim, out debugObj))
					{
						Destroy(debugObj);
					}
				}
				mExecutingAnim.End();
				mExecutingAnim = null;
			}
		}
		catch (Exception ex)
		{
			mExecutingAnim = null;
			mLog.LogWarning("TickAnim() failed");
			mLog.LogException(ex);
		}
	}

	void Update()
	{
		if (mExecutingAnim != null)
		{
			TickAnim();
		}
		// This loop can start several steps in one frame when each one ends on its first tick.
		while (mExecutingAnim == null && mAnimQueue.Count > 0)
		{
			mExecutingAnim = mAnimQueue[0];
			mAnimQueue.RemoveAt(0);
			StartExecutingAnim();
		}
	}

	public void Add(IQualeniaAnim anim)
	{
		if (debugAnim)
		{
			mLog.Log("Adding Animation: {0}", anim.ToString());
			GameObject obj = new GameObject();
			anim.CreateDebug(obj);
			obj.transform.parent = gameObject.transform;
			mDebugObjects[anim] = obj;
		}
		if (mAnimQueue.Count == 0 && mExecutingAnim == null)
		{
			mExecutingAnim = anim;
			StartExecutingAnim();
		}
		else
		{
			mAnimQueue.Add(anim);
		}
	}

	public bool IsAnimating
	{
		get
		{
			return mAnimQueue.Count > 0 || mExecutingAnim != null;
		}
	}
}

public class ExecAnim : IQualeniaAnim
{
	private IQualeniaAnim mInnerAnim;
	private Func<IQualeniaAnim> animFunc;

	public ExecAnim(Func<IQualeniaAnim> animFunc)
	{
		this.animFunc = animFunc;
	}

	public void Start()
	{
		// The inner animation is created only when this step starts, not when it is queued.
		mInnerAnim = animFunc();
		mInnerAnim.Start();
	}

	public void Tick()
	{
		mInnerAnim.Tick();
	}

	public void End()
	{
		mInnerAnim.End();
	}

	public void CreateDebug(GameObject o)
	{
		if (mInnerAnim != null)
			mInnerAnim.CreateDebug(o);
	}

	public bool IsEnded
	{
		get
		{
			return mInnerAnim.IsEnded;
		}
	}
}
