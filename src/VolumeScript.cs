/*
 * Restores the saved AudioListener volume at Start, defaulting to 1, and writes each slider change
 * to PlayerPrefs under prefKey with an immediate save.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeScript : MonoBehaviour
{
    public Slider volumeSlider;
    public string prefKey = "AudioListener.volume";

    public void Start()
    {
        AudioListener.volume = PlayerPrefs.GetFloat(prefKey, 1f);
        if (volumeSlider != null) {
            volumeSlider.value = AudioListener.volume;            
        } else {
            // With no slider, the stored volume is still applied, and the object is destroyed
            // after 10 seconds.
            Destroy(gameObject, 10);
        }
    }

    public void OnVolumeSliderChange(float f) {
        AudioListener.volume = f;
        PlayerPrefs.SetFloat(prefKey, f);
        PlayerPrefs.Save();
    }

}
