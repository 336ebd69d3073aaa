/*
 * Screen for a local two-player game on one device. On start it loads any saved pass-and-play game
 * and restores the last player names. It shows the resume controls only when a save exists.
 * Starting a game stores the names and opens the battle board with a fresh game, while resuming
 * passes the saved state instead.
 */
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class PassAndPlay : UiScreen
{
    public InputField p1;
    public InputField p2;
    public GameObjectActiver Activer;

    IGameState savedGame;
    readonly IGameStateRepository repository = new GameStateRepository(true);

    public void StartBattleBoard()
    {
        var p1str = p1.text;
        var p2str = p2.text;

        // Saved so that Start can fill in the same names next time.
        PlayerPrefs.SetString("Player1", p1str);
        PlayerPrefs.SetString("Player2", p2str);

        // Player one plays as "Follower" and player two as "Goon".
        StartPassAndPlayGame start = new StartPassAndPlayGame()
        {
            players = new[]
            {
                new GamePlayerInfo(p1str,"Follower",50),
                new GamePlayerInfo(p2str,"Goon",50)
            }
        };
        navManager.PushScreen("battleboard", new System.Collections.Hashtable() { { "start", start } });
        
    }

    /// <summary>
    /// savedGame comes from Start, so this assumes Start has already run on this screen.
    /// </summary>
    public void ResumeGame()
    {
        StartPassAndPlayGame start = new StartPassAndPlayGame
        {
            GameState = savedGame
        };
        navManager.PushScreen("battleboard", new System.Collections.Hashtable() { { "start", start } });
    }

    public void Start()
    {
        // Null when no saved game exists.
        savedGame = repository.Load("PassAndPlay");

        // Defaults to "Player1" and "Player2" when no names were stored.
        p1.text = PlayerPrefs.GetString("Player1", "Player1");
        p2.text = PlayerPrefs.GetString("Player2", "Player2");

        // Shows the resume controls only when a saved game was found.
        Activer.SetListActive(savedGame != null);
    }
}
