/*
 * One AI decision step read from XML: its score for an object is the plain sum of its eval nodes'
 * scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class AIEvalStep
    {
        [XmlElement(ElementName = "eval")]
        public List<AIEval> evals;

        public float Evaluate(ScriptableAI ai, System.Object o)
        {
            return evals.Sum(e => e.Evaluate(ai, o));
        }
    }
}
