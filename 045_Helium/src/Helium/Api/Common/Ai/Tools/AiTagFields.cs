/*
 * Holds the table of track tags that the AI tagging tool can read and edit, with every value
 * passed around as a string. Each field reads its current value from an AiTagSource, checks a
 * proposed value, rewrites it into a standard form, and saves it either by folding it into an
 * UpdateTrackTagsRequest or through a direct ITrackService call. The builders share
 * invariant-culture parse and format helpers in which zero is shown as an empty string. The Fields
 * array is built once during static initialization, and ByName indexes it so that Find can look up
 * names without regard to case.
 */
using System.Linq;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.Types;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Common.Ai.Tools;

/// <summary>
/// One editable track tag for the AI tagging surface.
/// <para>
/// <paramref name="ApplyToRequest"/> folds the value into an
/// <see cref="UpdateTrackTagsRequest"/>; fields without it (rating, temperature,
/// initial key) are written through <paramref name="Write"/> instead.
/// </para>
/// </summary>
public sealed record AiTagField(
    string Name,
    Func<AiTagSource, string> GetValue,
    Func<string, string?> Validate,
    Func<string, string> Normalize,
    Action<UpdateTrackTagsRequest, string>? ApplyToRequest = null,
    Func<ITrackService, int, string, Task>? Write = null);

/// <summary>
/// Validate returns null when a value is acceptable and an error message otherwise. Normalize,
/// ApplyToRequest and Write use throwing Parse helpers, so they expect a value that has already
/// passed Validate. An empty string means clear the tag.
/// </summary>
public static class AiTagFields
{
    /// <summary>
    /// This limit applies to the Text and AlbumText fields and is measured in UTF-16 characters
    /// through string.Length.
    /// </summary>
    private const int MaxTextLength = 500;
    /// <summary>
    /// This is the only length limit on InitialKey, which is not otherwise checked or normalized.
    /// </summary>
    private const int MaxKeyLength = 10;

    /// <summary>All field names, in table order.</summary>
    public static IEnumerable<string> Names => Fields.Select(f => f.Name);

    /// <summary>
    /// The name is trimmed, and ByName compares it without regard to case, so " artist " finds
    /// Artist. An unknown name returns null, while a null name throws on Trim.
    /// </summary>
    public static AiTagField? Find(string name)
        => ByName.GetValueOrDefault(name.Trim());

    /// <summary>"Artist, Title, Subtitle, ..." for the tool description.</summary>
    public const string FieldNameList = "Artist, Title, Subtitle, Remix, Album, Genre, Comment, CatalogNumber, ReleaseYear, Bpm, "
        + "TrackNumber, CdNumber, AlbumArtist, Publisher, ReleaseType, Rating, Temperature, InitialKey";

    // --- builders ---

    private static AiTagField Text(string name, Func<TrackViewModel, string?> get, Action<UpdateTrackTagsRequest, string> apply)
        => new(name,
            s => get(s.Track) ?? string.Empty,
            v => v.Length > MaxTextLength ? $"{name} cannot be longer than {MaxTextLength} characters." : null,
            v => v,
            apply);

    /// <summary>
    /// A track with no album reads as an empty string here, but the written value still goes into
    /// the request.
    /// </summary>
    private static AiTagField AlbumText(string name, Func<AlbumViewModel, string?> get, Action<UpdateTrackTagsRequest, string> apply)
        => new(name,
            s => s.Album is { } a ? (get(a) ?? string.Empty) : string.Empty,
            v => v.Length > MaxTextLength ? $"{name} cannot be longer than {MaxTextLength} characters." : null,
            v => v,
            apply);

    /// <summary>Valid release type names (all but Unknown and All).</summary>
    public static readonly string ReleaseTypeNames = string.Join(", ",
        Enum.GetNames<ReleaseType>().Where(n => n is not "Unknown" and not "All"));

