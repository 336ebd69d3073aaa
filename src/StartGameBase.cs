using CthulhuRealmsCore;

public abstract class StartGameBase
{
    public IGameView gameView;

    public abstract IGameController StartGame();

    // The mission's players: the computer's as the mission names them, the local player with the mission's sanity.
    protected static GamePlayerInfo[] MissionPlayers(MissionData missionData, GamePlayerInfo playerInfo)
    {
        var players = new GamePlayerInfo[2];
        for (var i = 0; i < missionData.Players.Count; i++)
        {
            var player = missionData.Players[i];
            GamePlayerInfo info;
            if ( player.Ai )
            {
                info = new GamePlayerInfo(player.Name, player.Avatar, player.Sanity);
            }
            else
            {
                playerInfo.Sanity = player.Sanity;
                info = playerInfo;
            }
            players[i] = info;
        }
        return players;
    }
}
