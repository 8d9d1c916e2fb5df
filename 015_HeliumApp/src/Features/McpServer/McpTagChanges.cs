/*
 * Checks batches of tag-change requests from MCP tools and turns them into planned changes, using
 * a table of field definitions that each know how to read a track's current value, validate a
 * requested string and write it. McpTagChangePlanner.Plan finds each request's field through
 * McpTagFields.TryGet, checks the value with that field's Validate, reads the old value with Read
 * and makes the new one canonical with Normalize, keeping only changes that differ. Every problem
 * is collected and thrown together, so either all requests are valid or nothing is planned. A
 * value must pass Validate before Normalize or Write see it, because those parse without checking.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Helium.App.Models.Types;
using ZalreLia.Abstractions.Types;
using NeonScripting.Models;

namespace Helium.App.Features.McpServer;

/// <summary>A validated, normalized change ready to be written.</summary>
public sealed record McpPlannedChange(int TrackId, string TrackLabel, McpTagField Field, string OldValue, string NewValue)
{
    /// <summary>
    /// Uses the field's canonical Name, not the spelling the caller sent, so the preview always
    /// shows the table's name.
    /// </summary>
    public McpTagChangePreview ToPreview()
    {
        return new McpTagChangePreview(TrackId, TrackLabel, Field.Name, OldValue, NewValue);
    }
}

/// <summary>
/// Validates and plans MCP tag change batches. Pure - no I/O - so it can be tested without the app.
/// </summary>
public static class McpTagChangePlanner
{
    /// <summary>
    /// Turns requested changes into the normalized planned changes.
    /// Any invalid request throws, so a batch is all-or-nothing. Changes that result in the value already stored are skipped.
    /// </summary>
    /// <param name="requests">The requested changes.</param>
    /// <param name="getTrack">Looks a track up by its id; returns null when it does not exist.</param>
    /// <param name="maxTracks">Largest number of distinct tracks allowed in one batch.</param>
    /// <exception cref="ArgumentException">Something is wrong with the batch.</exception>
    public static IReadOnlyList<McpPlannedChange> Plan(IReadOnlyCollection<McpTagChangeRequest> requests, Func<int, HeliumTrack?> getTrack, int maxTracks)
    {
        if (requests.Count == 0)
        {
            throw new ArgumentException("No changes supplied.");
        }

        // Counts tracks, not requests: five fields on one track count once against maxTracks.
        int distinctTracks = requests.Select(r => r.TrackId).Distinct().Count();
        // This limit is checked before any per-request work, so an oversized batch fails without
        // lookups or validation.
        if (distinctTracks > maxTracks)
        {
            throw new ArgumentException($"Too many tracks ({distinctTracks}). Split the update into batches of at most {maxTracks} tracks.");
        }

        var problems = new List<string>();
        var planned = new List<McpPlannedChange>();
        // Keyed on the canonical field name, so "bpm" and "Bpm" on one track count as the same
        // field.
        var seen = new HashSet<(int TrackId, string Field)>();

        foreach (McpTagChangeRequest request in requests)
        {
            if (!McpTagFields.TryGet(request.Field, out McpTagField? field))
            {
                problems.Add($"Track {request.TrackId}: unknown field '{request.Field}'. Allowed: {McpTagFields.FieldNameList}.");
                // Each rejected request skips the rest of its checks, so it adds exactly one
                // problem.
                continue;
            }

            // A pair stays in the set even if a later check rejects it, so a second request for it
            // is still reported as a duplicate.
            if (!seen.Add((request.TrackId, field.Name)))
            {
                problems.Add($"Track {request.TrackId}: field {field.Name} is changed more than once.");
                continue;
            }

            HeliumTrack? track = getTrack(request.TrackId);
            if (track is null)
            {
                problems.Add($"Track {request.TrackId}: not found in the library.");
                continue;
            }

            // A null value is handled as an empty string, which clears text fields and fails the
            // numeric validators.
            string requested = request.Value ?? string.Empty;
            string? validationError = field.Validate(requested);
            if (validationError is not null)
            {
                problems.Add($"Track {request.TrackId}: {validationError}");
                continue;
            }

            // Read turns the stored value into the same string form that Normalize produces, so
            // the two can be compared directly.
            string oldValue = field.Read(track);
            string newValue = McpTagFields.Normalize(field, requested);

            // Compared after normalizing: a stored Bpm of 120 reads as "120", and a request of
            // "120.0" normalizes to "120", so it is skipped as unchanged.
            if (string.Equals(oldValue, newValue, StringComparison.Ordinal))
            {
                continue;
            }

            // The label is built as "Artist - Title" and is used only for display in the preview.
            planned.Add(new McpPlannedChange(track.DetailId, track.Artist + " - " + track.Title, field, oldValue, newValue));
        }

        if (problems.Count > 0)
        {
            // Thrown only after every request has been checked, so the caller gets the whole list
            // of problems in one message.
            throw new ArgumentException("No changes were made. Fix these problems and try again:\n" + string.Join("\n", problems));
        }

        // This list can be empty when every request already matches the stored values; that is not
        // an error.
        return planned;
    }
}

/// <summary>A schema-validated MCP tag field - how to read it, validate a value, and write it.</summary>
public sealed record McpTagField(
    string Name,
    Func<HeliumTrack, string> Read,
    Func<string, string?> Validate,
    Action<NeonScriptTrack, string> Write);

/// <summary>The tag fields that MCP tools may change, with validation for each.</summary>
public static partial class McpTagFields
{
    /// <summary>
    /// Written out by hand and used only in the unknown-field message, so it is kept apart from the
    /// keys of Fields.
    /// </summary>
    public const string FieldNameList =
        "Artist, Title, Album, AlbumArtist, Genre, ReleaseYear, RecordingYear, Bpm, Composer, Comment, Mood, InitialKey, Publisher, Grouping, Rating, Temperature, TrackNumber, CdNumber, ReleaseType";
    /// <summary>
    /// Lists the accepted ReleaseType names for its error message and leaves out Undefined, which
    /// the parser refuses.
    /// </summary>
    public static readonly string ReleaseTypeNames = string.Join(", ", Enum.GetNames<ReleaseTypes>().Where(n => n != nameof(ReleaseTypes.Undefined)));

    /// <summary>
    /// Applies only to text fields; a value longer than this fails validation.
    /// </summary>
    private const int MaxTextLength = 1024;

    /// <summary>
    /// Lookups ignore case. Numeric fields read and write through InvariantCulture, so decimal
    /// separators do not depend on the machine's culture. Rating accepts 0-5 where twice the value
    /// is within 0.001 of a whole number: 3.5 gives 7 and passes, while 3.3 gives 6.6 and is
    /// refused.
    /// </summary>
    private static readonly Dictionary<string, McpTagField> Fields = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Artist"] = Text(nameof(HeliumTrack.Artist), t => t.Artist, (s, v) => s.Artist = v),
        ["Title"] = Text(nameof(HeliumTrack.Title), t => t.Title, (s, v) => s.Title = v),
        ["Album"] = Text(nameof(HeliumTrack.Album), t => t.Album, (s, v) => s.Album = v),
        ["AlbumArtist"] = Text(nameof(HeliumTrack.AlbumArtist), t => t.AlbumArtist, (s, v) => s.AlbumArtist = v),
        ["Genre"] = Text(nameof(HeliumTrack.Genre), t => t.Genre, (s, v) => s.Genre = v),
        ["Composer"] = Text(nameof(HeliumTrack.Composer), t => t.Composer, (s, v) => s.Composer = v),
        ["Comment"] = Text(nameof(HeliumTrack.Comment), t => t.Comment, (s, v) => s.Comment = v),
        ["Mood"] = Text(nameof(HeliumTrack.Mood), t => t.Mood, (s, v) => s.Mood = v),
        ["InitialKey"] = Text(nameof(HeliumTrack.InitialKey), t => t.InitialKey, (s, v) => s.InitialKey = v),
        ["Publisher"] = Text(nameof(HeliumTrack.Publisher), t => t.Publisher, (s, v) => s.Publisher = v),
        ["Grouping"] = Text(nameof(HeliumTrack.Grouping), t => t.Grouping, (s, v) => s.Grouping = v),
        ["ReleaseYear"] = Year(nameof(HeliumTrack.ReleaseYear), t => t.ReleaseYear, (s, v) => s.ReleaseYear = v),
        ["RecordingYear"] = Year(nameof(HeliumTrack.RecordingYear), t => t.RecordingYear, (s, v) => s.RecordingYear = v),
        ["TrackNumber"] = Integer("TrackNumber", t => t.CurrentTrack, (s, v) => s.CurrentTrack = v),
        ["CdNumber"] = Integer("CdNumber", t => t.CurrentCd, (s, v) => s.CurrentCd = v),
        ["Bpm"] = new McpTagField(nameof(HeliumTrack.Bpm),
            t => FormatNumber(t.Bpm),
            v => TryParseDouble(v, out double number) && number >= 0 && number <= 999
                ? null
                : "Bpm must be a number between 0 and 999.",
            (s, v) => s.Bpm = (float)ParseDouble(v)),
        ["Temperature"] = new McpTagField(nameof(HeliumTrack.Temperature),
            t => FormatNumber(t.Temperature),
            v => int.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) && n is >= 0 and <= 10
                ? null
                : "Temperature must be a whole number 0-10 (0 = not set, 1 = Ambient ... 10 = Full Party).",
            (s, v) => s.Temperature = int.Parse(v.Trim(), CultureInfo.InvariantCulture)),
        ["Rating"] = new McpTagField(nameof(HeliumTrack.Rating),
            t => McpRating.Format(McpRating.ToStars(t.Rating)),
            v => TryParseDouble(v, out double number) && number is >= 0 and <= 5 && Math.Abs((number * 2) - Math.Round(number * 2)) < 0.001
                ? null
                : "Rating must be 0-5 stars in 0.5 steps.",
            (s, v) => s.Rating = McpRating.FromStars(ParseDouble(v))),
        [nameof(HeliumTrack.ReleaseType)] = new McpTagField(nameof(HeliumTrack.ReleaseType),
            t => t.ReleaseType.ToString(),
            v => TryParseReleaseType(v, out _) ? null : "ReleaseType must be one of: " + ReleaseTypeNames + ".",
            (s, v) => s.ReleaseType = TryParseReleaseType(v, out var type) ? type : default),
    };

    /// <summary>
    /// A release type by its name ("Live Performance" or "liveperformance"); numbers and Undefined are refused.
    /// </summary>
    private static bool TryParseReleaseType(string value, out ReleaseTypes type)
        => Enum.TryParse(value.Replace(" ", string.Empty), ignoreCase: true, out type)
        && Enum.IsDefined(type)
        && type != ReleaseTypes.Undefined
        && !int.TryParse(value, out _);

    public static bool TryGet(string name, [NotNullWhen(true)] out McpTagField? field)
    {
        // Trims surrounding spaces, so " bpm " finds the Bpm field.
        return Fields.TryGetValue(name.Trim(), out field);
    }

    /// <summary>The value as it should be stored/shown for a field - e.g. "2021" -> "2021", "4" -> "4", rating back to a clean number.</summary>
    public static string Normalize(McpTagField field, string value)
    {
        // The parse here cannot fail because Plan validates first; the value is rounded to at most
        // two decimals, so "4.50" becomes "4.5".
        if (field.Name == nameof(HeliumTrack.Bpm) || field.Name == nameof(HeliumTrack.Rating))
        {
            return FormatNumber(ParseDouble(value));
        }

        if (field.Name == nameof(HeliumTrack.ReleaseType))
        {
            // Gives the enum's own spelling, so "live performance" is stored as "LivePerformance".
            return TryParseReleaseType(value, out ReleaseTypes type) ? type.ToString() : value;
        }

        if (field.Name is nameof(HeliumTrack.ReleaseYear) or nameof(HeliumTrack.RecordingYear) or "TrackNumber" or "CdNumber" or nameof(HeliumTrack.Temperature))
        {
            // Parsing and reformatting drop whitespace, signs and leading zeros: "007" becomes
            // "7".
            return int.Parse(value.Trim(), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }

        // Text is returned untrimmed, so " Foo" and "Foo" count as different values.
        return value;
    }

    private static McpTagField Text(string name, Func<HeliumTrack, string?> read, Action<NeonScriptTrack, string> write)
    {
        // A null stored value reads as empty, so setting an unset text field to "" counts as no
        // change.
        return new McpTagField(name, t => read(t) ?? string.Empty, v => v.Length > MaxTextLength ? $"{name} cannot be longer than {MaxTextLength} characters." : null, write);
    }

    private static McpTagField Year(string name, Func<HeliumTrack, int> read, Action<NeonScriptTrack, int> write)
    {
        // Year 0 is allowed as the value that clears the field; any other year must be between
        // 1000 and 2100.
        return new McpTagField(name,
            t => read(t).ToString(CultureInfo.InvariantCulture),
            v => int.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int year) && (year == 0 || year is >= 1000 and <= 2100)
                ? null
                : name + " must be a four-digit year (or 0 to clear).",
            (s, v) => write(s, int.Parse(v.Trim(), CultureInfo.InvariantCulture)));
    }

    private static McpTagField Integer(string name, Func<HeliumTrack, int> read, Action<NeonScriptTrack, int> write)
    {
        // Track and CD numbers are limited to 0-999.
        return new McpTagField(name,
            t => read(t).ToString(CultureInfo.InvariantCulture),
            v => int.TryParse(v.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number) && number is >= 0 and <= 999
                ? null
                : name + " must be a whole number between 0 and 999.",
            (s, v) => write(s, int.Parse(v.Trim(), CultureInfo.InvariantCulture)));
    }

    private static bool TryParseDouble(string value, out double result)
    {
        return double.TryParse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
    }

    private static double ParseDouble(string value)
    {
        return double.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    private static string FormatNumber(double value)
    {
        // Prints at most two decimals and no trailing zeros: 120 gives "120" and 120.456 gives
        // "120.46".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }
}
