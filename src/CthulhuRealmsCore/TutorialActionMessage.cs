/*
 * Tutorial step that shows a message through the tutorial view, optionally tied to a card and one
 * of its abilities. Execute resolves the named card and marks whether a player action is required.
 * Only then does it hand the whole object to the view, which can read ActionCard and
 * ActivateAbility.
 */
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [XmlRoot("Msg")]
    public class TutorialActionMessage : TutorialActionBase
    {
        public TutorialActionMessage()
        {
            // XmlSerializer uses this constructor, so a message with no Location attribute shows
            // on the right.
            Location = TutorialMessageLocation.Right;
        }

        [XmlText]
        public string Message { get; set; }
        [XmlAttribute("CardLocation")]
        public CardLocation CardLocation { get; set; }
        [XmlAttribute("Location")]
        public TutorialMessageLocation Location { get; set; }
        [XmlAttribute("Narrator")]
        public string Narrator { get; set; }
        [XmlAttribute("Card")]
        public string Card { get; set; }
        [XmlAttribute("Ability")]
        public string Ability { get; set; }
        [XmlIgnore]
        public IGameCard ActionCard { get; set; }
        [XmlAttribute("Action")]
        public AllowedAction Action { get; set; }

        /// <summary>
        /// Turns the Ability name into a type in the CthulhuRealmsCore namespace, e.g. "Foo"
        /// becomes CthulhuRealmsCore.Foo, and returns the card's first ability of exactly that
        /// type. It needs ActionCard set and a matching ability, or First throws.
        /// </summary>
        public Ability ActivateAbility
        {
            get
            {
                if (string.IsNullOrEmpty(Ability))
                {
                    return null;
                }
                return ActionCard.Abilities.First(a => a.GetType() == System.Type.GetType($"CthulhuRealmsCore.{Ability}"));
            }
        }

        public override void Execute(IGameRules rules)
        {
            var tutorialView = rules.View as ITutorialView;
            // Without a Card attribute, ActionCard keeps whatever value it already had.
            if (Card != null)
            {
                // A card matches if it sits in this message's CardLocation or in any of the shared
                // searched locations.
                ActionCard = rules.State.Cards.Values.FirstOrDefault(c => c.Card.Name == Card && (c.Location == CardLocation || locations.Contains(c.Location)));
            }
            PlayerAction = Action != AllowedAction.None;
            if (tutorialView != null)
            {
                tutorialView.TutorialShowMessage(this);
            }
        }
    }
}
