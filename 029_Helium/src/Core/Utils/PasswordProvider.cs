/*
 * Turns a password into an uppercase hexadecimal MD5 digest and checks a candidate against a
 * stored digest. Validate hashes the candidate with Encrypt and compares the two hex strings in
 * constant time.
 */
using Helium.Abstractions.Interfaces;using System.Text;
using System.Security.Cryptography;

namespace Helium.Core.Utils
{
    public class PasswordProvider : IPasswordProvider
    {
        #region IPasswordProvider Members

        public string Encrypt(string input)
        {
            if (input == null)
                return "";
            var hasher = MD5.Create();
            // Non-ASCII characters become '?' under ASCII encoding before hashing, and a null
            // input returns an empty string instead of a digest.
            var sInput = Encoding.ASCII.GetBytes(input);
            var hash = hasher.ComputeHash(sInput);
            var sb = new StringBuilder();
            for (var i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("X2"));
            return sb.ToString();
        }

        public bool Validate(string input, string correct)
        {
            var hashed = Encrypt(input);
            if (correct == null)
                return false;
            // The byte comparison is case-sensitive, so the stored digest must be uppercase hex,
            // as Encrypt writes it.
            return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(hashed), Encoding.UTF8.GetBytes(correct));
        }

        #endregion
    }
}
