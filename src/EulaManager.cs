/*
 * Shows the EULA text and lets the continue button be pressed only while the agreement box is
 * ticked.
 */
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class EulaManager:MonoBehaviour
{
    public Text eulaText;
    public Toggle checkBox;
    public Button continueButton;
    private string _eulaText = null;
    public EulaManager()
    {
    }

    private void OnEnable()
    {
        // The text asset named "EULA" is loaded on the first enable and kept for later ones.
        if ( string.IsNullOrEmpty(_eulaText) ) 
        {
            _eulaText = Resources.Load<TextAsset>("EULA").ToString();
            eulaText.text = _eulaText;
        }
        // Each enable starts unticked, so agreement has to be given again.
        checkBox.isOn = false;
        OnCheckboxClicked();
    }
    public void OnCheckboxClicked()
    {
        continueButton.interactable = checkBox.isOn;
        // The button's CanvasGroup dims it to 0.6 alpha while it cannot be pressed.
        if (continueButton.interactable)
        {
            continueButton.GetComponent<CanvasGroup>().alpha = 1;
        }
        else
        {
            continueButton.GetComponent<CanvasGroup>().alpha = 0.6f;
        }

    }
}
