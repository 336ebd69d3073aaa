/*
 * Blinks the Image on this object forever, visible for showTime and hidden for hideTime seconds of
 * real, unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;


public class GuiImageBlink : MonoBehaviour {
    Image _image;

    /// <summary>
    /// Real time of the last switch; because it starts at 0, the first hide happens on the first
    /// frame after showTime has passed since startup.
    /// </summary>
    float _timer = 0;
    public float showTime = 0.5f;
    public float hideTime = 0.2f;


    void Awake() {
        if (_image == null) {
            _image = gameObject.GetComponent<Image>();
        }
    }

    // Update is called once per frame
    void Update() {
        if (_image.enabled && (_timer + showTime) < Time.realtimeSinceStartup) {
            _timer = Time.realtimeSinceStartup;
            _image.enabled = false;
        }

        if (!_image.enabled && (_timer + hideTime) < Time.realtimeSinceStartup) {
            _timer = Time.realtimeSinceStartup;
            _image.enabled = true;
        }
    }
}
