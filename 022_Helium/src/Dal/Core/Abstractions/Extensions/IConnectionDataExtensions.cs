/*
 * Turns connection data into a short hexadecimal fingerprint that stays the same across runs.
 * GetHash joins the fields that identify a database of each type into one string, and the private
 * helper hashes it with a fixed seed instead of string.GetHashCode, which .NET may randomize per
 * process.
 */
namespace Helium.Dal.Core.Abstractions.Extensions;

using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;

/// <summary>
/// Extension methods for database connections.
/// </summary>
public static class IConnectionDataExtensions
{
    /// <summary>
    /// Even-index characters feed hash1 and odd-index ones feed hash2, each step multiplying by 33
    /// and XOR-ing the character. For "abc", 'a' and 'c' go to hash1 and 'b' to hash2, and at i = 2
    /// the break stops before reading str[3]. An empty string skips the loop and hashes to a
    /// seed-only value.
    /// </summary>
    private static int GetDeterministicHashCode(this string str)
    {
        var hash1 = 352654597;
        var hash2 = hash1;
        for (var i = 0; i < str.Length; i += 2)
        {
            hash1 = ((hash1 << 5) + hash1) ^ str[i];
            if (i == str.Length - 1)
            {
                break;
            }

            hash2 = ((hash2 << 5) + hash2) ^ str[i + 1];
        }
        return hash1 + (hash2 * 1566083941);
    }

    /// <summary>
    /// Gets the hash of the connection data.
    /// </summary>
    /// <param name="connectionData">The connection data.</param>
    public static string GetHash(this IConnectionData connectionData)
    {
        // Password never enters the key. SQL Server leaves out Port, SQLite uses only Filename,
        // and any other type hashes the empty string, so all such connections share one hash.
        var s = connectionData.DatabaseType switch
        {
            DatabaseTypes.SQLServer => $"{connectionData.DatabaseType}{connectionData.Database}{connectionData.Username}{connectionData.Server}",
            DatabaseTypes.MySQL => $"{connectionData.DatabaseType}{connectionData.Database}{connectionData.Username}{connectionData.Server}{connectionData.Port}",
            DatabaseTypes.SQLite => $"{connectionData.DatabaseType}{connectionData.Filename}",
            _ => string.Empty
        };

        var hashValue = s.GetDeterministicHashCode();
        // X on a negative int prints its two's-complement form, eight hex digits.
        return $"{hashValue:X}"; // hexadecimal value
    }
}
