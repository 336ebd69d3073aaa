/*
 * The span and hash of a parsed tag, plus the name hash of an attribute with the type, span and
 * hash of its value.
 */
using UnityEngine;

namespace TMPro
{
    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }

    public struct XML_TagAttribute
    {
        public int nameHashCode;
        public TagType valueType;
        public int valueStartIndex;
        public int valueLength;
        public int valueHashCode;
    }
}
