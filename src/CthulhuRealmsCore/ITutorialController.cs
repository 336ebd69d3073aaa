/*
 * A game controller that can also step a tutorial forward through PlayNextStep.
 */
namespace CthulhuRealmsCore
{
    public interface ITutorialController: IGameController
    {
        void PlayNextStep();
    }
}
