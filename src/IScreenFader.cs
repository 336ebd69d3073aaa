/// <summary>
/// Starts a screen fade and reports when the screen is fully faded out.
/// </summary>
public interface IScreenFader
{
    void StartFader();
    bool IsFadedOut { get; }
}
