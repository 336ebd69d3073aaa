/*
 * A RawImage that crops its texture by adjusting uvRect each time its RectTransform changes size,
 * centring the visible part on whichever axis is cropped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageAspectFill : RawImage
{
	private void ResizeToFit()
	{
		if (texture == null)
		{
			return;
		}

		float rectWidth = rectTransform.rect.width;
		float rectHeight = rectTransform.rect.height;

		if (rectWidth < 0 || rectHeight < 0)
		{
			return;
		}

		float rectAspect = rectWidth / rectHeight;
		float textureAspect = (float)texture.width / texture.height;

		// Above 1 the texture is relatively wider: a ratio of 2 gives a uvWidth of 0.5 starting
		// at x 0.25. Below 1, a ratio of 0.5 gives (0, 0.25, 1, 0.5), the middle half vertically.
		float aspectRatio = textureAspect / rectAspect;

		if (aspectRatio > 1)
		{
			float uvWidth = 1.0f / aspectRatio;
			uvRect = new Rect((1.0f - uvWidth) / 2.0f, 0.0f, uvWidth, 1.0f);
		}
		else
		{
			uvRect = new Rect(0.0f, (1.0f - aspectRatio) / 2.0f, 1.0f, aspectRatio);
		}
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();

		// Runs only on size changes, so swapping the texture does not re-crop until the rect
		// resizes.
		ResizeToFit();
	}
}
