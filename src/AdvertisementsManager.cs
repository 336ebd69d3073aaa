/*
 * Downloads an XML ad list, fetches each ad's image, then shows the ads one after another in a
 * loop, fading each into a RawImage. Start launches GetConfig, which parses the list through
 * GetAds and drops any ad whose image fails to download. CycleAds starts only if at least one ad
 * is left. CycleAds sets CurrentAd while an ad is visible, and OpenUrl reads it to open that ad's
 * link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class AdvertisementsManager : MonoBehaviour 
{
	public string configUrl;
	public FadeInOutAlpha fader;
	public RawImage adImage;

	private Advertisement CurrentAd { get; set; }

	private List<Advertisement> ads;
 
	public bool addTimestamp;

	public void Start()
	{
		StartCoroutine(GetConfig());
	}

	private IEnumerator GetConfig()
	{
		if (addTimestamp)
		{
			// Appends the current tick count as a query value, so each run asks for a distinct URL
			// rather than a cached copy.
			configUrl += string.Format("?t={0}", DateTime.Now.Ticks);
		}

		using (var configRequest = new WWW(configUrl))
		{
			yield return configRequest;

			if (configRequest.error != null)
			{
				// Throwing here ends the coroutine, so no images are fetched and no ads are shown.
				throw new Exception("Error downloading ad config:" + configRequest.error);
			}
            
			ads = GetAds(configRequest.text);
		}

		if (ads == null)
		{
			yield break;
		}

		// Loops over a copy so that failed ads can be removed from the list without breaking the
		// enumeration.
		foreach (var ad in ads.ToList())
		{
			using (var imageFetcher = new WWW(ad.Image))
			{
				yield return imageFetcher;

				if (imageFetcher.error != null)
				{
					Debug.LogWarning("Error downloading ad image:" + imageFetcher.error);
					ads.Remove(ad);
					continue;
				}

				if (imageFetcher.texture == null)
				{
					ads.Remove(ad);
					continue;
				}

				ad.ImageTexture = imageFetcher.texture;
			}
		}

		// An empty list would make CycleAds loop forever without yielding, so cycling begins only
		// when at least one image loaded.
		if (ads.Any())
		{
			StartCoroutine(CycleAds());
		}
	}

	public void OpenUrl()
	{
		if (CurrentAd == null) return;
		Application.OpenURL(CurrentAd.Url);
	}

	private IEnumerator CycleAds()
	{
		while (true)
		{
			foreach (var advertisement in ads)
			{
				if (advertisement.ImageTexture == null)
				{
					continue;
				}

				adImage.texture = advertisement.ImageTexture;
				CurrentAd = advertisement;
				fader.FadeIn();
				yield return new WaitForSeconds(5);
				fader.FadeOut();
				// Waits out the fade plus one second, so each ad takes 5 + fadeTime + 1 seconds;
				// with a fadeTime of 1 that is 7 seconds.
				yield return new WaitForSeconds(fader.fadeTime + 1);
			}
		}
	}

	private List<Advertisement> GetAds(string xml)
	{
		var xmlser = new XmlSerializer(typeof(AdvertisementsContainer));
		var reader = new StringReader(xml);
		// DTDs are ignored and no resolver is set, so entity references in the config do not
		// trigger any extra fetches.
		var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
		object ret;
		using (var xmlReader = XmlReader.Create(reader, settings))
		{
			ret = xmlser.Deserialize(xmlReader);
		}
		AdvertisementsContainer adc = (AdvertisementsContainer)ret;
        
		reader.Dispose();
		return adc.Advertisements;
	}

	private IEnumerator ShowAd(Advertisement advertisement)
	{
		this.adImage.texture = advertisement.ImageTexture;
		fader.FadeIn();
		yield return new WaitForSeconds(3);
		fader.FadeOut();
	}
}

/// <summary>
/// Expected XML has a Data root holding repeated Advertisement elements, each with Image and Url
/// children.
/// </summary>
[XmlRoot("Data")]
public class AdvertisementsContainer
{
	[XmlElement("Advertisement")]
	public List<Advertisement> Advertisements;
}

[XmlRoot("Advertisement")]
public class Advertisement
{
	[XmlElement("Image")]
	public string Image { get; set; }

	[XmlElement("Url")]
	public string Url { get; set; }

	/// <summary>
	/// Filled at runtime from the downloaded image and never read from or written to XML.
	/// </summary>
	[XmlIgnore]
	public Texture ImageTexture { get; set; }
}
