/*
 * Encrypts text with AES in CBC mode and returns Base64, and reverses that. The key is derived
 * from a pass phrase and salt with PasswordDeriveBytes. Decrypt recovers the text only when given
 * the same pass phrase, salt, hash name, iteration count, IV and key size that Encrypt used.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Helium.Api.Configuration.Encryption;

		public class RijndaelSimple {

        public static string Encrypt(
          string plainText,
          string passPhrase,
          string saltValue,
          string hashAlgorithm,
          int passwordIterations,
          string initVector,
          int keySize)
    {
      // The IV string is taken as ASCII bytes and must come to 16 bytes, one AES block.
      var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
      var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
      var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
      // keySize is in bits, so 128 yields 16 key bytes and AES-128.
      var rgbKey = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);
      var aes = Aes.Create();
      aes.Mode = CipherMode.CBC;
      var transform = aes.CreateEncryptor(rgbKey, initVectorBytes);
      var memoryStream = new MemoryStream();
      var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write);
      cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
      cryptoStream.FlushFinalBlock();
      var cipherTextBytes = memoryStream.ToArray();
      memoryStream.Close();
      cryptoStream.Close();
      return Convert.ToBase64String(cipherTextBytes);
    }

    public static string Decrypt(
      string cipherText,
      string passPhrase,
      string saltValue,
      string hashAlgorithm,
      int passwordIterations,
      string initVector,
      int keySize)
    {
      var initVectorBytes = Encoding.ASCII.GetBytes(initVector);
      var saltValueBytes = Encoding.ASCII.GetBytes(saltValue);
      var buffer = Convert.FromBase64String(cipherText);
      var rgbKey = new PasswordDeriveBytes(passPhrase, saltValueBytes, hashAlgorithm, passwordIterations).GetBytes(keySize / 8);
      var aes = Aes.Create();
      aes.Mode = CipherMode.CBC;
      var transform = aes.CreateDecryptor(rgbKey, initVectorBytes);
      var memoryStream = new MemoryStream(buffer);
      var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Read);
      // Padding makes the ciphertext at least as long as the plaintext, so a buffer of ciphertext
      // length always has room for the result.
      var data = new byte[buffer.Length];
      // One Read may return only part of the plaintext, so reading goes on to the end; count gives
      // the bytes actually decrypted.
      var count = cryptoStream.ReadAtLeast(data, data.Length, false);
      memoryStream.Close();
      cryptoStream.Close();
      // Only count bytes are decoded, which drops the unused tail of the buffer.
      return Encoding.UTF8.GetString(data, 0, count);
    }
}
