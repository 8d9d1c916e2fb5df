/*
 * Classifies Discogs credit role strings and decides which tracks a credit covers. SplitRoles
 * breaks a comma-delimited role into parts while keeping bracketed details whole. IsMusicianRole
 * rejects any role that matches an involvement keyword, then looks for performer keywords before
 * the first bracket. AppliesToTrack matches a selector list against a position by parsing both
 * into disc, side and track keys and comparing them in that order. Where parsing fails, it falls
 * back to case-insensitive text equality. The only state is the static regexes, which are built
 * once and never changed.
 */
using System.Text.RegularExpressions;

namespace Helium.Downloading.Discogs;

/// <summary>Classifies Discogs credit roles.</summary>
public static partial class DiscogsCreditHelper
{
    /// <summary>
    /// IsMusicianRole checks this list first, so a role matching both lists counts as involved; for
    /// example, "Bass Programming" is rejected by "programm".
    /// </summary>
    private static readonly Regex InvolvedRegex = KeywordRegex(
        "produc", "co-produc", "engineer", "mix", "remix", "master", "written", "writer", "compos",
        "lyric", "music by", "words by", "arrang", "programm", "recorded", "recording", "edited",
        "editor", "design", "photo", "artwork", "art direction", "art by", "illustrat", "liner notes",
        "management", "a&r", "lacquer", "cut by", "coordinat", "executive", "conductor", "directed",
        "director", "publish", "copyright", "legal", "booking", "layout", "sleeve", "translated",
        "supervis", "technician", "tour", "manufactur", "distribut", "licens", "compiled", "sampled",
        "dj mix");

    /// <summary>
    /// Keywords match only at the start of a word, so "bass" also matches "Bassoon", but "rap" does
    /// not match inside "Trapeze".
    /// </summary>
    private static readonly Regex MusicianRegex = KeywordRegex(
        "vocal", "voice", "choir", "chorus", "rap", "mc", "beatbox", "whistl", "guitar", "bass",
        "drum", "percussion", "cymbal", "timpani", "conga", "bongo", "tabla", "keyboard", "piano",
        "synth", "organ", "clavinet", "harpsichord", "rhodes", "mellotron", "moog", "sampler",
        "theremin", "vibraphone", "marimba", "xylophone", "glockenspiel", "sax", "trumpet", "cornet",
        "flugelhorn", "trombone", "tuba", "horn", "flute", "piccolo", "clarinet", "oboe", "bassoon",
        "recorder", "harmonica", "accordion", "bandoneon", "violin", "viola", "cello", "fiddle",
        "strings", "double bass", "contrabass", "harp", "banjo", "mandolin", "ukulele", "sitar",
        "bouzouki", "lute", "zither", "dulcimer", "bagpipes", "didgeridoo", "turntables", "scratches",
        "performer", "instruments", "musician", "orchestra", "ensemble", "band", "soloist", "featuring");

    /// <summary>Splits top-level comma-delimited roles, preserving commas inside Discogs' detail brackets.</summary>
    public static IReadOnlyList<string> SplitRoles(string role)
    {
        if (string.IsNullOrWhiteSpace(role)) return [];
        List<string> roles = [];
        // Depth counts the open brackets. A stray ']' is clamped to zero so it cannot push depth
        // negative and keep later commas from splitting. "Bass [Fretless, Electric], Vocals"
        // yields "Bass [Fretless, Electric]" and "Vocals"; an unclosed '[' keeps every later
        // comma.
        int depth = 0;
        int start = 0;
        for (int i = 0; i < role.Length; i++)
        {
            switch (role[i])
            {
                case '[':
                    depth++;
                    break;
                case ']':
                    depth = Math.Max(0, depth - 1);
                    break;
                case ',' when depth == 0:
                    AddRole(role[start..i]);
                    start = i + 1;
                    break;
            }
        }

        // This adds the text after the last top-level comma; empty parts, such as one after a
        // trailing comma, are dropped.
        AddRole(role[start..]);
        return roles;

        void AddRole(string part)
        {
            string trimmedRole = part.Trim();
            if (trimmedRole.Length > 0) roles.Add(trimmedRole);
        }
    }

