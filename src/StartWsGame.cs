/*
 * Matchmaking screen for a websocket game. Start either connects straight to a game passed in as
 * "wsgame", or starts the matcher. The matcher starts at once if the online warning was
 * acknowledged earlier in PlayerPrefs, otherwise after the popup is closed or ten seconds pass.
 * While waiting, Update shows elapsed and estimated time, and a self-rescheduling Invoke chain
 * rotates status phrases and cancels after six minutes. GameRecieved connects to the found game,
 * and StartGame waits for the nav manager to unlock before swapping in the battleboard with the
 * same connector.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using com.belvaro;
using CthulhuRealmsCore;

using UnityEngine;
using UnityEngine.UI;

public class StartWsGame : UiScreen
{
    public HTTPMatcherConnect matcherConnector;
    public WsGameConnect gameConnector;
    public Button cancelButton;
    public Text statusText;
    public Text elapsedTimeText;
    public Text estimatedTimeText;
    public GameObject warningPopup;
    public GameObject actIndicator;

    /// <summary>
    /// Phrase pools. Used indices of the common and rare pools are tracked so each phrase appears
    /// once per cycle before the pool is reset.
    /// </summary>
    public string[] commonConnectionPhrases;
    public string[] rareConnectionPhrases;
    public string[] superRareConnectionPhrases;
    private List<int> _usedPrasesCommon;
    private List<int> _usedPrasesRare;
    private int _totalPhrasesUsed;

    /// <summary>
    /// Set by OnConnected and cleared by OnDisconnect; Update only reveals the cancel button while
    /// this is false.
    /// </summary>
    private bool _connected = false;

    private float _startMathingTime;
    private float _lastRefreshTime;
    private bool _clientsStarted;
    private WsGameItem _gameItem;

    void Start()
    {
        // realtimeSinceStartup is used for all timing here, so the waits and displayed times are
        // not affected by Time.timeScale.
        _startMathingTime = Time.realtimeSinceStartup;

        cancelButton.gameObject.SetActive(false);

        // With a game already supplied, the warning, the matcher and the phrase rotation are all
        // skipped.
        if (Args.ContainsKey("wsgame"))
        {
            this.GameRecieved(Args["wsgame"] as WsGameItem);
            return;
        }

        if (PlayerPrefs.HasKey("PlayOnlineWarningShowed") && PlayerPrefs.GetInt("PlayOnlineWarningShowed") == 1)
        {
            StartClients();
        }
        else
        {
            ShowWarningMessage();
            _clientsStarted = false;
        }

        // These lists are created after StartClients; the first phrase update is delayed by
        // Invoke, so they exist before it runs.
        _usedPrasesCommon = new List<int>();
        _usedPrasesRare = new List<int>();
        _totalPhrasesUsed = 0;
    }

    private void StartClients()
    {
        // Both the warning's ten-second Invoke and CloseWarningMessage call this, so whichever
        // comes second does nothing.
        if(_clientsStarted)
        {
            return;
        }
        _clientsStarted = true;

        this.matcherConnector.Connect();
        // Random.Range with ints excludes the maximum, so the first phrase comes after 5, 6 or 7
        // seconds.
        Invoke("UpdateConnectionPhrase", UnityEngine.Random.Range(5, 8));
    }

    public void GameRecieved(WsGameItem game)
    {
        _gameItem = game;

        this.statusText.text = "Game is found!\nLoading...";

        this.gameConnector.Connect(game);
    }

    public void StartGame(string initialMoves)
    {
        Debug.Log("[StartWsGame] [StartGame] initialMoves = " + initialMoves);
        StartWsOnlineGame startMessage = new StartWsOnlineGame(_gameItem, initialMoves);
        StartCoroutine(PushBattleboard(startMessage));
    }

    // On a reconnect the game's history can come while this screen is still being shown, when the nav takes no screen
    private IEnumerator PushBattleboard(StartWsOnlineGame startMessage)
    {
        while (this.navManager.IsLocked())
        {
            yield return null;
        }

        // The same gameConnector is handed to the battleboard along with the start message.
        this.navManager.PopAndPushScreen("battleboard", new Hashtable
        {
            { "start", startMessage },
            { "gameConnector", this.gameConnector }
        }, 1);
    }

    public void OnConnected()
    {
        _connected = true;

        this.statusText.text = "Connected!";
        this.cancelButton.gameObject.SetActive(false);
    }

    public void OnDisconnect()
    {
        _connected = false;
    }

    public void OnStopTrying()
    {
        // The screen is left two seconds later through GoBack.
        Invoke("GoBack", 2f);
    }

    private void GoBack()
    {
        this.navManager.PopScreen();
    }

    public void CancelConnect()
    {
        // The cancel is only honoured when the matcher allows it; otherwise nothing happens.
        if(matcherConnector.CanCancel())
        {
            this.navManager.PopScreen();
        }
    }

    private void ShowWarningMessage()
    {
        warningPopup.SetActive(true);
        // The matcher starts after ten seconds even if the popup is never closed.
        Invoke("StartClients", 10f);
    }

    public void CloseWarningMessage()
    {
        StartClients();

        warningPopup.SetActive(false);
        // The flag is only stored on an explicit close, so a timeout alone shows the warning again
        // next time.
        PlayerPrefs.SetInt("PlayOnlineWarningShowed", 1);
    }

    public void EnableActIndicator()
    {
        actIndicator.SetActive(true);
    }

    public void DisableActIndicator()
    {
        actIndicator.SetActive(false);
    }

    void Update()
    {
        // The labels refresh at most about every 0.35 seconds rather than every frame.
        if (_lastRefreshTime + 0.35f < Time.realtimeSinceStartup)
        {
            _lastRefreshTime = Time.realtimeSinceStartup;

            // The cancel button appears ten seconds after the screen starts while no connection
            // exists; OnConnected hides it.
            if (_startMathingTime + 10f < Time.realtimeSinceStartup && !_connected)
            {
                cancelButton.gameObject.SetActive(true);
            }

            var elapsedTimeInSeconds = Time.realtimeSinceStartup - _startMathingTime;
            elapsedTimeText.text = this.GetTimeInFormat(elapsedTimeInSeconds);

            // The estimate is only written once the matcher reports a positive value; until then
            // the text keeps whatever it had.
            if (matcherConnector.estimatedTime > 0)
            {
                estimatedTimeText.text = this.GetTimeInFormat(matcherConnector.estimatedTime);
            }
        }
    }

    private string GetTimeInFormat(float totalSeconds)
    {
        // For 125.7 seconds, minutes is 2 and seconds is 125 − 120 = 5, which gives "02:05".
        int minutes = Mathf.FloorToInt(totalSeconds / 60F);
        int seconds = (int)totalSeconds - minutes * 60;

        string minutesStr = minutes < 10 ? "0" + minutes : minutes.ToString();
        string secondsStr = seconds < 10 ? "0" + seconds : seconds.ToString();

        return String.Format("{0}:{1}", minutesStr, secondsStr);
    }

    private void UpdateConnectionPhrase()
    {
        // Returning without rescheduling ends the Invoke chain once cancelling is no longer
        // possible or a game has arrived.
        if(!matcherConnector.CanCancel() || _gameItem != null)
        {
            return;
        }

        // 60 × 6 = 360 seconds of matching before giving up.
        if(Time.realtimeSinceStartup - _startMathingTime > 60f * 6)
        { 
            CancelConnect();
            return;
        }

        // Common phrases are shown until the pool runs dry. Then the common pool is reset, and
        // Range(0,10) > 5 (6 to 9, four chances in ten) picks a rare phrase instead of restarting
        // the common ones.
        string phrase = this.GetNextCommonPhrase();
        if (string.IsNullOrEmpty(phrase))
        {
            _usedPrasesCommon = new List<int>();
            if (UnityEngine.Random.Range(0, 10) > 5)
            {
                phrase = this.GetNextRarePhrase();
                // Range(1,10000) yields 1 to 9999, so this super-rare override fires on one value
                // out of 9999.
                if(UnityEngine.Random.Range(1, 10000) == 7777)
                {
                    phrase = this.superRareConnectionPhrases[UnityEngine.Random.Range(0, this.superRareConnectionPhrases.Length)];
                }
                if (string.IsNullOrEmpty(phrase))
                {
                    // If the rare pool is also used up, it is reset and drawn from again.
                    _usedPrasesRare = new List<int>();
                    phrase = this.GetNextRarePhrase();
                }
            }
            else
            {
                phrase = this.GetNextCommonPhrase();
            }
        }

        _totalPhrasesUsed++;

        this.statusText.text = phrase;
        // The next change comes after 7, 8 or 9 seconds.
        Invoke("UpdateConnectionPhrase", UnityEngine.Random.Range(7, 10));
    }

    private string GetNextCommonPhrase()
    {
        int index = this.GetUnusedIndexFromArray(commonConnectionPhrases, this._usedPrasesCommon);
        if (index < 0)
        {
            return String.Empty;
        }
        _usedPrasesCommon.Add(index);
        return commonConnectionPhrases[index];
    }

    private string GetNextRarePhrase()
    {
        int index = this.GetUnusedIndexFromArray(rareConnectionPhrases, this._usedPrasesRare);
        if (index < 0)
        {
            return String.Empty;
        }
        _usedPrasesRare.Add(index);
        return rareConnectionPhrases[index];
    }

    /// <summary>
    /// Draws random indices up to 100 times and returns the first unused one. It returns -1 when
    /// all indices are used or the array is empty, and also if all 100 draws land on used indices.
    /// </summary>
    private int GetUnusedIndexFromArray(String[] strings, List<int> usedIdxs)
    {
        if (strings.Length == usedIdxs.Count)
        {
            return -1;
        }

        for (int i = 0; i < 100; i++)
        {
            int index = UnityEngine.Random.Range(0, strings.Length);
            if (!usedIdxs.Contains(index))
            {
                return index;
            }
        }

        return -1;
    }
}
