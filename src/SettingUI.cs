/*
 * Settings screen with three panels, only one shown at a time, and music and sound-effect toggles
 * mirrored into MusicManager.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using CthulhuRealmsCore;
using com.belvaro;

public class SettingUI : UiScreen
{
    public GameObject generalPanel;
    public GameObject graphicsPanel;
    public GameObject notificationsPanel;

    public Toggle music;
    public Toggle sfx;

    PrefBool musicSetting;
    PrefBool sfxSetting;

    public AudioMixer mixer;

	void Start()
	{
		ShowGeneral();
		// Each toggle first takes the manager's current value, and then the matching Changed
		// handler writes that same value back.
		music.isOn = MusicManager.Instance.MusicOn;
		MusicChanged();
		sfx.isOn = MusicManager.Instance.SfxOn;
		SfxChanged();
	}

    public void MusicChanged()
    {
        MusicManager.Instance.MusicOn = music.isOn;
    }

    public void SfxChanged()
    {
        MusicManager.Instance.SfxOn = sfx.isOn;
	}
    public void ShowGeneral()
    {
        HideAll();
        generalPanel.SetActive(true);
    }

    public void ShowGraphics()
    {
        HideAll();
        graphicsPanel.SetActive(true);
    }

    public void ShowNotifications()
    {
        HideAll();
        notificationsPanel.SetActive(true);
    }

    /// <summary>
    /// Every Show method calls this first, so only the panel it then enables stays active.
    /// </summary>
    void HideAll()
    {
        generalPanel.SetActive(false);
        graphicsPanel.SetActive(false);
        notificationsPanel.SetActive(false);
    }
}
