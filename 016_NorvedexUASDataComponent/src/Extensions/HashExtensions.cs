/*
 * Extension methods that hash a string or a byte array with SHA-256, or a string with SHA-512.
 * Strings are UTF-8 encoded and their digest comes back as Base64, while byte arrays get the raw
 * digest.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Norvedex.UAS.DataComponent.Extensions
{
    public static class HashExtensions
    {
        public static string Sha256(this string input)
        {
            // Null and empty strings both return an empty string rather than the hash of zero
            // bytes.
            if (string.IsNullOrEmpty(input))
            {
                return String.Empty;
            }

            using (var sha = SHA256.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(input);
                // A 32-byte SHA-256 digest becomes a 44-character Base64 string; the 64-byte
                // SHA-512 digest below becomes 88 characters.
                return Convert.ToBase64String(sha.ComputeHash(bytes));
            }
        }

        public static byte[] Sha256(this byte[] input)
        {
            // Returns the raw 32-byte digest, or null for null input.
            if (input == null)
            {
                return null;
            }

            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(input);
            }
        }

        public static string Sha512(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return String.Empty;
            }

            using (var sha = SHA512.Create())
            {
                byte[] bytes = Encoding.UTF8.GetBytes(input);
                return Convert.ToBase64String(sha.ComputeHash(bytes));
            }
        }
    }
}
