/*
 * Hashes a password into upper-case hex MD5 text and checks an input by hashing it and comparing
 * the result with a stored hash.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Helium.Abstractions.Interfaces;

namespace Helium.Dal.Core.Helpers
{
    public class PasswordProvider : IPasswordProvider
    {
        public string Encrypt(string input)
        {
            if (input == null) return string.Empty;

            var md5 = MD5.Create();
            // Characters outside ASCII are encoded as '?' before hashing.
            var inputBytes = Encoding.ASCII.GetBytes(input);
            var hash = md5.ComputeHash(inputBytes);
            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
            {
                // Two upper-case hex digits per byte, so the result is always 32 characters for
                // non-null input.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public bool Validate(string input, string correct)
        {
            var encryptedInput = Encrypt(input);
            // The comparison is case-sensitive, so the stored hash must also be upper-case hex.
            return encryptedInput.Equals(correct, StringComparison.CurrentCulture);
        }
    }
}
