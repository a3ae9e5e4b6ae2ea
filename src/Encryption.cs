/*
 * Turns strings into Base64 ciphertext and back, using Rijndael with a 256-bit key and a 256-bit
 * block. The constructor builds one encryptor and one decryptor from the key and IV strings, and
 * Encrypt and Decrypt reuse those transforms on every call. Text is UTF-8 encoded before
 * encryption and decoded after decryption. Either method returns an empty string when anything
 * inside it throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encryption and Decryption Class
/// </summary>
public sealed class Encryption
{
    private ICryptoTransform encryptor;
    private ICryptoTransform decryptor;
    private RijndaelManaged algorithm;

    /// <summary>
    /// Sets up the cipher once, so the same instance can be reused for many messages.
    /// </summary>
    /// <param name="Key"></param>
    /// <param name="InitializationVector"></param>
    public Encryption( string Key, string InitializationVector )
    {
        // Both arrays are 32 bytes because the key size and block size are set to 256 bits below,
        // and the IV length must match the block size.
        byte[] keyArray = new byte[32];
        byte[] ivArray = new byte[32];
        // At most 32 characters are copied, one byte per char. A 10-character key fills bytes 0–9
        // and leaves 10–31 at zero, and a longer key is cut at 32. Convert.ToByte throws for a
        // char above 255, which makes the constructor fail.
        int count = keyArray.Length > Key.Length ? Key.Length : keyArray.Length;
        for ( int i = 0; i < count; i++ )
        {
            keyArray[i] = Convert.ToByte( Key[i] );
        }
        // The IV string is copied under the same rule as the key.
        count = ivArray.Length > InitializationVector.Length ? InitializationVector.Length : ivArray.Length;
        for ( int i = 0; i < count; i++ )
        {
            ivArray[i] = Convert.ToByte( InitializationVector[i] );
        }
        algorithm = new RijndaelManaged();
        algorithm.BlockSize = 256;
        algorithm.KeySize = 256;
        // The key and IV arrays passed here are what the transforms use.
        encryptor = algorithm.CreateEncryptor( keyArray, ivArray );
        decryptor = algorithm.CreateDecryptor( keyArray, ivArray );
    }

    public string Encrypt( string UnEncryptedSource )
    {
        using ( MemoryStream memStream = new MemoryStream() )
        {
            using ( CryptoStream cs = new CryptoStream( memStream, encryptor, CryptoStreamMode.Write ) )
            {
                try
                {
                    byte[] uBuffer = Encoding.UTF8.GetBytes( UnEncryptedSource );
                    cs.Write( uBuffer, 0, uBuffer.Length );
                    // FlushFinalBlock writes the padded last block. Without it, memStream would be
                    // missing the final bytes. Even an empty input produces one full block.
                    cs.FlushFinalBlock();
                    byte[] encryptbuffer = memStream.ToArray();
                    return Convert.ToBase64String( encryptbuffer );
                }
                catch
                {
                    return "";
                }
            }
        }
    }


    public string Decrypt( string EncryptedSource )
    {
        using ( MemoryStream memStream = new MemoryStream() )
        {
            using ( CryptoStream cs = new CryptoStream( memStream, decryptor, CryptoStreamMode.Write ) )
            {
                try {
                    // Invalid Base64 throws here, and bad padding or a mismatched key throws at
                    // FlushFinalBlock. Both cases land in the catch below and return "".
                    byte[] encryptbuffer = Convert.FromBase64String( EncryptedSource );
                    cs.Write( encryptbuffer, 0, encryptbuffer.Length );
                    cs.FlushFinalBlock();
                    byte[] dBuffer = memStream.ToArray();
                    return Encoding.UTF8.GetString( dBuffer );
                }
                catch
                {
                    return "";
                }
            }
        }
            
    }

}
