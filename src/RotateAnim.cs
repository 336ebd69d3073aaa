/*
 * Turns a target's local rotation from its value at Start to a destination over a fixed time.
 * Start must come first, since it records the start time and rotation. Each Tick blends by the
 * elapsed fraction.
 */
using UnityEngine;

public class RotateAnim : IQualeniaAnim
{
	public GameObject target;
	public Quaternion destination;
	public float duration;

	private float mStartTime;
	private Quaternion mStartRotation;

	public RotateAnim(GameObject target, Quaternion dest, float t)
	{
		if (t <= 0)
			throw new UnityException("time = " + t);
		this.target = target;
		this.destination = dest;
		this.duration = t;
	}
	public void Start()
	{
		this.mStartTime = Time.time;
		this.mStartRotation = target.transform.localRotation;
	}
	public void Tick()
	{
		float t = Mathf.Min(1, (Time.time - mStartTime) / duration);
		// With a 1 second duration, half a second in gives t 0.5 (a rotation halfway between).
		// From one second on, t stays 1 and the destination is held.
		Quaternion rotation = Quaternion.Lerp(mStartRotation, destination, t);
		target.transform.localRotation = rotation;
	}

	public bool IsEnded
	{
		get { return Time.time >= mStartTime + duration; }
	}

	public void End()
	{

	}

	public void CreateDebug(GameObject o)
	{
		QualeniaRotateAnim a = o.AddComponent<QualeniaRotateAnim>();
		a.targetRotation = destination.eulerAngles;
		a.duration = duration;
		a.target = target;
	}

}
