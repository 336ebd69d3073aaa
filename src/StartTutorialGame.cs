/*
 * Builds a tutorial game from stored mission data. The constructor loads the given part and
 * creates tutorial rules with a scripted AI. StartGame then gives those rules a fresh state, a
 * dealer, the players and the view, initializes them and wraps them in a controller.
 */
using System.Linq;
using CthulhuRealmsCore;

public class StartTutorialGame : StartGameBase
{
    readonly IMissionDataRepository missionDataRepository = new MissionDataRepository(new CampaignProgressRepository());
    private readonly MissionData missionData;
    public GamePlayerInfo playerInfo;
    private readonly TutorialGameRules rules;

    public StartTutorialGame(int part)
    {
        this.missionData = this.missionDataRepository.LoadMissionData(part);
        rules = new TutorialGameRules(this.missionData);
        // The first mission player with a non-empty AiClass supplies the AI script. First throws
        // if no player has one.
        var ai = this.missionData.Players.First(p => !string.IsNullOrEmpty(p.AiClass));
        rules.AiPlayer = new ScriptableAI(ai.AiClass);
    }

    public override IGameController StartGame()
    {
        var players = MissionPlayers(this.missionData, this.playerInfo);

        var gameState = new GameState(-1);
        // Cast with as, so a gameView that is not an ITutorialView leaves rules.View null.
        rules.View = this.gameView as ITutorialView;
        rules.Dealer = new Dealer(gameState);
        rules.State = gameState;
        rules.Players = players;
        this.rules.Initialize();

        return new TutorialController(rules);
    }
}
