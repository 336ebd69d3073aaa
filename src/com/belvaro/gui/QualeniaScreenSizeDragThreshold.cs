/*
 * Sets the pixel drag threshold of the EventSystem on the same object to a fraction of the screen
 * size, so a drag needs a similar relative distance at any resolution.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace com.belvaro.gui {
    public class QualeniaScreenSizeDragThreshold : MonoBehaviour {
        public float ScreenPct = 0.02f;

        void Awake() {
            var eventSystemComponent = gameObject.GetComponent<EventSystem>();
            if (eventSystemComponent != null)
            {
                float userScreenSize = (Screen.width + Screen.height) / 2f;
                // Example: 1920×1080 averages to 1500, and 1500 × 0.02 gives 30 pixels; the cast
                // truncates any fraction.
                float dragDist = userScreenSize * ScreenPct;
                eventSystemComponent.pixelDragThreshold = (int)dragDist;
            }
        }

    }
}
