/*
 * XML-mapped card definitions. CardDef holds a card's name, color, type, conjuring cost and
 * abilities, and CardsCollection is the root list that holds both Card and Location entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [System.Serializable]
    [XmlRoot("Card")]
    public class CardDef
    {
        public CardDef() { }



        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary>
        /// Derived from Name on every read and excluded from XML, so only Name is stored.
        /// </summary>
        [XmlIgnore]
        public CardName CardName { get { return CardNameHelper.GetName(Name); } }

        public CardColor Color { get; set; }

        public CardType Type { get; set; }

        [XmlAttribute("ConjuringCost")]
        public int ConjuringCost { get; set; }
        
        /// <summary>
        /// Each listed element name deserializes to its ability subclass, so an ability type needs
        /// an entry here to be read from card XML.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(ElementName = "AbjureCardAbility", Type = typeof(AbjureCardAbility))]
        [XmlArrayItem(ElementName = "AcquireAbjuredCardAbility", Type = typeof(AcquireAbjuredCardAbility))]
        [XmlArrayItem(ElementName = "ChoiceAbility", Type = typeof(ChoiceAbility))]
        [XmlArrayItem(ElementName = "DestroyLocationAbility", Type = typeof(DestroyLocationAbility))]
        [XmlArrayItem(ElementName = "DrawCardAbility", Type = typeof(DrawCardAbility))]
        [XmlArrayItem(ElementName = "DiscardCardAbility", Type = typeof(DiscardCardAbility))]
        [XmlArrayItem(ElementName = "DrawDiscardCardAbility", Type = typeof(DrawDiscardCardAbility))]
        [XmlArrayItem(ElementName = "GainConjuringPowerAbility", Type = typeof(GainConjuringPowerAbility))]
        [XmlArrayItem(ElementName = "GainSanityAbility", Type = typeof(GainSanityAbility))]
        [XmlArrayItem(ElementName = "GainCombatAbility", Type = typeof(GainCombatAbility))]
        public List<Ability> Abilities { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    public class CardsCollection
    {
        public CardsCollection() {
            Cards = new List<CardDef>();
        }

        /// <summary>
        /// Location elements land in the same List&lt;CardDef&gt;, so Location must be assignable
        /// to CardDef for the serializer to accept this mapping.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(ElementName = "Card", Type = typeof(CardDef))]
        [XmlArrayItem(ElementName = "Location", Type = typeof(Location))]
        public List<CardDef> Cards { get; set; }
    }
}
