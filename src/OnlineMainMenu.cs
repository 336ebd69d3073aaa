/*
 * The screen's list of network games is refreshed from the GamesDataManager in a coroutine, the
 * list control is filled, and a picked entry is turned into a pushed screen: challenge, replay or
 * live game. Challenges are sent as a posted WWW call whose progress a WwwJsonScreen shows.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The online hub: refreshes the player's games and challenges through the GamesDataManager, shows
/// them in the scroll list and opens the one picked; sends challenges by player name.
/// </summary>
public class OnlineMainMenu : UiScreen
{
    public GamesDataManager gamesData;
    public GuiScrollList gameList;
    public ServerWwwCall startChallengeCall;
    public int OnlineVersion = 1;

    /// <summary>
    /// Posted with each list-games call.
    /// </summary>
    public Dictionary<string, object> purchaseData = new Dictionary<string, object>();

    public void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        StartCoroutine(RefreshRoutine());
    }

    private IEnumerator RefreshRoutine()
    {
        gamesData.Refresh();
        // The refresh is polled once per frame until the manager clears its Refreshing flag.
        while (gamesData.Refreshing)
        {
            yield return null;
        }

        // The list is replaced only after the refresh has finished, so it never shows a
        // half-loaded set.
        gameList.SetUnderlying(gamesData.Games.Cast<object>().ToArray());

        // Coming back from a finished game opens the next one that waits for this player.
        if (GetBoolArg("NextGame"))
        {
            // The argument is removed before opening, so a later refresh does not jump into a game
            // again.
            Args.Remove("NextGame");
            var next = gamesData.Games.FirstOrDefault(g => g.NeedAction);
            if (next != null)
            {
                OpenGame(next);
            }
        }
    }

    public void SetGameButton(object game, GameObject o)
    {
        o.GetComponent<OnlineGameButton>().SetGame(game as NetworkGameBase);
    }

    public void SelectGame(GameObject obj)
    {
        // viewObjects holds only the visible slots, so the scroll offset is added: with
        // scrollIndex 5, the third slot (index 2) opens item 7.
        int slot = System.Array.IndexOf(gameList.mainView.viewObjects, obj);
        OpenGame((NetworkGameBase) gameList.underlyingList[gameList.scrollIndex + slot]);
    }

    public void OpenGame(NetworkGameBase game)
    {
        var challenge = game as ChallengeInfo;
        if (challenge != null)
        {
            // A challenge in any other status opens nothing.
            if (challenge.Status == NetworkGameStatus.Challengee)
            {
                navManager.PushScreen("ChallengeScreen", new Hashtable { { "challenge", challenge } });
            }
            return;
        }

        // Every entry that is not a ChallengeInfo must be a NetworkGame, or this cast throws.
        var netgame = (NetworkGame) game;
        if (netgame.IsEnded)
        {
            navManager.PushScreen("ReplayScreen", new Hashtable { { "netgame", netgame } });
        }
        else
        {
            navManager.PushScreen("StartServerAsyncGame", new Hashtable { { "GameId", netgame.Id } });
        }
    }

    public void StartChallenge(string opponent)
    {
        var mmData = new Dictionary<string, object>();
        mmData["Version"] = OnlineVersion;

        var dict = new Dictionary<string, object>();
        // The matchmaking data goes as a JSON string inside the posted fields, for example
        // {"Version":1}.
        dict["MmData"] = JsonConvert.SerializeObject(mmData);
        dict["Opponent"] = opponent;

        var www = startChallengeCall.CreateWWW(dict);
        WwwJsonScreen.PushScreen(navManager, "Online challenge", "Challenging player...", www,
            screen =>
            {
                // The completion callback pops one screen off the navigation stack.
                screen.navManager.PopScreen();
            });
    }
}
