using UnityEngine;
using com.belvaro;

/// <summary>
/// Attach this to a GameObject to a target starting point or destination.
/// The target destination will move to the target's transform when destroyed.
/// </summary>
public class QualeniaTransformAnim : QualeniaAnim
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
	
	public TransformStruct destStruct;
	
	[Header("Internal")]
	/// <summary>
	/// How much of the animation was played? Used for debug
	/// </summary>
	public float time;
	
	/// <summary>
	/// Where it starts
	/// </summary>
	public TransformStruct startPos;

	public QualeniaTransformAnim() {
	}
	
	public void Awake()
	{
		if (dest == null && transform.childCount > 0)
			dest = transform.GetChild(0);
		if (dest != null)
			destStruct = new TransformStruct(dest);
		if (destroyDest && dest != null) {
			Destroy(dest.gameObject);
			dest = null;
		}
	}
	
	/// <summary>
	/// Set the target of the transform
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
		
		return new TransformAnim(target, destStruct, duration);
	}
}
