/*
 * Groups animation steps and runs them either in order or together as one step. Added steps wait
 * in mAnimQueue, move to mExecQueue when started, and leave it once ended, after their End is
 * called. The group ends when both lists are empty. Sequential mode starts the next step only
 * after the running one ends. Parallel mode starts all steps at Start, or, with a positive delay,
 * starts one more each time the delay elapses.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeqAnim : IQualeniaAnim
{

	public enum Mode
	{
		Sequential,
		Parallel
	}
	private Mode mMode;
	private List<IQualeniaAnim> mAnimQueue = new List<IQualeniaAnim>();
	private List<IQualeniaAnim> mExecQueue = new List<IQualeniaAnim>();
	public float delay;
	private float mStartTime;

	public SeqAnim(Mode mode = Mode.Parallel, float d = 0)
	{
		mMode = mode;
		delay = d;
	}

	public void Add(IQualeniaAnim anim)
	{
		mAnimQueue.Add(anim);
	}

	void StartAnim(int idx)
	{
		IQualeniaAnim anim = mAnimQueue[idx];
		mExecQueue.Add(anim);
		mAnimQueue.RemoveAt(idx);

		anim.Start();
	}

	public void Start()
	{
		mStartTime = Time.time;
		// An empty group ends at once, since IsEnded then sees both lists empty.
		if (mAnimQueue.Count == 0) return;

		if (mMode == Mode.Parallel && delay <= 0)
		{
			for(int i = 0; i < mAnimQueue.Count; i ++)
			{
				mAnimQueue[i].Start();
			}
			mExecQueue.AddRange(mAnimQueue);
			mAnimQueue.Clear();
		}
		else
		{
			StartAnim(0);
		}
	}
	static bool CheckEnd(IQualeniaAnim x)
	{
		if (!x.IsEnded) return false;
		x.End();
		return true;
	}

	public void Tick()
	{
		if (mMode == Mode.Sequential && mExecQueue.Count == 0 && mAnimQueue.Count > 0)
		{
			StartAnim(0);
		}
		else if (mMode == Mode.Parallel && mAnimQueue.Count > 0 && Time.time - mStartTime > delay)
		{
			StartAnim(0);
			mStartTime = Time.time;
		}
		for (int i = 0; i < mExecQueue.Count; i ++)
		{
			mExecQueue[i].Tick();
		}
		// Ended steps get their End call as they are removed, and each one is ticked at least once
		// before that.
		mExecQueue.RemoveAll(CheckEnd);
	}

	public bool IsEnded
	{
		get { return mAnimQueue.Count == 0 && mExecQueue.Count == 0; }
	}

	public void End()
	{

	}

	public void CreateDebug(GameObject o)
	{
		QualeniaSeqAnim sa = o.AddComponent<QualeniaSeqAnim>();
		o.name = mMode + " " + delay;
		sa.animMode = mMode;
		sa.delay = delay;

		foreach (IQualeniaAnim anim in mAnimQueue)
		{
			GameObject ao = new GameObject();
			ao.transform.parent = o.transform;
			anim.CreateDebug(ao);
		}
	}
}
