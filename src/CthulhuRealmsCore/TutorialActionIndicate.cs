/*
 * Tutorial step asking the view to point at the Target indicator; it does nothing when the view is
 * not an ITutorialView.
 */
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class TutorialActionIndicate : TutorialActionBase
    {
        [XmlAttribute("Target")]
        public Indicator Target { get; set; }

        public override void Execute(IGameRules rules)
        {
            if (rules.View is ITutorialView tutorialView)
            {
                tutorialView.TutorialIndicate(Target);
            }
        }
    }
}
