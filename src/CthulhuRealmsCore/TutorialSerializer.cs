/*
 * Data classes for reading a tutorial script with the XML serializer: a tutorial holds a mission
 * name, a setup of card lists and an ordered list of steps. Each step holds an ordered list of
 * actions, and each action's element name decides its concrete type.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public class Step
    {
        public Step()
        {
        }

        /// <summary>
        /// The element name picks the action class, e.g. a Msg element is read as a
        /// TutorialActionMessage; actions stay in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Msg", Type = typeof(TutorialActionMessage))]
          [System.Xml.Serialization.XmlElement(ElementName = "Zoom", Type = typeof(TutorialActionZoom))]
          [System.Xml.Serialization.XmlElement(ElementName = "Indicate", Type = typeof(TutorialActionIndicate))]
          [System.Xml.Serialization.XmlElement(ElementName = "Acquire", Type = typeof(TutorialActionAcquire))]
          [System.Xml.Serialization.XmlElement(ElementName = "End", Type = typeof(TutorialActionEnd))]
          public List<TutorialActionBase> Actions { get; set; }
    }

    public class Tutorial
    {
        public Tutorial()
        {
        }

        public string MissionName { get; set; }
        public TutorialSetup Setup { get; set; }
        public List<Step> Steps { get; set; }
    }

    public class TutorialSetup
    {
        public TutorialSetup()
        {
        }

        [System.Xml.Serialization.XmlArray]
          public List<MissionCard> CardsInPlay { get; set; }
          [System.Xml.Serialization.XmlArray]
          public List<MissionCard> CenterRow { get; set; }
          [System.Xml.Serialization.XmlArray]
          public List<MissionCard> GeneralDeck { get; set; }
    }
}
