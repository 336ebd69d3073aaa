/// <summary>
/// Contract for turning a string into an encrypted string and back again.
/// </summary>
public interface QualeniaEncrypter
{
    string Encrypt( string s );
    string Decrypt( string s );
}
