/*
 * Moves a target's local position by a fixed offset over a duration, shaping progress with a curve
 * that defaults to linear.
 */
using UnityEngine;
using com.belvaro;

/// <summary>
/// Translate the target to another spot
/// </summary>
public class TranslateAnim : IQualeniaAnim
{
	public GameObject target;
	public Vector3 translate;
	public AnimationCurve curve;
	public float duration;

	float mStartTime;
	Vector3 mStartPos;
	Vector3 mEndPos;
	
	public TranslateAnim (GameObject target, Vector3 dest, float t, AnimationCurve curve = null)
	{
		// Duration must be positive because Tick divides by it and has no zero case.
		if (t <= 0)
			throw new UnityException ("time = " + t);
		this.target = target;
		this.translate = dest;
		duration = t;
		this.curve = curve ?? AnimationCurve.Linear(0, 0, 1, 1);
	}
		
	public void Start()
	{
		mStartTime = Time.time;
		mStartPos = target.transform.localPosition;
		// The end point is fixed at Start, so the offset applies from wherever the target is at
		// that moment.
		mEndPos = mStartPos + translate;
	}
	
	public void Tick()
	{
		float ratio = Mathf.Min(1, (Time.time - mStartTime) / duration);
		var evalCurve = this.curve.Evaluate (ratio);
		var result = Vector3.Lerp(mStartPos, mEndPos, evalCurve);
		target.transform.localPosition = result;
	}
	
	public bool IsEnded
	{
		get
		{
			return Time.time >= (mStartTime + duration);
		}
	}
	
	public void End()
	{
	}
	
	public void CreateDebug(GameObject o)
	{
		var debugObj = o.AddComponent<QualeniaTranslateAnim> ();
		debugObj.translateBy = translate;
		debugObj.duration = duration;
	}
}
