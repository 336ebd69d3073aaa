/*
 * Adds tutorial prompts to the game view: showing messages, zooming in on a card, pointing at a
 * screen area chosen from Indicator, and a tutorial-specific input request.
 */
namespace CthulhuRealmsCore
{
    public enum Indicator
    {
        SanityTotals,
        CenterRow,
        GeneralDeck,
        Initiates,
        PlayerDeck,
        CardCost,
        Ability1,
        Ability2,
        Ability3,
        CardType,
        Out,
        Acquire
    }

    public interface ITutorialView:  IGameView
    {
        void TutorialShowMessage(TutorialActionMessage messageInfo);
        void TutorialZoomCard(IGameCard card);
        void TutorialIndicate(Indicator target);
        void TutorialInput();

    }
}
