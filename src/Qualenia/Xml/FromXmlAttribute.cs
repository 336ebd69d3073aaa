/*
 * Attribute carrying an IsRequired flag and a PropertyName string for whatever code reads it.
 */
using System;
using System.Xml;


namespace Qualenia.Xml
{
    public class FromXmlAttribute : System.Attribute
    {

        public bool IsRequired
        {
            get { return mRequired; }
            set { mRequired = value; }
        }

        private bool mRequired;
        public string PropertyName;
    }
}
