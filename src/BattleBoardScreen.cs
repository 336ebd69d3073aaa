/// <summary>
/// Empty UiScreen subclass that marks the battle board's screen.
/// </summary>
public class BattleBoardScreen : UiScreen
{
}
