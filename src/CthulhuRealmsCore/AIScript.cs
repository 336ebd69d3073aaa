using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
	[XmlRoot("ai")]
	public class AiScript
	{
		public AIEvalStep discard;//eval discard step
		public AIEvalStep buy;//eval buy step
		public AIEvalStep attack;//choose an attack

		[XmlElement(ElementName = "action")]
		public List<AIStep> actions;

		public AiScript()
		{
		}
	}
}
