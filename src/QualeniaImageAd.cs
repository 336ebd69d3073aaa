/*
 * Shows an image ad on a button. The button starts fully transparent; ShowAd builds a
 * centre-pivoted sprite from the ad's whole texture and uses DOTween to fade the colour to white.
 * HideAd tweens the colour back to clear over adFadeTime.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class QualeniaImageAd : MonoBehaviour {

    public Image adButton;
    public float adFadeTime = 0.5f;

	void Start () 
	{
		adButton.color = Color.clear;
	}

	Sprite CreateSprite(Texture2D tex)
	{
		Rect rec = new Rect();
		rec.x = 0;
		rec.y = 0;
		rec.width = tex.width;
		rec.height = tex.height;
		return Sprite.Create(tex, rec, new Vector2 (0.5f, 0.5f));
	}

	public void ShowAd(AdData ad)
	{
		adButton.sprite = CreateSprite(ad.image);
		DOTween.To(() => adButton.color, x => adButton.color = x, Color.white, adFadeTime).Play();
	}

	public void HideAd()
	{
		DOTween.To(() => adButton.color, x => adButton.color = x, Color.clear, adFadeTime);
	}
}
