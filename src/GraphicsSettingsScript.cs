/*
 * Puts the project's quality level names into a picker at Start, preselects the current level and
 * syncs the fullscreen toggle to the screen state.
 */
using UnityEngine;
using UnityEngine.UI;
using qualenia.uxml;

public class GraphicsSettingsScript : MonoBehaviour
{
    public Toggle fullScreenToggle;
    public SelectScrollBox resolutionScroller;
    public SelectScrollBox qualityScroller;

    public void Start()
    {
        fullScreenToggle.isOn = Screen.fullScreen;
        foreach (var name in QualitySettings.names) {
            qualityScroller.AddItem(name);
        }
        qualityScroller.SelectItem(QualitySettings.GetQualityLevel(), true);
    }

    public void Apply() {
        // Names were added in level order, so the selected index is the level number.
        QualitySettings.SetQualityLevel(qualityScroller.SelectedIndex, true);
    }
}
