namespace Streamer.Configuration.Encryption
{
    public class SimpleEncryptDecrypt
    {
        /// <summary>
        /// Default passphrase and salt; values encrypted with one pair decrypt only with that same
        /// pair.
        /// </summary>
        private const string default_passPhrase = "PASSPHRASE_PLACEHOLDER"; //can be any string
        private const string default_saltValue = "SALT_PLACEHOLDER"; //can be any string
        private const string hashAlgorithm = "SHA1";
        private const int passwordIterations = 1;
        /// <summary>
        /// Sixteen ASCII characters, giving the 16 bytes the block size needs.
        /// </summary>
        private const string initVector = "@1B2c3D4e5F6g7H8";
        /// <summary>
        /// 128 bits means a 16-byte key derived from the passphrase.
        /// </summary>
        private const int keySize = 128;

        #region EncryptDecrypt Methods
        /// <summary>
        /// Encrypt using the default SaltValue & PassPhrase
        /// </summary>
        /// <param name="strOriginal">String to be encrypted</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt(string strOriginal)
        {
            // The overloads pass salt before passphrase, the reverse of RijndaelSimple's argument
            // order.
            return Encrypt(strOriginal, default_saltValue, default_passPhrase);
        }

        /// <summary>
        /// Encrypt using the default PassPhrase
        /// </summary>
        /// <param name="strOriginal">String to be encrypted</param>
        /// <param name="saltValue">Customized SaltValue</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt(string strOriginal, string saltValue)
        {
            return Encrypt(strOriginal, saltValue, default_passPhrase);
        }

        /// <summary>
        /// Encrypt the string
        /// </summary>
        /// <param name="strOriginal">String to be encrypted</param>
        /// <param name="saltValue">Customized SaltValue</param>
        /// <param name="passPhrase">Customized PassPhrase</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt(string strOriginal, string saltValue, string passPhrase)
        {
            // Ignores the class constants and passes the same literals; changing one without the
            // other splits Encrypt from Decrypt only if the literals differ between the two
            // methods.
            return RijndaelSimple.Encrypt(strOriginal,
                passPhrase, // can be any string
                saltValue, // can be any string
                "SHA1", // hash algorithm
                1, // number of iterations
                "@1B2c3D4e5F6g7H8", // must be 16 bytes
                128); // can be 192 or 256
        }

        /// <summary>
        /// Decrypt using the default SaltValue & PassPhrase
        /// </summary>
        /// <param name="strEncrypted">String to be decrypted</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt(string strEncrypted)
        {
            return Decrypt(strEncrypted, default_saltValue, default_passPhrase);
        }

        /// <summary>
        /// Decrypt using the default PassPhrase
        /// </summary>
        /// <param name="strEncrypted">String to be decrypted</param>
        /// <param name="saltValue">Customized SaltValue</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt(string strEncrypted, string saltValue)
        {
            return Decrypt(strEncrypted, saltValue, default_passPhrase);
        }
        /// <summary>
        /// Decrypt the string
        /// </summary>
        /// <param name="strEncrypted">String to be decrypted</param>
        /// <param name="saltValue">Customized SaltValue</param>
        /// <param name="passPhrase">Customized PassPhrase</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt(string strEncrypted, string saltValue, string passPhrase)
        {
            // Must pass the same hash, iterations, IV and key size as Encrypt above, or stored
            // passwords no longer decrypt.
            return RijndaelSimple.Decrypt(strEncrypted,
                passPhrase, // can be any string
                saltValue, // can be any string
                "SHA1", // hash algorithm
                1, // number of iterations
                "@1B2c3D4e5F6g7H8", // must be 16 bytes
                128); // can be 192 or 256
        }
        #endregion EncryptDecrypt Methods
    }
}
