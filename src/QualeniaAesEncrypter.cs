using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;
using Qualenia.Object;

/// <summary>
/// An encrypter that uses the AES algorithm to encrypt/decrypt strings. Unlike the card crucible implementation,
/// The data is not chunked into separate blocks, it is an an all or nothing approach
/// </summary>
public class QualeniaAesEncrypter : QualeniaEncrypter
{
    private byte[] mKey;
    
    public QualeniaAesEncrypter(string pwd, string salt)
    {
        var saltBytes = Encoding.UTF8.GetBytes(salt);
        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pwd, saltBytes);
        mKey = pdb.GetBytes(16);
    }

    /// <summary>
    /// The password is not encrypted BY ourselves but by third party platforms, (note the byte[]) This constructor lets
    /// code be written for that platform, and accepts the resulting hashed key bytes
    /// </summary>
    /// <param name="pwd"></param>
    /// <param name="salt"></param>
    /// <param name="iters"></param>
    public QualeniaAesEncrypter(byte[] pwd, string salt, int iters = 1000)
    {
        var saltBytes = Encoding.UTF8.GetBytes(salt);
        Rfc2898DeriveBytes pdb = new Rfc2898DeriveBytes(pwd, saltBytes, iters);
        mKey = pdb.GetBytes(16);
    }

    /// <summary>
    /// Use the key directly
    /// </summary>
    /// <param name="key"></param>
    public QualeniaAesEncrypter(byte[] key)
    {
        mKey = key;
    }

    public byte[] Encrypt(byte[] plainText, byte[] iv)
    {
        var rijndaelManaged = new RijndaelManaged()
        {
            Mode = CipherMode.ECB,
            Padding = PaddingMode.Zeros,
        };
        var encryptor = rijndaelManaged.CreateEncryptor(mKey,iv);
        byte [] result;
        
        var headerstr = plainText.Length.ToString("X8");
        var headerbytes = Encoding.ASCII.GetBytes(headerstr);

        using (var memstream = new MemoryStream())
        {
            using (var cryptowriter = new CryptoStream(memstream, encryptor, CryptoStreamMode.Write))
            {
                cryptowriter.Write(headerbytes, 0, headerbytes.Length);
                cryptowriter.Write(plainText, 0, plainText.Length);
                cryptowriter.FlushFinalBlock();
            }

            result = memstream.ToArray();
        }

        return result;
    }
    
  

    public byte[] Decrypt(byte[] cipherTextBytes, byte[] iv)
    {
        var rijndaelManaged = new RijndaelManaged()
        {
            Mode = CipherMode.ECB,
            Padding = PaddingMode.None,
        };
        var decryptor = rijndaelManaged.CreateDecryptor(mKey,iv);
        
        using (var memstream = new MemoryStream(cipherTextBytes))
        {
            using (var cryptreader = new CryptoStream(memstream, decryptor, CryptoStreamMode.Read))
            {
                var header = new byte[8];

                cryptreader.Read(header, 0, 8);
                var headerstr = System.Text.Encoding.ASCII.GetString(header);
                var len = Int32.Parse(headerstr, System.Globalization.NumberStyles.HexNumber);
                var plainBytes = new byte[len];
                cryptreader.Read(plainBytes, 0, len);
                return plainBytes;
            }
        }
    }

    
    

    public string Encrypt(string txt)
    {
        RijndaelManaged rijndaelManaged = new RijndaelManaged()
        {
            Mode = CipherMode.ECB,
            Padding = PaddingMode.None,
        };
        
        rijndaelManaged.GenerateIV();
        // write the ivblock base64 encoded, exactly as long as needed, no mare
        var ivblock = rijndaelManaged.IV;
        var inputBytes = Encoding.UTF8.GetBytes(txt);
        var outputString = Convert.ToBase64String(Encrypt(inputBytes, ivblock));
        var ivstring = Convert.ToBase64String(ivblock);
        return ivstring + "###" + outputString;
    }

    public string Decrypt(string txt)
    {
        var n = txt.IndexOf("###");
        if (n < 0)
        {
            throw new CryptographicException("Unable to parse");
        }
        var ivstring = txt.Substring(0, n);
        var cipherstring = txt.Substring(n + 3);

        var ivblock = Convert.FromBase64String(ivstring);
        var inputBytes = Convert.FromBase64String(cipherstring);
        
        return Encoding.UTF8.GetString(Decrypt(inputBytes, ivblock));
    }
}
