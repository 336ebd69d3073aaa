using CthulhuRealmsCore;
using Qualenia.Object;

/// <summary>
/// Keeps one saved game per key (the AI name, "PassAndPlay" or a mission id) as StateData JSON in the
/// preferences; secure keeps it through ObscuredPrefs. A loaded state is marked Resumed.
/// </summary>
public class GameStateRepository : IGameStateRepository
{
    private const string keyFormat = "savedgame.{0}";
    private readonly bool secure;

    public GameStateRepository(bool secure)
    {
        this.secure = secure;
    }

    public IGameState Load(string key)
    {
        var json = new PrefString(string.Format(keyFormat, key), secure).StringValue;
        if (string.IsNullOrEmpty(json))
            return null;

        var state = json.DeSerializeJson<StateData>().State;
        state.Resumed = true;
        return state;
    }

    public void Save(IGameState state, string key)
    {
        new PrefString(string.Format(keyFormat, key), secure).StringValue = new StateData(state).SerializeJson();
    }

    public void Delete(string key = "Tests")
    {
        new PrefString(string.Format(keyFormat, key), secure).StringValue = null;
    }
}
