using qualenia.Functional;

namespace qualenia
{
    /// <summary>
    /// A 128-bit AES key.
    /// </summary>
    public class Aes128Key
    {
        public readonly byte[] Bytes;

        public Aes128Key(byte[] bytes)
        {
            Bytes = bytes;
        }
    }

    public static class AesUtils
    {
        /// <summary>
        /// Decodes the protocol's encrypted text, as QualeniaAesEncrypter writes it ("iv###data", both base64).
        /// </summary>
        public static Exceptional<string> DecodeAes128String(string enc, Aes128Key key)
        {
            return Exceptional.From(() => new QualeniaAesEncrypter(key.Bytes).Decrypt(enc));
        }
    }
}
