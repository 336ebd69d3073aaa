/*
 * A pass-and-play controller is built for the given players. It continues GameState when one is
 * set and starts a fresh state otherwise, and it saves through a secure GameStateRepository.
 */
using CthulhuRealmsCore;

public class StartPassAndPlayGame : StartGameBase
{
    public GamePlayerInfo[] players;

    public IGameState GameState { get; set; }

    public override IGameController StartGame()
    {
        var state = this.GameState ?? new CthulhuRealmsCore.GameState();
        var rules = new PassAndPlayGameRules(this.gameView, new Dealer(state), state, this.players)
        {
            GameStateRepository = new GameStateRepository(true)
        };
        return new GameController(rules);
    }
}
