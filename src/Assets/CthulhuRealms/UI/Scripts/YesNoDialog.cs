/*
 * Sets the message, rewires both buttons for this one question, and shows the dialog; either
 * button later deactivates it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Assets.CthulhuRealms.UI.Scripts
{
    public class YesNoDialog : MonoBehaviour
    {

        public Button YesButton;
        public Button NoButton;
        public TextMeshProUGUI text;

        public void Show(string message, UnityAction yesAction, UnityAction noAction = null)
        {
            // Clearing first stops actions from earlier Show calls firing again; Hide is added
            // before noAction, so it runs first.
            NoButton.onClick.RemoveAllListeners();
            NoButton.onClick.AddListener(Hide);
            if (noAction != null && NoButton != null)
            {
                NoButton.onClick.AddListener(noAction);
            }
            YesButton.onClick.RemoveAllListeners();
            YesButton.onClick.AddListener(yesAction);
            // Yes runs the caller's action before hiding.
            YesButton.onClick.AddListener(Hide);
            text.text = message;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

    }
}
