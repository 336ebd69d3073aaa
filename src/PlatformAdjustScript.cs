/*
 * Scales the UI drag threshold to the screen size once at startup, then removes itself.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class PlatformAdjustScript : MonoBehaviour
{



    public static void AdjustDragThreshold ()
    {
        // The threshold is one fiftieth of width plus height, e.g. 1920 + 1080 = 3000 gives 60
        // pixels.
        int newDragThreshold = (Screen.width + Screen.height) / 50; // Some hackish way to calculate distance

        if (EventSystem.current != null)
        {
            EventSystem.current.pixelDragThreshold = newDragThreshold;
        }
        else
        {
            Debug.LogWarning("[AdjustDragThreshold] UnityEngine.EventSystems.EventSystem.current is NULL!");
        }
        Debug.Log(String.Format("PixelThreshold w={0} h={1} threshold={2}", Screen.width, Screen.height, newDragThreshold));
    }

    // Use this for initialization
    void Start()
    {
        AdjustDragThreshold();
        // Only this component is destroyed; its GameObject stays.
        Destroy(this);
    }
}
