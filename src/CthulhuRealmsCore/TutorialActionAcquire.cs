/*
 * Tutorial step that finds the first card named TargetCard in the shared searched locations and
 * passes it, null if none matches, to TutorialGameRules for acquiring.
 */
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class TutorialActionAcquire : TutorialActionBase
    {
        [XmlText]
        public string TargetCard { get; set; }

        public override void Execute(IGameRules rules)
        {
            var card = rules.State.Cards.Values.FirstOrDefault(c => c.Card.Name == TargetCard && locations.Contains(c.Location));
            if (rules is TutorialGameRules tutorial)
            {
                tutorial.AcquireTutorialCard(card);
            }
        }
    }
}
