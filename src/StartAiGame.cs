using CthulhuRealmsCore;

public class StartAiGame : StartGameBase
{
    public GamePlayerInfo playerInfo;
    public GamePlayerInfo aiPlayerInfo;
    public ScriptableAI AiPlayer;
    public bool enableTimer;
    public IGameState gameState;

    public override IGameController StartGame()
    {
        // Without aiPlayerInfo the opponent is named after its AI level, which is also the save key.
        var aiInfo = this.aiPlayerInfo ?? new GamePlayerInfo(this.AiPlayer.AiLevel, "Goon", 50);
        var state = this.gameState ?? new GameState();
        var rules = new AiGameRules(this.gameView, new Dealer(state), state, new[] { this.playerInfo, aiInfo }, this.AiPlayer)
        {
            GameStateRepository = new GameStateRepository(true)
        };
        return new GameController(rules);
    }
}
