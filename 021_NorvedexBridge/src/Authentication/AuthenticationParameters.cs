/*
 * Holds the credential payload that AuthenticationBridge serializes to JSON for the authentication
 * macro. The two shorter constructors delegate to the four-argument one and fill the unused
 * login/password pair or token with empty strings. Every instance also carries ContextHash, the
 * lowercase hex SHA-256 of the environment id.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Norvedex.Bridge.Authentication
{
    internal class AuthenticationParameters
    {
        public string WebUserName { get; set; }
        public string WebUserPwd { get; set; }
        public string Environment { get; set; }
        public string ContextHash { get; set; }
        public string AuthToken { get; set; }

        public AuthenticationParameters(
            string environmentId,
            string authenticationValue)
            : this(environmentId, string.Empty, string.Empty, authenticationValue)
        { }

        public AuthenticationParameters(
            string environmentId,
            string login,
            string password)
            : this(environmentId, login, password, string.Empty)
        { }

        public AuthenticationParameters(
            string environmentId,
            string login,
            string password,
            string authenticationValue)
        {
            WebUserName = login;
            WebUserPwd = password;
            Environment = environmentId;
            // Computed in the constructor, so a null environmentId makes Encoding.GetBytes throw
            // before any request is built.
            ContextHash = Sha256Encrypt(environmentId);
            AuthToken = authenticationValue;
        }

        private static string Sha256Encrypt(string data)
        {
            using (var hashAlgorithm = new SHA256CryptoServiceProvider())
            {
                // Bytes come from Encoding.Default, so the hash of a non-ASCII id depends on that
                // encoding.
                byte[] hash = hashAlgorithm.ComputeHash(System.Text.Encoding.Default.GetBytes(data));

                // Each byte becomes two lowercase hex digits, so the 32-byte hash yields 64
                // characters.
                return string.Join("", hash.Select(t => t.ToString("x2")));
            }
        }
    }
}
