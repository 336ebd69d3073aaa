/*
 * The character range of each page with its ascender, baseline and descender, plus the sprite
 * index of each sprite with its character and vertex positions.
 */
namespace TMPro
{
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
		
		public float ascender;
		public float baseLine;
		public float descender;
    }

    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }
}
