/*
 * Loads, saves and deletes game state by string key; Delete defaults to the key "Tests".
 */
namespace CthulhuRealmsCore
{
    public interface IGameStateRepository
    {
        IGameState Load(string key);
        void Save(IGameState state, string key);
        void Delete(string key = "Tests");
    }
}
