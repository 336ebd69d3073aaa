/*
 * Captures a transform's local position, rotation and scale as a value that can be blended,
 * offset, applied back or tweened with DOTween. Lerp and Translate return new instances and leave
 * their inputs unchanged.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class TransformLocalStruct
{
	public Vector3 localPosition;
	public Quaternion localRotation;
	public Vector3 localScale;

	public TransformLocalStruct() { }

	public TransformLocalStruct(Transform t)
	{
		localPosition = t.localPosition;
		localRotation = t.localRotation;
		localScale = t.localScale;
	}

	public static TransformLocalStruct Lerp(TransformLocalStruct a, TransformLocalStruct b, float t)
	{
		// When b's rotation is all zero, as in a default-constructed instance, t is kept just
		// below 1 so the blend never resolves to a pure all-zero quaternion.
		if (t == 1 &&
			b.localRotation.x == 0 &&
			b.localRotation.y == 0 &&
			b.localRotation.z == 0 &&
			b.localRotation.w == 0)
		{
			t = 0.999999f;
		}
		return new TransformLocalStruct
		{
			localPosition = Vector3.Lerp(a.localPosition, b.localPosition, t),
			localRotation = Quaternion.Lerp(a.localRotation, b.localRotation, t),
			localScale = Vector3.Lerp(a.localScale, b.localScale, t)
		};
	}

	public TransformLocalStruct Translate(Vector3 d)
	{
		return new TransformLocalStruct
		{
			localPosition = localPosition + d,
			localRotation = localRotation,
			localScale = localScale
		};
	}

	public void SetTransform(Transform t)
	{
		t.localPosition = localPosition;
		// A NaN rotation is skipped, leaving the transform's current rotation in place.
		if (!float.IsNaN(localRotation.x))
		{
			t.localRotation = localRotation;
		}
		t.localScale = localScale;
	}

	public Tween Tween(Transform t, float timing)
	{

		Sequence seq = DOTween.Sequence();
		seq.Insert(0, t.DOLocalMove(localPosition, timing));
		// All three tweens are inserted at time 0, so they run together for the same duration.
		// Rotation is tweened through its Euler angles.
		seq.Insert(0, t.DOLocalRotate(localRotation.eulerAngles, timing));
		seq.Insert(0, t.DOScale(localScale, timing));
		return seq;
	}

	public override string ToString()
	{
		return string.Format("[pos:{0} rot:{1} scale:{2}", localPosition, localRotation, localScale);
	}
}
