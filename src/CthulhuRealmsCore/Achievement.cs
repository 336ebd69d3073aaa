/*
 * Holds one achievement read from XML: its id, name, mission and the actions that decide whether
 * it is earned. Earned lives in memory and is set by those actions, while EarnedSaved reads and
 * writes a stored preference keyed by AchievementId.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class Achievement
    {
        [XmlAttribute("Name")]
        public string Name{ get; set; }
        public string MissionId{ get; set; }
        public bool Earned{ get; set; }
        public bool EarnedSaved
        {
            get { return new UserPrefBool(AchievementId, true).Value;}
            set { new UserPrefBool(AchievementId, true).Value = value; }
        }

        [XmlAttribute("id")]
        public string Id{ get; set; }
        /// <summary>
        /// Lowercased "id|mission" key. For example, Id "Win" with MissionId "C1M1" gives
        /// "win|c1m1".
        /// </summary>
        public string AchievementId
        {
            get { return string.Format("{0}|{1}", Id, MissionId).ToLowerInvariant(); }
        }
        [XmlAttribute("Permanent")]
        public bool Permanent{ get; set; }



        [XmlElement("AchievementAction")]
        public List<AchievementAction> Actions;

        public Achievement()
        {
            Actions = new List<AchievementAction>();
        }


    }


}
