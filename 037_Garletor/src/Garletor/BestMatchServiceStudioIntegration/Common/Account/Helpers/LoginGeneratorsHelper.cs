/*
 * Static helpers for login values: cryptographically random bytes encoded as unpadded base64url,
 * and SHA-256 digests of ASCII text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Garletor.BestMatchServiceStudioIntegration.Common.Account.Helpers
{
    public static class LoginGeneratorsHelper
    {
        public static string RandomDataBase64url(uint length)
        {
            var rng = new RNGCryptoServiceProvider();
            var bytes = new byte[length];
            rng.GetBytes(bytes);
            // The length is a count of random bytes, not output characters: 32 bytes give 44
            // base64 characters ending in one '=', so 43 remain after the padding is stripped.
            return Base64urlencodeNoPadding(bytes);
        }
        public static byte[] Sha256(string inputStirng)
        {
            // ASCII encoding turns each non-ASCII character into '?', so such input hashes the
            // same as its '?' form.
            var bytes = Encoding.ASCII.GetBytes(inputStirng);
            var sha256Hasher = new SHA256Managed();
            return sha256Hasher.ComputeHash(bytes);
        }
        public static string Base64urlencodeNoPadding(byte[] buffer)
        {
            var base64 = Convert.ToBase64String(buffer);

            // Converts base64 to base64url.
            base64 = base64.Replace("+", "-");
            base64 = base64.Replace("/", "_");
            // Strips padding.
            base64 = base64.Replace("=", "");

            return base64;
        }
    }
}
