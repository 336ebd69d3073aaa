/*
 * A campaign mission is loaded when this object is built, and its rules object is created by
 * reflection from the mission's Rules name. The mission's AI player supplies the ScriptableAI, and
 * the win handler is hooked up. StartGame later fills in the view, dealer, state, players and save
 * repository before calling Initialize, so gameView and playerInfo must be set before StartGame is
 * called.
 */
using System;
using System.Linq;
using CthulhuRealmsCore;

public class StartCampaignGame : StartGameBase
{
    readonly ICampaignProgressRepository campaignProgressRepository = new CampaignProgressRepository();
    private readonly MissionData missionData;
    public GamePlayerInfo playerInfo;
    public IGameState GameState;
    private readonly CampaignGameRulesBase rules;

    public StartCampaignGame(int chapter, string missionId)
    {
        this.missionData = new MissionDataRepository(this.campaignProgressRepository).LoadMissionData(chapter, missionId);
        // The name is looked up inside CthulhuRealmsCore; an unknown name gives null, and
        // CreateInstance then throws. The found type needs a constructor taking a MissionData.
        var rulesType = Type.GetType("CthulhuRealmsCore." + this.missionData.Rules);
        rules = (CampaignGameRulesBase)Activator.CreateInstance(rulesType, this.missionData);
        // The first AI player is used, and a mission with no AI player makes First throw.
        var ai = this.missionData.Players.First(p => p.Ai);
        rules.AiPlayer = new ScriptableAI(ai.AiClass);
        rules.GameEnded += MissionWon;
    }

    public override IGameController StartGame()
    {
        var players = MissionPlayers(this.missionData, this.playerInfo);

        var gameState = this.GameState ?? new GameState(-1);
        rules.View = this.gameView;
        rules.Dealer = new Dealer(gameState);
        rules.State = gameState;
        rules.Players = players;
        rules.GameStateRepository = new GameStateRepository(true);
        // Initialize runs only after every field above is assigned.
        this.rules.Initialize();

        return new GameController(rules);
    }

    // The mission is won: it is completed, which unlocks the next one, and its earned achievements are kept.
    private void MissionWon(MissionData data, IGameState state)
    {
        this.campaignProgressRepository.SetMissionCompleted(data.MissionId);
        // Only achievements earned during the game are marked as saved.
        foreach (var achievement in data.Achievements.Where(a => a.Earned))
        {
            achievement.EarnedSaved = true;
        }
    }
}
