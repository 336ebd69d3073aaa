/*
 * Spins this UI element about its Z axis at rotatePerSecond degrees per second of scaled time;
 * direction multiplies the speed, so -1 reverses it.
 */
using UnityEngine;


public class GuiImageRotator : MonoBehaviour {

    RectTransform _rectTransform;
    public float rotatePerSecond = 50.0f;
    public float direction = 1.0f;
    
	// Update is called once per frame
	void Update () {
        if (_rectTransform == null)
        {
            _rectTransform = gameObject.GetComponent<RectTransform>();
        }
        _rectTransform.Rotate(new Vector3(0, 0, Time.deltaTime * rotatePerSecond * direction));
	
	}
}
