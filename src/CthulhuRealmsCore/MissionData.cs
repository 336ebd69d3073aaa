using System.Collections.Generic;
#if UNITY_5_5_OR_NEWER
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [System.Serializable]
    public class MissionData
    {
        [XmlIgnore]
        public string MissionId { get; set; }
        [XmlElement("MissionName")]
        public string Name { get; set; }
        [XmlElement("MissionDescription")]
        public string Description { get; set; }
        [XmlArray]
        public List<MissionPlayer> Players { get; set; }
        [XmlElement("Rules")]
        public string Rules { get; set; }
        [XmlElement("Tutorial")]
        public Tutorial Tutorial { get; set; }
        [XmlElement("Achievement")]
        public List<Achievement> Achievements;
        [XmlElement("Summary")]
        public string Summary { get; set; }
        [XmlElement("RulesSummary")]
        public string RulesSummary { get; set; }
        [XmlElement("Narration")]
        public string Narration { get; set; }
        [XmlElement("Graphic")]
        public string Graphic { get; set; }
        [XmlIgnore]
        public bool Completed { get; set; }
        #region Constructor
        public MissionData()
        {
            Achievements = new List<Achievement>();
            Players = new List<MissionPlayer>();
        }
        #endregion
    }

    [System.Serializable]
    public class MissionPlayer
    {
        private int sanity = 50;

        [XmlAttribute("Sanity")] 
        public int Sanity { get { return sanity; } set { sanity = value; } }
        [XmlAttribute("AiClass")]
        public string AiClass { get; set; }
        [XmlArray]
        public List<MissionCard> CardsInPlay { get; set; }
        [XmlArray]
        public List<MissionCard> Deck { get; set; }
        [XmlArray]
        public List<MissionCard> Hand { get; set; }
        [XmlArray]
        public List<MissionCard> DiscardPile { get; set; }
        [XmlArray]
        public List<MissionCard> DeckDraws { get; set; }
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("Avatar")]
        public string Avatar { get; set; }
        public bool Ai { get { return !string.IsNullOrEmpty(AiClass); }}
    }
}
#endif
