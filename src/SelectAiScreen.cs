/*
 * Starts a game against an easy or hard computer opponent, or resumes one saved for that
 * difficulty. StartEasy and StartHard record the difficulty and load the save stored under that
 * name, starting a new game at once when none exists and toggling Activer otherwise. StartGame and
 * ResumeGame both build a StartAiGame from the recorded difficulty and push the battle board with
 * it, so one of the two start methods must run first.
 */
using UnityEngine;
using System.Collections;
using CthulhuRealmsCore;
using UnityEngine.UI;

public class SelectAiScreen : UiScreen
{
    public GameObjectActiver Activer;
    public Toggle enableTimerCheckbox;

    private string AiLevel;

    /// <summary>
    /// The repository is created once per screen, and saves are keyed by the AiLevel string,
    /// "EasyAI" or "HardAI".
    /// </summary>
    private IGameStateRepository repository = new GameStateRepository(true);
    private IGameState savedGame;

    public void StartEasy()
    {
        this.AiLevel = "EasyAI";
        this.savedGame = this.repository.Load(this.AiLevel);
        if (this.savedGame == null)
        {
            this.StartGame();
            return;
        }
        
        // A save exists, so no game starts here; savedGame keeps it for ResumeGame.
        this.Activer.Toggle();
    }

    public void StartGame()
    {
        Hashtable hashTable = new Hashtable ();
        StartAiGame game = new StartAiGame();
        // The battle board receives its setup under the "start" key; the AiLevel string names both
        // the opponent and its ScriptableAI script.
        hashTable ["start"] = game;

        game.playerInfo = new GamePlayerInfo("Player", "Follower",50);
        game.aiPlayerInfo = new GamePlayerInfo(AiLevel, "Goon",50);
        game.AiPlayer = new ScriptableAI(AiLevel);
        game.enableTimer = this.enableTimerCheckbox.isOn;

        this.navManager.PushScreen("battleboard",hashTable);
    }

    public void ResumeGame()
    {
        Hashtable hashTable = new Hashtable ();
        StartAiGame game = new StartAiGame();
        hashTable ["start"] = game;

        game.playerInfo = new GamePlayerInfo("Player", "Follower",50);
        game.aiPlayerInfo = new GamePlayerInfo(AiLevel, "Goon",50);
        game.AiPlayer = new ScriptableAI(AiLevel);
        // A non-null gameState carries the saved game into the battle board, where StartGame
        // leaves it unset.
        game.gameState = this.savedGame;
        
        this.navManager.PushScreen("battleboard", hashTable);
    }

    public void StartHard()
    {
        this.AiLevel = "HardAI";
        this.savedGame = this.repository.Load(this.AiLevel);
        if (this.savedGame == null)
        {
            this.StartGame();
            return;
        }
        this.Activer.Toggle();
    }
}
