using System;
using UnityEngine;

/// <summary>
/// Attach this to a GameObject to translate the object by some value.
/// </summary>
public class QualeniaTranslateAnim : QualeniaAnim
{	
	/// <summary>
	/// The target parameter.
	/// </summary>
	public string targetParameter;
	
	/// <summary>
	/// The position to translate.
	/// </summary>
	public Vector3 translateBy;
	
	/// <summary>
	/// How long the transformation takes
	/// </summary>
	public float duration = 0.5f;

	/// <summary>
	/// Animation curve
	/// </summary>
	public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

	public QualeniaTranslateAnim() {
	}

	/// <summary>
	/// Run the animation
	/// </summary>
	public override IQualeniaAnim CreateAnim()
	{
		GameObject target = null;

		if (!string.IsNullOrEmpty(targetParameter)) {
			target = GetObjectParameter(targetParameter);
		}

		if (target == null) {
			target = GetTargetParameter();
		}

		if (target == null) {
			throw new NullReferenceException("Unable to find target");
		}

		return new TranslateAnim(target, translateBy, duration);
	}
}
