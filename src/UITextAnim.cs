/*
 * Moves a text object toward a local transform destination over time and destroys it when the step
 * ends. Start enables its TextMeshProUGUI and can reparent the target. It also stores the
 * destination on any ITransformLocalDestination component, which GetDestination then returns in
 * place of the current transform. A zero duration snaps to the destination at Start and ends at
 * once. When debug objects are created, the UITextAnimation component mirrors the start pose and
 * progress.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class UITextAnim : IQualeniaAnim
{
	public GameObject target;
	public TransformLocalStruct destination;
	public float duration;

	private float mStartTime;
	private TransformLocalStruct mStartPos;
	public Transform reparent;
	private UITextAnimation debugAnim;

	public UITextAnim(GameObject target, TransformLocalStruct dest, float t)
	{
		// Unlike the other timed steps, zero is allowed here and handled as an instant move.
		if (t < 0)
			throw new UnityException("time = " + t);
		if (target == null)
			throw new ArgumentNullException("target");
		this.target = target;
		this.destination = dest;
		this.duration = t;
	}

	public static void RecordDestination(GameObject obj, TransformLocalStruct dest)
	{
		ITransformLocalDestination i = obj.GetComponent<ITransformLocalDestination>();
		if (i != null)
		{
			i.Destination = dest;
		}
	}

	public static TransformLocalStruct GetDestination(GameObject obj)
	{
		ITransformLocalDestination i = obj.GetComponent<ITransformLocalDestination>();
		if (i != null)
		{
			return i.Destination;
		}
		// Without the component, the object's current local transform stands in as its
		// destination.
		return new TransformLocalStruct(obj.transform);
	}

	public void Start()
	{
		target.GetComponent<TMPro.TextMeshProUGUI>().enabled = true;
		if (duration == 0)
		{
			destination.SetTransform(target.transform);
		}
		else
		{
			this.mStartTime = Time.time;
			// The start pose is read before reparenting, so local values taken under the old
			// parent are blended under the new one.
			this.mStartPos = new TransformLocalStruct(target.transform);
			if (reparent != null)
			{
				target.transform.parent = reparent;
			}
			if (debugAnim != null)
			{
				debugAnim.startPos = mStartPos;
			}
		}

		RecordDestination(target, destination);
	}

	public void Tick()
	{
		if (duration == 0)
			return;

		float t = Mathf.Min(1, (Time.time - mStartTime) / duration);
		if (debugAnim != null)
		{
			debugAnim.time = t;
		}
		TransformLocalStruct pos = TransformLocalStruct.Lerp(mStartPos, destination, t);
		pos.SetTransform(target.transform);
	}

	public bool IsEnded
	{
		get
		{
			if (duration == 0)
				return true;
			return Time.time >= mStartTime + duration;
		}
	}

	public void End()
	{
		// Ending destroys the target itself, so the text object is gone once the step completes.
		UnityEngine.Object.Destroy(target);
	}

	public void CreateDebug(GameObject o)
	{
		UITextAnimation a = o.AddComponent<UITextAnimation>();
		a.target = target;
		a.duration = duration;
		a.destroyDest = false;

		GameObject endObj = new GameObject();
		endObj.name = destination.localPosition.ToString();
		destination.SetTransform(endObj.transform);
		endObj.transform.parent = o.transform;
		a.dest = endObj.transform;
		o.name = "Transform " + target.name + " to " + destination.localPosition;

		debugAnim = a;
	}
}
