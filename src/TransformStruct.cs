/*
 * Holds world position and rotation, plus local scale, captured from a transform. The value can be
 * blended, offset, applied back or tweened with DOTween. IsAt compares two instances within a
 * tolerance on each axis.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class TransformStruct
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 localScale;

	public TransformStruct() { }

	public TransformStruct(Transform t)
	{
		position = t.position;
		rotation = t.rotation;
		localScale = t.localScale;
	}

	public static TransformStruct Lerp(TransformStruct a, TransformStruct b, float t)
	{
		return new TransformStruct
		{
			position = Vector3.Lerp(a.position, b.position, t),
			rotation = Quaternion.Lerp(a.rotation, b.rotation, t),
			localScale = Vector3.Lerp(a.localScale, b.localScale, t)
		};
	}

	public TransformStruct Translate(Vector3 d)
	{
		return new TransformStruct
		{
			position = position + d,
			rotation = rotation,
			localScale = localScale
		};
	}

	public void SetTransform(Transform t)
	{
		t.position = position;
		// A NaN rotation is skipped, leaving the transform's current world rotation untouched.
		if (!float.IsNaN(rotation.x))
		{
			t.rotation = rotation;
		}
		t.localScale = localScale;
	}

	public Tween Tween(Transform t, float timing)
	{
		Sequence seq = DOTween.Sequence();
		seq.Insert(0, t.DOMove(position, timing));
		// All three tweens start at time 0 and share the duration, so they run in parallel.
		seq.Insert(0, t.DORotate(rotation.eulerAngles, timing));
		seq.Insert(0, t.DOScale(localScale, timing));
		return seq;
	}

	public override string ToString()
	{
		return string.Format("[pos:{0} rot:{1} scale:{2}", position, rotation, localScale);
	}

	public bool IsAt(TransformStruct dest, float delta = 0.01f)
	{
		// Position, scale and Euler rotation must each be within delta on every axis. With the
		// default 0.01, an x of 1.005 against 1.0 passes, while 1.02 fails.
		return IsApprox(position, dest.position, delta) && IsApprox(localScale, dest.localScale, delta) && IsApprox(rotation.eulerAngles, dest.rotation.eulerAngles, delta);
	}

	private bool IsApprox(Vector3 v1, Vector3 v2, float delta)
	{
		return IsApprox(v1.x, v2.x, delta) && IsApprox(v1.y, v2.y, delta) && IsApprox(v1.z, v2.z, delta);
	}

	private bool IsApprox(float v1, float v2, float delta)
	{
		return Mathf.Abs(v1 - v2) <= delta;
	}
}
