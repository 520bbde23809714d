using System;
using System.IO;
using System.Security.Cryptography;

namespace Norvedex.Bridge.Utils
{
    /// <summary>
    /// AES encryption and decryption of strings.
    /// Can throw ArgumentNullException if message, key or iv is null or empty.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// Key and IV are base64. After decoding, the key must be 16, 24 or 32 bytes and the IV 16
        /// bytes, otherwise setting them throws.
        /// </summary>
        private const string DefaultKey = "<BASE64_AES_KEY_PLACEHOLDER>";
        private const string DefaultIv = "<BASE64_AES_IV_PLACEHOLDER>";

        /// <summary>
        /// Encrypts the string.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="key">The key.</param>
        /// <param name="iv">The iv.</param>
        /// <returns>base64 encrypted text</returns>
        /// <exception cref="ArgumentNullException">
        /// message
        /// or
        /// key
        /// or
        /// iv
        /// </exception>
        public static string EncryptString(string message, string key= DefaultKey, string iv= DefaultIv )
        {
            // An empty string also throws ArgumentNullException, not ArgumentException.
            if( message == null || message.Length <= 0 )
                throw new ArgumentNullException( nameof( message ) );
            if( key == null || key.Length <= 0 )
                throw new ArgumentNullException( nameof( key ) );
            if( iv == null || iv.Length <= 0 )
                throw new ArgumentNullException( nameof( iv ) );
            byte[] encrypted;

            // Aes.Create defaults to CBC with PKCS7 padding, and DecryptString relies on the same
            // defaults.
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = Convert.FromBase64String( key );
                aesAlg.IV = Convert.FromBase64String( iv );

                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for encryption.
                using( MemoryStream ms = new MemoryStream() )
                {
                    using( CryptoStream cs = new CryptoStream( ms, encryptor, CryptoStreamMode.Write ) )
                    {
                        // StreamWriter writes UTF-8, which matches the StreamReader default used
                        // in DecryptString.
                        using( StreamWriter sw = new StreamWriter( cs ) )
                        {
                            sw.Write( message );
                        }
                        // ToArray must follow disposal of the writer, which closes the
                        // CryptoStream and writes the final padded block. Reading earlier would
                        // miss that block.
                        encrypted = ms.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.
            return Convert.ToBase64String( encrypted );
        }

        /// <summary>
        /// Decrypts the string.
        /// </summary>
        /// <param name="cipherText">The cipher text.</param>
        /// <param name="key">The key.</param>
        /// <param name="iv">The iv.</param>
        /// <returns>The Decrypted string.</returns>
        /// <exception cref="ArgumentNullException">
        /// cipherText
        /// or
        /// key
        /// or
        /// iv
        /// </exception>
        public static string DecryptString(string cipherText, string key= DefaultKey, string iv= DefaultIv )
        {
            // The cipher text must be base64, otherwise FormatException is thrown. A wrong key or
            // IV usually fails on padding with CryptographicException.
            if( cipherText == null || cipherText.Length <= 0 )
                throw new ArgumentNullException( nameof( cipherText ) );
            if( key == null || key.Length <= 0 )
                throw new ArgumentNullException( nameof( key ) );
            if( iv == null || iv.Length <= 0 )
                throw new ArgumentNullException( nameof( iv ) );

            using ( Aes aesAlg=Aes.Create() )
            {
                aesAlg.Key = Convert.FromBase64String( key );
                aesAlg.IV = Convert.FromBase64String( iv );

                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srEncrypt = new StreamReader(csEncrypt))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            var res = srEncrypt.ReadToEnd();
                            return res;
                        }
                    }
                }
            }
        }
    }
}
