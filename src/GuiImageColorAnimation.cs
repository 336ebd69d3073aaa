/*
 * Cycles the Image on this object between two colours forever, tweening to inColor over
 * inColorTime, then to outColor over outColorTime.
 */
using UnityEngine;

using DG.Tweening;

using UnityEngine.UI;

public class GuiImageColorAnimation : MonoBehaviour
{
	Image _image;

	public Color inColor;
	public Color outColor;

	public float inColorTime = 0.25f;
	public float outColorTime = 0.2f;

	void Awake()
	{
		if (_image == null)
		{
			_image = gameObject.GetComponent<Image>();
		}
	}

	// Use this for initialization
	void Start()
	{
		StartColorAnimation();
	}

	void StartColorAnimation()
	{
		Sequence animationSequence = DOTween.Sequence();
		animationSequence.Append(_image.DOColor(inColor, inColorTime));
		animationSequence.Append(_image.DOColor(outColor, outColorTime));
		// The completion callback builds the next identical sequence, so the cycle repeats for as
		// long as the tweens run.
		animationSequence.AppendCallback(StartColorAnimation);
	}


}