    /// <summary>
    /// Unknown and All read as empty. Writing an empty value stores Unknown, which clears the type.
    /// Normalize swaps a value typed in another case or with spaces for the enum's own name.
    /// ApplyToRequest sets null only for a value that Validate would have rejected.
    /// </summary>
    private static AiTagField ReleaseTypeField() => new(
        nameof(ReleaseType),
        s => s.Album is { ReleaseType: not ReleaseType.Unknown and not ReleaseType.All } a
            ? a.ReleaseType.ToString()
            : string.Empty,
        v => v.Length == 0 || TryParseReleaseType(v, out _) ? null : "ReleaseType must be one of: " + ReleaseTypeNames + ".",
        v => v.Length == 0 ? string.Empty
            : TryParseReleaseType(v, out var type) ? type.ToString() : v,
        ApplyToRequest: (r, v) =>
            r.ReleaseType = v.Length == 0
                ? (int)ReleaseType.Unknown
                : TryParseReleaseType(v, out var type) ? (int)type : (int?)null);

    /// <summary>
    /// Accepts the enum NAME, case-insensitively and ignoring spaces.
    /// Numbers are NOT accepted: a digit in a release-type field is far more likely a stray
    /// than an intended type.
    /// </summary>
    private static bool TryParseReleaseType(string value, out ReleaseType type)
        => Enum.TryParse(value.Replace(" ", string.Empty), ignoreCase: true, out type)
        && Enum.IsDefined(type)
        && type is not (ReleaseType.Unknown or ReleaseType.All)
        && !int.TryParse(value, out _);

    // --- star ratings (0.5 steps, 0 = none) over the 0-10 half-star storage ---

    private static AiTagField Rating() => new(
        nameof(Rating),
        s => FormatStars(AiRating.ToStars(s.Track.Rating)),
        v => v.Length == 0 || TryParseStars(v, out double stars) && stars >= 0 && stars <= 5 && stars * 2 == Math.Round(stars * 2)
            ? null
            : "Rating must be 0-5 stars in 0.5 steps (empty or 0 clears it).",
        v => v.Length == 0 ? string.Empty : FormatStars(ParseStars(v)),
        Write: (service, trackId, v) => service.SetRating(trackId, (int)Math.Round((v.Length == 0 ? 0 : ParseStars(v)) * 2)));

    // --- temperature (whole numbers 0-10, 0 = not set) ---

    private static AiTagField Temperature() => new(
        nameof(Temperature),
        s => s.Track.Temperature > 0f ? FormatStars(Math.Round(s.Track.Temperature, 1)) : string.Empty,
        // Empty and 0 both mean "not set".
        v => v.Length == 0 || TryParseWhole(v, out int temp) && temp >= 0 && temp <= 10
            ? null
            : "Temperature must be a whole number 0-10 (0 = not set, 1 = Ambient ... 10 = Full Party).",
        v => v.Length == 0 ? string.Empty : FormatWhole(ParseWhole(v)),
        Write: (service, trackId, v) =>
        {
            // An empty value stores 0, which means not set. For example, "7" stores 7. The read
            // side rounds the stored float to one decimal, so a stored non-whole value can read
            // back in a form that Validate would reject.
            service.SetTemperature(trackId, v.Length == 0 ? 0 : ParseWhole(v));
            // SetTemperature is called without awaiting anything, so a completed task is returned
            // to fit the Func<..., Task> signature of Write.
            return Task.CompletedTask;
        });

    // --- initial key ---

    private static AiTagField InitialKey() => new(
        nameof(InitialKey),
        s => s.Track.InitialKey?.Trim() ?? string.Empty,
        v => v.Length > MaxKeyLength ? $"{nameof(InitialKey)} cannot be longer than {MaxKeyLength} characters." : null,
        v => v,
        Write: (service, trackId, v) => { service.SetInitialKey(trackId, v); return Task.CompletedTask; });

    // --- numbers ---

    private static AiTagField Number(string name, Func<TrackViewModel, int> get, int min, int max,
        Action<UpdateTrackTagsRequest, int> apply) => new(
        name,
        s => FormatWhole(get(s.Track)),
        v => v.Length == 0 || TryParseWhole(v, out int n) && n >= min && n <= max
            ? null
            : $"{name} must be a whole number between {min} and {max} (empty or 0 clears it).",
        v => v.Length == 0 ? string.Empty : FormatWhole(ParseWhole(v)),
        ApplyToRequest: (r, v) => apply(r, v.Length == 0 ? 0 : ParseWhole(v)));

