#if UNITY_5_5_OR_NEWER
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [System.Serializable]
    public class MissionCard
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }
        [XmlAttribute("Count")]
        public int Count { get; set; }
        [XmlAttribute("Extra")]
        public bool Extra { get; set; }
    }
}
#endif
