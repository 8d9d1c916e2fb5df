using System.Security.Cryptography;

namespace Helium.Api.Common.Infrastructure;

/// <summary>
/// Provides the persistent symmetric key used to sign user JWTs. The key lives in the configuration
/// directory so issued tokens survive a restart.
/// </summary>
public static class JwtSigningKeyProvider
{
    /// <summary>
    /// The file holds the key as Base64 text; anything that fails to decode to exactly KeySizeBytes
    /// bytes is treated as absent and overwritten.
    /// </summary>
    private const string KeyFileName = "streamer-jwt.key";

    /// <summary>The key length in bytes (512 bits).</summary>
    private const int KeySizeBytes = 64;

    /// <summary>
    /// Returns the signing key, generating and persisting a fresh one on first use.
    /// </summary>
    /// <param name="configurationDirectory">The directory the key file is stored in.</param>
    /// <returns>The signing key bytes.</returns>
    public static byte[] GetOrCreate(string configurationDirectory)
    {
        string keyPath = Path.Combine(configurationDirectory, KeyFileName);

        // An unreadable or wrong-length key is silently replaced, so every token signed with the
        // old key stops validating.
        if (File.Exists(keyPath) && TryParseKey(File.ReadAllText(keyPath), out byte[] existingKey))
        {
            return existingKey;
        }

        byte[] key = RandomNumberGenerator.GetBytes(KeySizeBytes);

        // The directory may not exist on first run; CreateDirectory does nothing when it already
        // does.
        Directory.CreateDirectory(configurationDirectory);
        File.WriteAllText(keyPath, Convert.ToBase64String(key));

        if (!OperatingSystem.IsWindows())
        {
            // Restricts the file to the owning user, applied after writing, so the file briefly
            // carries the default mode.
            File.SetUnixFileMode(keyPath, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }

        return key;
    }

    private static bool TryParseKey(string content, out byte[] key)
    {
        key = new byte[KeySizeBytes];
        // The buffer is exactly KeySizeBytes long, so longer content fails to decode and shorter
        // content fails the length check.
        return Convert.TryFromBase64String(content.Trim(), key, out int written) && written == KeySizeBytes;
    }
}