    // Strict parse: "11.5" stays invalid.
    private static bool TryParseWhole(string value, out int number)
        => int.TryParse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number);

    /// <summary>
    /// This throws FormatException on anything that is not an integer, so callers check for empty
    /// input or rely on Validate first. NumberStyles.Integer allows a leading sign and surrounding
    /// whitespace, so "-5" parses here and is then rejected by the range check in Number.
    /// </summary>
    private static int ParseWhole(string value)
        => int.Parse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Zero and negative numbers render as empty, which matches the rule that 0 clears a field. For
    /// example, a ReleaseYear of 0 reads as "".
    /// </summary>
    private static string FormatWhole(int number)
        => number > 0 ? number.ToString(System.Globalization.CultureInfo.InvariantCulture) : string.Empty;

    /// <summary>Accepts a comma or a dot as decimal separator ("4,5", "4.5") and parses per InvariantCulture.</summary>
    private static bool TryParseStars(string value, out double stars)
        => double.TryParse(value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out stars);

    /// <summary>
    /// The comma is replaced first so that both separators work. For example, "4,5" parses to 4.5,
    /// and the Rating Write doubles and rounds it to 9 half-stars. Validation rejects "4.3" because
    /// 8.6 is not a whole number of half-stars.
    /// </summary>
    private static double ParseStars(string value)
        => double.Parse(value.Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// The "0.#" format keeps at most one decimal, so 4.5 gives "4.5" and 4.0 gives "4". Zero and
    /// negative values give an empty string, so a track with no rating reads as empty.
    /// </summary>
    private static string FormatStars(double stars)
        => stars > 0 ? stars.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) : string.Empty;

    // --- the table ---

    private static readonly AiTagField[] Fields =
    [
        Text("Artist", t => t.Artist, (r, v) => r.Artist = v),
        Text("Title", t => t.Title, (r, v) => r.Title = v),
        Text("Subtitle", t => t.Subtitle, (r, v) => r.Subtitle = v),
        Text("Remix", t => t.Remix, (r, v) => r.Remix = v),
        Text("Album", t => t.AlbumName, (r, v) => r.Album = v),
        Text("Genre", t => t.Genres is null ? null : string.Join("; ", t.Genres.Select(g => g.Name)), (r, v) => r.Genre = v),
        Text("Comment", t => t.Comment, (r, v) => r.Comment = v),
        Text("CatalogNumber", t => t.CatalogNumber, (r, v) => r.CatalogNumber = v),
        Number("ReleaseYear", t => t.ReleaseYear, 0, 9999, (r, v) => r.Year = v),
        // Bpm is read through ParseBpm and rounded to a whole number.
        Number("Bpm", t => (int)Math.Round(AiTrackFilter.ParseBpm(t.Bpm) ?? 0), 0, 999, (r, v) => r.Bpm = v),
        Number("TrackNumber", t => t.CurrentTrack ?? 0, 0, 999, (r, v) => r.TrackNumber = v),
        Number("CdNumber", t => t.CurrentCd ?? 0, 0, 999, (r, v) => r.CdNumber = v),
        AlbumText("AlbumArtist", a => a.AlbumArtist, (r, v) => r.AlbumArtist = v),
        // Publisher is read from the track's label name.
        Text("Publisher", t => t.LabelName, (r, v) => r.Publisher = v),
        ReleaseTypeField(),
        Rating(),
        Temperature(),
        InitialKey(),
    ];

    /// <summary>
    /// ToDictionary throws on two names that differ only in case, so adding a clashing field fails
    /// during type initialization. This field must stay below Fields, because static initializers
    /// run in textual order and Fields would otherwise still be null here.
    /// </summary>
    private static readonly Dictionary<string, AiTagField> ByName =
        Fields.ToDictionary(f => f.Name, StringComparer.OrdinalIgnoreCase);
}
