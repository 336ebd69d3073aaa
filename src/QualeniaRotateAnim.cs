/*
 * An inspector component that builds a timed local rotation toward fixed Euler angles, taking its
 * target from a named parameter when one is given.
 */
using UnityEngine;

public class QualeniaRotateAnim : QualeniaAnim
{
	public GameObject target;
	public string targetParameter;
	public Vector3 targetRotation;
	public float duration = 0.5f;

	public void SetTarget(GameObject t)
	{
		target = t;
	}

	public override IQualeniaAnim CreateAnim()
	{
		if (!string.IsNullOrEmpty(targetParameter))
		{
			target = GetObjectParameter(targetParameter);
		}
		return new RotateAnim(target, Quaternion.Euler(targetRotation), duration);
	}
}
