/*
 * Copies this object's RectTransform layout (anchors, pivot, anchored position and size delta, but
 * not rotation or scale) onto a target's RectTransform. ApplyArray applies the first anchor in the
 * array whose GameObject name matches, and throws a UnityException when none does.
 */
using UnityEngine;

public class RectTransformAnchor : MonoBehaviour {

	public GameObject target;

	public void Apply() {
		if (target == null) {
			return;
		}

		ApplyTarget (target);
	}

	public void ApplyTarget(GameObject target) {
		if (target == null) {
			return;
		}

		RectTransform source = GetComponent<RectTransform> ();
		RectTransform destination = target.GetComponent<RectTransform> ();

		destination.anchorMin = source.anchorMin;
		destination.anchorMax = source.anchorMax;
		destination.pivot = source.pivot;

		destination.anchoredPosition3D = source.anchoredPosition3D;
		destination.sizeDelta = source.sizeDelta;
	}

	public static void ApplyArray(RectTransformAnchor[] anchors, string anchorName, GameObject target) {
		foreach (RectTransformAnchor anchor in anchors) {
			if (anchor.name == anchorName) {
				anchor.ApplyTarget (target);
				return;
			}
		}

		throw new UnityException ("Unable to find anchor " + anchorName);
	}
}