    /// <summary>Matches credited performers while excluding other named contributors.</summary>
    public static bool IsMusicianRole(string role)
    {
        // The involvement test scans the whole string, details included, but the performer test
        // uses only the text before '['. So "Other [Bass Player]" is not a musician.
        if (string.IsNullOrWhiteSpace(role) || InvolvedRegex.IsMatch(role)) return false;
        int bracket = role.IndexOf('[');
        string lineupPart = bracket >= 0 ? role[..bracket] : role;
        return MusicianRegex.IsMatch(lineupPart);
    }

    /// <summary>Determines whether a Discogs <c>tracks</c> selector covers a release position.</summary>
    public static bool AppliesToTrack(string? tracks, string position)
    {
        // A missing selector means the credit covers every track, while a blank position never
        // matches a non-blank selector.
        if (string.IsNullOrWhiteSpace(tracks)) return true;
        if (string.IsNullOrWhiteSpace(position)) return false;

        string[] selectors = tracks.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        foreach (string selector in selectors)
        {
            // In a range like "A1 to A3", both ends and the position must all parse, giving
            // (0,"A",1) ≤ (0,"A",2) ≤ (0,"A",3) for "A2". An unparsable range never falls back to
            // text comparison.
            string[] range = selector.Split(" to ", 2, StringSplitOptions.TrimEntries);
            if (range.Length == 2)
            {
                if (TryParsePosition(range[0], out PositionKey first)
                    && TryParsePosition(range[1], out PositionKey last)
                    && TryParsePosition(position, out PositionKey current)
                    && first.CompareTo(current) <= 0
                    && current.CompareTo(last) <= 0)
                    return true;
            }
            else if (SamePosition(selector, position)) return true;
        }

        return false;
    }

    private static bool SamePosition(string a, string b)
    {
        if (TryParsePosition(a, out PositionKey x) && TryParsePosition(b, out PositionKey y))
            return x.CompareTo(y) == 0;
        // Used when either side does not parse as a position, for example "Video".
        return a.Equals(b, StringComparison.OrdinalIgnoreCase);
    }

    private static bool TryParsePosition(string value, out PositionKey key)
    {
        key = default;
        Match match = PositionRegex().Match(value.Trim());
        if (!match.Success) return false;

        // A missing disc or track defaults to 0, and a key needs a side or a track. "CD2-3" gives
        // (2,"",3). "A3a" gives (0,"A",3) because the trailing letter is discarded, so "A3a"
        // equals "A3b".
        int disc = match.Groups["disc"].Success ? int.Parse(match.Groups["disc"].Value) : 0;
        string side = match.Groups["side"].Value.ToUpperInvariant();
        int track = match.Groups["track"].Success ? int.Parse(match.Groups["track"].Value) : 0;
        if (side.Length == 0 && !match.Groups["track"].Success) return false;

        key = new PositionKey(disc, side, track);
        return true;
    }

    /// <summary>
    /// Each keyword is escaped and joined into one alternation with a leading word boundary only,
    /// so keywords act as word prefixes.
    /// </summary>
    private static Regex KeywordRegex(params IEnumerable<string> keywords) => new(
        @"\b(?:" + string.Join('|', keywords.Select(Regex.Escape)) + @")",
        RegexOptions.CultureInvariant | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private readonly record struct PositionKey(int Disc, string Side, int Track) : IComparable<PositionKey>
    {
        public int CompareTo(PositionKey other)
        {
            int byDisc = Disc.CompareTo(other.Disc);
            if (byDisc != 0) return byDisc;
            // Sides are already uppercased, so an ordinal comparison is enough; note that "AA"
            // sorts before "B".
            int bySide = string.Compare(Side, other.Side, StringComparison.Ordinal);
            return bySide != 0 ? bySide : Track.CompareTo(other.Track);
        }
    }

    [GeneratedRegex(@"^(?:(?:CD)?(?<disc>\d+)[-.])?(?<side>[A-Za-z]{0,2})(?<track>\d+)?[a-z]?$",
        RegexOptions.CultureInvariant | RegexOptions.IgnoreCase)]
    private static partial Regex PositionRegex();
}
