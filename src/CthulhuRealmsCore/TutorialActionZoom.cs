/*
 * Tutorial step that finds the first card named CardName in the shared searched locations and asks
 * the tutorial view to zoom it; a null card is passed on if none matches.
 */
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class TutorialActionZoom : TutorialActionBase
    {
        [XmlText]
        public string CardName { get; set; }

        public override void Execute(IGameRules rules)
        {
            var card = rules.State.Cards.Values.FirstOrDefault(c => c.Card.Name == CardName && locations.Contains(c.Location));
            if (rules.View is ITutorialView tutorialView)
            {
                tutorialView.TutorialZoomCard(card);
            }
        }
    }
}
