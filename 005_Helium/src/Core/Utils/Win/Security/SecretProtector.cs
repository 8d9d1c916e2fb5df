using System;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;

namespace Helium.Core.Utils.Win.Security;

/// <summary>
/// Протектор секретов на основе DPAPI (<see cref="ProtectedData"/>). Секрет шифруется под
/// учётной записью Windows текущего пользователя, и расшифровать его сможет только тот же
/// пользователь. Platform-specific (DPAPI есть только на Windows).
/// </summary>
[SupportedOSPlatform("windows")]
public static class SecretProtector
{

    /// <summary>
    /// Прикладная энтропия: DPAPI свяжет шифртекст с этим байт-паттерном, так что
    /// расшифровка произойдёт только при точном совпадении.
    /// </summary>
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("Helium.SecretProtector.v1");

    /// <summary>
    /// Шифрует секрет под Windows-аккаунтом текущего пользователя. Для пустой строки или
    /// <c>null</c> возвращается пустая строка.
    /// </summary>
    /// <param name="secret">Открытый текст секрета.</param>
    /// <returns>Base64-строка шифртекста (для хранения в конфиге) либо пустая строка.</returns>
    public static string Protect(string secret)
    {
        // Empty input yields empty output, which Unprotect in turn maps to null rather than an
        // empty string.
        if (string.IsNullOrEmpty(secret))
        {
            return string.Empty;
        }

        // UTF-8 here must match the GetString call in Unprotect, or non-ASCII secrets will not
        // survive a round trip.
        byte[] plain = Encoding.UTF8.GetBytes(secret);
        // CurrentUser scope ties the ciphertext to this Windows account; another user or machine
        // profile cannot decrypt it, and Unprotect then returns null.
        byte[] cipher = ProtectedData.Protect(plain, Entropy, DataProtectionScope.CurrentUser);
        // Base64 keeps the binary ciphertext storable as plain text in a config file.
        return System.Convert.ToBase64String(cipher);
    }

    /// <summary>
    /// Расшифровывает секрет, ранее зашифрованный <see cref="Protect(string)"/> под аккаунтом
    /// этого же пользователя. При пустом вводе или нечитаемом шифртексте (испорчен, не Base64,
    /// зашифрован другим пользователем) возвращается <c>null</c>.
    /// </summary>
    /// <param name="protectedSecret">Base64-строка шифртекста.</param>
    /// <returns>Открытый текст секрета; <c>null</c> при пустом вводе или нечитаемом
    /// шифртексте.</returns>
    public static string? Unprotect(string protectedSecret)
    {
        if (string.IsNullOrEmpty(protectedSecret))
        {
            return null;
        }

        // Both bad Base64 and a failed decryption are reported as null, so callers cannot tell
        // them apart from empty input.
        try
        {
            var cipher = System.Convert.FromBase64String(protectedSecret);
            // Entropy must be byte-for-byte identical to the value used when protecting; changing
            // it makes every saved secret unreadable.
            var plain = ProtectedData.Unprotect(cipher, Entropy, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(plain);
        }
        catch (FormatException)
        {
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }
}
