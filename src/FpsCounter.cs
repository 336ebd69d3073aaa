/*
 * Shows the frame rate in a text field, averaging the per-frame rate over printEvery frames before
 * each refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsCounter : MonoBehaviour {
    public Text text;
    public int printEvery = 30;

    [System.NonSerialized]
    private float fpsHistory = 0;
    [System.NonSerialized]
    private int counter = 0;

    void Update() {
        float fps = 1.0f / Time.deltaTime;
        fpsHistory += fps;
        counter++;

        if (counter >= printEvery) {
            // Example: 30 frames at deltaTime 1/60 sum to 1800, which gives an average of 60. The
            // result is truncated to an int.
            int fpsAvg = (int)(fpsHistory / counter);
            text.text = fpsAvg + " fps";
            fpsHistory = 0;
            counter = 0;
        }
    }
}
