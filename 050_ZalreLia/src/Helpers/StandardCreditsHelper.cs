/*
 * Turns credit tag values into one CRLF-joined string of alternating role and name lines, for
 * fixed involved-people fields read through a caller lookup and for performer entries; both paths
 * split values through SplitValues.
 */
using System.Text.RegularExpressions;

namespace ZalreLia.Helpers;

public static partial class StandardCreditsHelper
{
    public const string PerformerField = "PERFORMER";
    private const string DefaultPerformerRole = "performer";
    /// <summary>
    /// Output follows this list's order, so producers always come before engineers and so on.
    /// </summary>
    public static readonly IReadOnlyList<(string Source, string Role)> InvolvedPeopleFields =
    [
        ("PRODUCER", "producer"),
        ("ENGINEER", "engineer"),
        ("MIXER", "mix"),
        ("DJMIXER", "DJ-mix"),
        ("ARRANGER", "arranger")
    ];

    public static string BuildInvolvedPeople(Func<string, string?> getField)
    {
        var pairs = new List<string>();
        foreach (var (source, role) in InvolvedPeopleFields)
        {
            foreach (var name in SplitValues(getField(source)))
            {
                pairs.Add(role);
                pairs.Add(name);
            }
        }

        // An empty string results when no field yields a name.
        return string.Join("\r\n", pairs);
    }

    public static string BuildMusicianCredits(string? performers)
    {
        var pairs = new List<string>();
        foreach (var value in SplitValues(performers))
        {
            var match = PerformerRegex().Match(value);
            // "Jane Doe (piano)" gives role "piano" and name "Jane Doe"; "Jane Doe" alone gives
            // role "performer" and the whole value.
            pairs.Add(match.Success ? match.Groups["role"].Value.Trim() : DefaultPerformerRole);
            pairs.Add(match.Success ? match.Groups["name"].Value.Trim() : value);
        }

        return string.Join("\r\n", pairs);
    }

    /// <summary>
    /// Values split on NUL or semicolon; null, blank and empty pieces produce nothing.
    /// </summary>
    private static IEnumerable<string> SplitValues(string? value)
        => string.IsNullOrWhiteSpace(value)
            ? []
            : value.Split(['\0', ';'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

    /// <summary>
    /// The lazy name group leaves the final parenthesized text as the role, which cannot contain
    /// parentheses.
    /// </summary>
    [GeneratedRegex(@"^(?<name>.+?)\s*\((?<role>[^()]+)\)$", RegexOptions.CultureInvariant)]
    private static partial Regex PerformerRegex();
}
