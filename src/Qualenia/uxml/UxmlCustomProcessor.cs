/*
 * Base class for decorators that hook into a UXML build: whole-tree hooks before and after
 * generation, and per-element hooks, each doing nothing unless overridden.
 */
using System.Xml;
using UnityEngine;

namespace qualenia.uxml
{
    public abstract class UxmlCustomProcessor : MonoBehaviour
    {
        public virtual void PreprocessUxml(UxmlContext ctx, XmlElement root) { }
        public virtual void ProcessElement(UxmlContext ctx, GameObject go, XmlElement xe) { }
        public virtual void PostProcessElement(UxmlContext ctx, GameObject go, XmlElement xe) { }
        public virtual void PostprocessUxml(UxmlContext ctx, XmlElement root) { }
    }
}
