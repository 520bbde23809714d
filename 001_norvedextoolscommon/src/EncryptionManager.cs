/*
 * Hashes a string with SHA-256 and returns the digest as lowercase hexadecimal text;
 * NorvedexSiteProvider uses it to hash the environment sent with authentication requests.
 */
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace norvedex.tools.common
{
    public static class EncryptionManager
    {
        private static string ConvertToHexadecimal(byte[] data)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                // "x2" writes two lowercase hex digits per byte, so a 32-byte SHA-256 digest
                // becomes 64 characters.
                sb.Append(data[i].ToString("x2"));
            }

            return sb.ToString();
        }

        public static string SHA256Encrypt(string data)
        {
            using (SHA256CryptoServiceProvider csp = new SHA256CryptoServiceProvider())
            {
                byte[] hash = csp.ComputeHash(Encoding.Default.GetBytes(data));

                return ConvertToHexadecimal(hash);
            }
        }
    }
}
