/*
 * Sends a challenge to a player named by in-game name: Start prefills the input with the last
 * challenged name, and SendChallengeRequest checks for a name, hides the list, stores the name in
 * PlayerPrefs and passes it to the online main menu.
 */
namespace Assets.CthulhuRealms.Network {
    using UnityEngine;
    using UnityEngine.UI;

    public class ChallengeManager : MonoBehaviour
    {
        public Text userName;
        public StatusText userMessage;
        public GameObjectActiver activer;
        public OnlineMainMenu mainMenu;
        public InputField userInputField;

        void Start()
        {
            if (userInputField != null)
            {
                userInputField.text = PlayerPrefs.GetString("lastChallenger", string.Empty);
            }
        }

        public void SendChallengeRequest()
        {
            // An empty name shows a prompt and stops before anything is hidden or saved.
            if (string.IsNullOrEmpty(userName.text))
            {
                userMessage.BracketText("Please enter player's in-game name.", () => { });
                return;
            }

            activer.SetListActive(false);
            PlayerPrefs.SetString("lastChallenger", userName.text);
            
            mainMenu.StartChallenge(userName.text);
        }
    }
}
