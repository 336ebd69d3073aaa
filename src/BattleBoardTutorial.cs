/*
 * Board variant that implements ITutorialView with tutorial callbacks that do nothing.
 */
using CthulhuRealmsCore;

public class BattleBoardTutorial:BattleBoard, ITutorialView
{
    public void ShowMessage(string message)
    {
    }

    public void ZoomCard(int cardId)
    {
    }

    public void Indicate(object target)
    {
    }
}
