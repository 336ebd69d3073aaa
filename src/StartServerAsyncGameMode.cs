/// <summary>
/// Whether an asynchronous server game is being created or joined.
/// </summary>
public enum StartServerAsyncGameMode
{
    Create,
    Join
}
