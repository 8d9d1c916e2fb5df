/*
 * Wraps RijndaelSimple with a fixed pass phrase and salt, SHA1 key derivation with one iteration,
 * a constant IV and a 128-bit key. Callers pass only the text.
 */
namespace Helium.Api.Configuration.Encryption;

public class SimpleEncryptDecrypt {
    private const string default_passPhrase = "<PASSPHRASE_PLACEHOLDER>";
    private const string default_saltValue = "<SALT_PLACEHOLDER>";
    private const string hashAlgorithm = "SHA1";
    private const int passwordIterations = 1;
    private const string initVector = "@1B2c3D4e5F6g7H8";
    private const int keySize = 128;

    public static string Encrypt(string strOriginal) {
        return Encrypt(strOriginal, default_saltValue, default_passPhrase);
    }

    /// <summary>
    /// Takes the salt before the pass phrase, the reverse of RijndaelSimple's order, and swaps them
    /// back in the call.
    /// </summary>
    public static string Encrypt(string strOriginal, string saltValue, string passPhrase) {
        return RijndaelSimple.Encrypt(strOriginal, passPhrase, saltValue, hashAlgorithm, passwordIterations,
            initVector, keySize);
    }

    public static string Decrypt(string strEncrypted) {
        // Null or empty input returns an empty string at once. Encrypt has no such check, so null
        // reaches Encoding.UTF8.GetBytes, which throws.
        if (string.IsNullOrEmpty(strEncrypted))
            return string.Empty;
        return Decrypt(strEncrypted, default_saltValue, default_passPhrase);
    }

    public static string Decrypt(string strEncrypted, string saltValue, string passPhrase) {
        return RijndaelSimple.Decrypt(strEncrypted, passPhrase, saltValue, hashAlgorithm, passwordIterations,
            initVector, keySize);
    }
}
