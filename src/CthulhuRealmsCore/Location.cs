/*
 * Card definition for location cards, adding sanctuary and nexus flags and a sanity level. It is
 * read from XML under a Location root element.
 */
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
	[XmlRoot("Location")]
	public class Location : CardDef
	{
		public Location(): base()
		{
		}

        public bool IsSanctuary { get; set; }
        public bool IsNexus { get; set; }
        public int SanityLevel { get; set; }
	}
}
