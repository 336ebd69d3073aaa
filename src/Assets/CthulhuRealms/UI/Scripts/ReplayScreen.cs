/*
 * Shows a finished or running online game's two players, with their avatars and names, and offers
 * a replay or a rematch. Start takes the NetworkGame from the screen arguments and splits its
 * players into the logged-in user and the opponent. Replay asks through a yes/no dialog, and
 * ReplayGame adds the game id and replay mode to the same arguments before pushing the replay
 * screen. StartChallenge sends a challenge to the opponent's displayed name through a server call
 * shown by a progress screen.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace Assets.CthulhuRealms.UI.Scripts
{
    public class ReplayScreen : UiScreen
    {
        /// <summary>
        /// Avatar and name widgets are filled once in Start, and opponentName is later read back as
        /// the challenge target.
        /// </summary>
        public RawImage playerAvatar;
        public RawImage opponentAvatar;
        private NetworkGame game;
        public Text playerName;
        public Text opponentName;
        public GameObject rematchButton;
        public YesNoDialog yesNoDialog;
        public ServerWwwCall startChallengeCall;

        private NetworkGamePlayer player;
        private NetworkGamePlayer opponent;
        public int OnlineVersion = 1;

        // Use this for initialization
        public void Start ()
        {
            if (Args.ContainsKey("netgame"))
            {
                this.game = (NetworkGame) Args["netgame"];
            }

            // The rematch button is visible only when the game has ended; a running game offers
            // replay alone.
            this.rematchButton.SetActive(this.game.IsEnded);
	
            // First throws if no player's name equals the login username, and the opponent lookup
            // likewise needs a second player with a different name.
            this.player = this.game.Players.First(p => p.Name == LoginInfo.Instance.Username);
            this.opponent = this.game.Players.First(p => p.Name != player.Name);

            this.playerAvatar.texture = ArtResources.Instance.LoadAvatar(LoginInfo.Instance.Profile.Avatar);
            this.playerName.text = LoginInfo.Instance.Username;
            this.opponentAvatar.texture = ArtResources.Instance.LoadAvatar(this.opponent.Avatar);
            this.opponentName.text = this.opponent.Name;
        }

        public void StartChallenge()
        {
            Dictionary<string, object> mmData = new Dictionary<string, object>();
            mmData["Version"] = this.OnlineVersion;

            Dictionary<string,object> dict = new Dictionary<string, object>();
            // MmData travels as a JSON string nested in the request dictionary; with OnlineVersion
            // 1 it becomes {"Version":1}.
            dict["MmData"] = JsonConvert.SerializeObject(mmData);
            dict["Opponent"] = this.opponentName.text;

            var www = startChallengeCall.CreateWWW(dict);
        
            WwwJsonScreen.PushScreen(this.navManager, "Online challenge", "Challenging player...", www,
                delegate (WwwJsonScreen screen)
                {
                    // When the WwwJsonScreen callback runs, two screens are popped off the
                    // navigation stack.
                    this.navManager.PopScreen(2);
                
                });
        }

        public void Replay()
        {
            this.yesNoDialog.Show("Full replay or last turn?",
                delegate()
                {
                    this.ReplayGame(true);
                },
                delegate ()
                {
                    this.ReplayGame(false);
                });
            
        }

        public void ReplayGame(bool fullReplay)
        {
            
            // The screen's own Args are reused, so the "netgame" entry is passed along with GameId
            // and FullReplay.
            this.Args["GameId"] = this.game.Id;
            this.Args["FullReplay"] = fullReplay;
            this.navManager.PushScreen("StartServerAsyncGame", this.Args);
        }
    }
}
