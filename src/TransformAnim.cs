/*
 * Moves a target from its current transform to a TransformStruct destination by interpolating over
 * time, driven through Start, Tick and IsEnded. Start captures the starting transform and records
 * the destination on any ITransformDestination component, so other code can read where the object
 * is heading before it arrives. A zero duration snaps the target to the destination at Start.
 * BeginCoroutine runs the same move as a standalone coroutine.
 */
using System;
using System.Collections;
using UnityEngine;
using com.belvaro;

/// <summary>
/// Transform the target to a new destination
/// </summary>
public class TransformAnim : IQualeniaAnim
{
	public GameObject target;
	public TransformStruct destination;
	public float duration;

	float mStartTime;
	TransformStruct mStartPos;
	
	/// <summary>
	/// Reparent the game object during animation
	/// </summary>
	public Transform reparent;
	
	QualeniaTransformAnim debugAnim;
	
	public TransformAnim (GameObject target, TransformStruct dest, float t)
	{
		if (t < 0)
			throw new UnityException ("time = " + t);
		if (target == null)
			throw new ArgumentNullException ("target");
		this.target = target;
		destination = dest;
		duration = t;
	}
	
	public static void RecordDestination(GameObject obj, TransformStruct dest)
	{
		ITransformDestination fi = obj.GetComponent<ITransformDestination> ();
		if (fi != null) {
			fi.Destination = dest;
		}
	}
	
	public static TransformStruct GetDestination(GameObject obj)
	{
		ITransformDestination fi = obj.GetComponent<ITransformDestination>();
		if (fi != null)
			return fi.Destination;
		return new TransformStruct(obj.transform);
	}
	
	public void Start()
	{
		// With zero duration Tick and IsEnded both treat the move as finished, so nothing ever
		// divides by zero.
		if (duration == 0) {
			mStartPos = new TransformStruct(target.transform);
			destination.SetTransform(target.transform);
		} else {
			mStartTime = Time.time;
			mStartPos = new TransformStruct(target.transform);
			if (reparent != null)
				target.transform.parent = reparent;
			
			if (debugAnim != null) {
				debugAnim.startPos = mStartPos;
			}
		}
		RecordDestination(target, destination);
	}
	
	public void Tick()
	{
		if (duration == 0)
			return;
		
		// Progress is capped at 1; for example 0.75 seconds into a 0.5 second move gives 1, so the
		// target rests exactly on the destination.
		float ratio = Mathf.Min(1, (Time.time - mStartTime) / duration);
		if (debugAnim != null) {
			debugAnim.time = ratio;
		}
		var result = TransformStruct.Lerp(mStartPos, destination, ratio);
		result.SetTransform(target.transform);
	}
	
	public bool IsEnded
	{
		get
		{
			if(duration == 0)
				return true;
			return Time.time >= (mStartTime + duration);
		}
	}
	
	public void End()
	{
	}
	
	public bool IsAtDestination () {
		return mStartPos.IsAt (destination);
	}
	
	/// <summary>
	/// The child placed at the destination shows the move in the scene, and clearing destroyDest
	/// keeps that child alive through Awake.
	/// </summary>
	public void CreateDebug(GameObject o)
	{
		var debugObj = o.AddComponent<QualeniaTransformAnim>();
		debugObj.target = target;
		debugObj.duration = duration;
		debugObj.destroyDest = false;
		GameObject dest = new GameObject();
		dest.name = destination.position.ToString();
		destination.SetTransform(dest.transform);
		dest.transform.parent = o.transform;
		debugObj.dest = dest.transform;
		o.name = "Transform " + target.name + " to " + destination.position;
		
		debugAnim = debugObj;
	}

	public static IEnumerator BeginCoroutine(GameObject tgt, TransformStruct dest, float timing) {
		float startTime = Time.time;
		TransformStruct startPos = new TransformStruct(tgt.transform);

		if (startPos.IsAt(dest)) {
			dest.SetTransform(tgt.transform);
			yield break;
		}

		while (true) {
			// This ratio is not capped; once it reaches 1 the destination is applied exactly and
			// the coroutine stops.
			float ratio = ((Time.time - startTime)/timing);

			if (ratio >= 1) {
				dest.SetTransform(tgt.transform);
				yield break;
			}

			TransformStruct current = TransformStruct.Lerp(startPos, dest, ratio);
			current.SetTransform(tgt.transform);
			yield return 0;
		}
	}
}
