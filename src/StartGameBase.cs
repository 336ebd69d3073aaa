using CthulhuRealmsCore;

public abstract class StartGameBase
{
    public IGameView gameView;

    public abstract IGameController StartGame();
}
