/*
 * Turns text of alternating name and id lines into credits tagged with one caller-supplied credit
 * type, keeping input order.
 */
using System;
using System.Collections.Generic;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;

namespace Helium.Core.Utils;

/// <summary>
/// Parses paired-line artist credit text that conveys "display name &lt;-&gt; credit id".
///
/// Wire format (per entry, repeated for each artist):
///     &lt;display name&gt;CRLF&lt;credit id&gt;CRLF
///
/// Each half of a pair is trimmed of NULs, spaces and tabs independently before use.
/// </summary>
public static class ArtistCreditParser
{
    private static readonly char[] TrimChars = ['\0', ' ', '\t'];

    /// <summary>
    /// Parses a credit blob for a single credit type (artist, composer, lyricist,
    /// etc.) into typed credit entries. <paramref name="text"/> is allowed to
    /// contain blank lines or odd line counts — those trailing bits are ignored
    /// rather than throwing.
    /// </summary>
    /// <remarks>
    /// Duplicate (name, creditId) pairs, compared case-insensitively, are skipped.
    /// </remarks>
    public static IReadOnlyList<ArtistCredit> Parse(string text, HeliumCreditType type)
    {
        // Null, empty or whitespace-only input yields an empty list without splitting.
        if (string.IsNullOrWhiteSpace(text))
            return [];

        // Both CRLF and bare LF endings are accepted, and empty entries are kept so the name and
        // id lines stay paired.
        var lines = text.Split(["\r\n", "\n"], StringSplitOptions.None);
        var result = new List<ArtistCredit>();
        var seen = new HashSet<(string CreditId, string Name)>();

        // Iterate in pairs so a stale trailing empty line never becomes a bogus entry.
        for (int i = 1; i < lines.Length; i += 2)
        {
            // Example: "A\r\nid1\r\n" splits into "A", "id1", "", so only i = 1 runs and the
            // trailing empty line is dropped.
            var name = lines[i - 1].Trim(TrimChars);
            var creditId = lines[i].Trim(TrimChars);
            // An empty name is still accepted; only a blank id skips the pair.
            if (creditId.Length == 0)
                continue;

            // Keys are lowercased, so the first spelling seen is the one kept.
            if (!seen.Add((creditId.ToLowerInvariant(), name.ToLowerInvariant())))
                continue;

            result.Add(new ArtistCredit(name, creditId, type));
        }
        return result;
    }
}
