/*
 * Shows an incoming online challenge, with the player's own avatar, name and level beside the
 * opponent's, and lets the player accept or reject it. Each answer posts the challenge id through
 * its own server call and shows a WwwJsonScreen while waiting for the reply.
 */
using System.Collections.Generic;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Assets.CthulhuRealms.UI.Scripts
{
    public class ChallengeScreen:UiScreen
    {
        public RawImage playerAvatar;
        public RawImage opponentAvatar;

        private ChallengeInfo challenge = null;
        public Text playerName;
        public Text opponentName;
        public Text playerLevel;
        public Text opponentLevel;

        public ServerWwwCall acceptChallengeCall;
        public ServerWwwCall rejectChallengeCall;
        /// <summary>
        /// Expects Args to hold a ChallengeInfo under "challenge"; the opponent's avatar, name and
        /// level are all read from it.
        /// </summary>
        public void Start()
        {
            if (Args.ContainsKey("challenge"))
            {
                challenge = (ChallengeInfo)Args["challenge"];
            }

            playerAvatar.texture = ArtResources.Instance.LoadAvatar(LoginInfo.Instance.Profile.Avatar);
            playerName.text = LoginInfo.Instance.Username;
            playerLevel.text = string.Format("Level {0}", LoginInfo.Instance.Profile.AsyncStats.Level.Level);
            
            opponentAvatar.texture = ArtResources.Instance.LoadAvatar(challenge.Opponent.Avatar);
            opponentName.text = challenge.Opponent.Name;
            opponentLevel.text =  string.Format("Level {0}", challenge.Opponent.UserData.Level.Level);
           
        }

        public void AcceptChallenge()
        {
            // Both answers send only the challenge id; which call is used decides accept or
            // reject.
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["ChallengeId"] = challenge.Id;

            var www = acceptChallengeCall.CreateWWW(data);
            WwwJsonScreen.PushScreen(navManager, "Online challenge", "Accepting challenge...", www, (screen) =>
            {
                // The count of 2 covers the progress screen pushed here and this challenge screen
                // beneath it.
                navManager.PopScreen(2);
            });

        }

        public void RejectChallenge()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["ChallengeId"] = challenge.Id;

            var www = rejectChallengeCall.CreateWWW(data);
            // Same flow as AcceptChallenge, through the reject call.
            WwwJsonScreen.PushScreen(navManager, "Online challenge", "Rejecting challenge...", www, (screen) =>
            {
                navManager.PopScreen(2);
            });

        }

    }
}
