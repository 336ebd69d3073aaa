using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using com.belvaro;

/// <summary>
/// Shuffles the target around a base position
/// </summary>
public class ShuffleAnim : IQualeniaAnim
{
	public GameObject target;
	public TransformStruct basePosition;
	public float duration;

	float mStartTime;
	TransformStruct mStartPos;
	private TransformStruct _shuffleDestination;
	
	/// <summary>
	/// Reparent the game object during animation
	/// </summary>
	public Transform reparent;
	
	QualeniaShuffleAnim debugAnim;
	
	/// <summary>
	/// Shake this
	/// </summary>
	/// <param name="target">GameObject target.</param>
	/// <param name="dest">Base location.</param>
	/// <param name="t">Duration.</param>
	/// <param name="baseMaxDelta">Max delta to apply to the destination before beginning.</param>
	/// <param name="shuffleMaxDelta">Max delta for shuffling.</param>
	public ShuffleAnim(GameObject target, TransformStruct dest, float t, Vector3 baseMaxDelta, Vector3 shuffleMaxDelta)
	{
		if (t < 0)
			throw new UnityException ("time = " + t);
		if (target == null)
			throw new ArgumentNullException ("target");
		this.target = target;
		basePosition = dest.CloneByJson();
		basePosition.position += new Vector3(UnityEngine.Random.Range(baseMaxDelta.x * -1, baseMaxDelta.x), UnityEngine.Random.Range(baseMaxDelta.y * -1f, baseMaxDelta.y), UnityEngine.Random.Range(baseMaxDelta.z * -1f, baseMaxDelta.z));
		duration = t;
		_shuffleDestination = basePosition.CloneByJson();
		_shuffleDestination.position += new Vector3(UnityEngine.Random.Range(shuffleMaxDelta.x * -1, shuffleMaxDelta.x), UnityEngine.Random.Range(shuffleMaxDelta.y * -1f, shuffleMaxDelta.y), UnityEngine.Random.Range(shuffleMaxDelta.z * -1f, shuffleMaxDelta.z));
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
		if (duration == 0) {
			basePosition.SetTransform(target.transform);
			mStartPos = new TransformStruct(target.transform);
			_shuffleDestination = basePosition;
		} else {
			basePosition.SetTransform(target.transform);
			
			mStartTime = Time.time;
			mStartPos = new TransformStruct(target.transform);
			if (reparent != null)
				target.transform.parent = reparent;
			
			if (debugAnim != null) {
				debugAnim.startPos = mStartPos;
			}
		}
		RecordDestination(target, _shuffleDestination);
	}
	
	public void Tick()
	{
		if (duration == 0)
			return;
		
		float ratio = Mathf.Min(1, (Time.time - mStartTime) / duration);
		if (debugAnim != null) {
			debugAnim.time = ratio;
		}
		var result = TransformStruct.Lerp(mStartPos, _shuffleDestination, ratio);
		result.SetTransform(target.transform);
	}
	
	public bool IsEnded
	{
		get
		{
			if(duration == 0)
				return true;

			if (Time.time >= (mStartTime + duration))
			{
				if (_shuffleDestination.position != basePosition.position)
				{
					// Shuffle again!
					mStartTime = Time.time;
					mStartPos = _shuffleDestination.CloneByJson();
					_shuffleDestination = basePosition;
					RecordDestination(target, _shuffleDestination);
				}
			}

			return Time.time >= (mStartTime + duration);
		}
	}
	
	public void End()
	{
	}
	
	public bool IsAtDestination () {
		return mStartPos.IsAt (basePosition);
	}
	
	public void CreateDebug(GameObject o)
	{
		var debugObj = o.AddComponent<QualeniaShuffleAnim> ();
		debugObj.target = target;
		debugObj.duration = duration;
		debugObj.destroyDest = false;
		GameObject dest = new GameObject();
		dest.name = basePosition.position.ToString();
		basePosition.SetTransform(dest.transform);
		dest.transform.parent = o.transform;
		debugObj.dest = dest.transform;
		o.name = "Transform " + target.name + " to " + basePosition.position;
		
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


/// <summary>
/// Attach this to a GameObject to a target starting point or destination.
/// The target destination will move to the target's transform when destroyed.
/// </summary>
public class QualeniaShuffleAnim : QualeniaAnim
{
	/// <summary>
	/// The transform doing the moving.
	/// If null, an empty child game object is created
	/// </summary>
	public Transform dest;
	
	/// <summary>
	/// The target object to set the dest into
	/// </summary>
	public GameObject target;
	
	/// <summary>
	/// The target parameter.
	/// </summary>
	public string targetParameter;
	
	/// <summary>
	/// How long the transformation takes
	/// </summary>
	public float duration = 0.5f;
	
	/// <summary>
	/// Destroy the dest transform game object on play?
	/// </summary>
	public bool destroyDest = true;
	
	public TransformStruct basePositionStruct;
	
	[Header("Internal")]
	/// <summary>
	/// How much of the animation was played? Used for debug
	/// </summary>
	public float time;
	
	/// <summary>
	/// Where it starts
	/// </summary>
	public TransformStruct startPos;
	
	public Vector3 baseMaxDelta;
	public Vector3 shuffleMaxDelta;
	
	public QualeniaShuffleAnim() {
	}
	
	public void Awake()
	{
		if (dest == null && transform.childCount > 0)
			dest = transform.GetChild(0);
		if (dest != null)
			basePositionStruct = new TransformStruct(dest);
		if (destroyDest && dest != null) {
			Destroy(dest.gameObject);
			dest = null;
		}
	}
	
	/// <summary>
	/// Set the target of the shuffling
	/// </summary>
	/// <param name="t">T.</param>
	public void SetTarget(GameObject t)
	{
		target = t;
	}
	
	/// <summary>
	/// Run the animation
	/// </summary>
	public override IQualeniaAnim CreateAnim()
	{
		if (!string.IsNullOrEmpty(targetParameter)) {
			target = GetObjectParameter(targetParameter);
		}
		
		return new ShuffleAnim(target, basePositionStruct, duration, baseMaxDelta, shuffleMaxDelta);
	}
}
