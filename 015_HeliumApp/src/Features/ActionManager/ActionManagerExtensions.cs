/*
 * Extension methods that turn action-manager field types, capitalization modes, delete-tag types
 * and action types into display names, script names and yes/no classifications. They also build
 * pieces of script text from a holder's field value. AsTtfFormattedField chooses how to render a
 * value by calling IsStringField and IsIntField, handles release type, temperature and rating with
 * their own formatting, and can wrap the result in the holder's prefix and suffix. ToBaseAction
 * and FromBaseAction copy the same twelve properties between a holder and ActionHolderBase. The
 * field-name lookups share one static ActionManagerFields instance.
 */
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Features.ActionManager.Holders;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.ActionManager;

public static class ActionManagerExtensions
{
    /// <summary>
    /// Created once and shared; both field lookups search its Fields list, and the first entry with
    /// a matching FieldType wins.
    /// </summary>
    private static readonly ActionManagerFields _availableFields = new ();

    public static string ToScriptName(this ActionManagerFieldType fieldType)
    {
        // A field whose ScriptName is X yields "track.X"; an unmatched type yields an empty string
        // rather than a bare "track." prefix.
        var foundField = _availableFields.Fields.FirstOrDefault(x => x.FieldType == fieldType);

        if (foundField is not null)
        {
            return $"track.{foundField.ScriptName}";
        }

        return string.Empty;
    }

    public static string ToDisplayName(this ActionManagerFieldType fieldType)
    {
        // Uses the same lookup as ToScriptName; an unmatched type gives an empty string.
        var foundField = _availableFields.Fields.FirstOrDefault(x => x.FieldType == fieldType);

        if (foundField is not null)
        {
            return foundField.DisplayName;
        }

        return string.Empty;
    }

    public static string ToDisplayName(this CapitalizationType mode)
    {
        // Any value not listed renders as "<unknown>".
        return mode switch
        {
            CapitalizationType.Lowercase => "Lowercase",
            CapitalizationType.Sentence => "Sentence",
            CapitalizationType.Uppercase => "Uppercase",
            CapitalizationType.Word => "Word",
            CapitalizationType.UserDefined => "User defined",
            _ => "<unknown>"
        };
    }

    /// <summary>
    /// Text-valued fields, which AsTtfFormattedField routes through TagToString. ReleaseType,
    /// Temperature, Rating, Pics, the numeric fields and anything unlisted give false.
    /// </summary>
    public static bool IsStringField(this ActionManagerFieldType fieldType)
    {
        return fieldType switch
        {
            ActionManagerFieldType.Artist => true,
            ActionManagerFieldType.Album => true,
            ActionManagerFieldType.Title => true,
            ActionManagerFieldType.Genre => true,
            ActionManagerFieldType.Subtitle => true,
            ActionManagerFieldType.Remix => true,
            ActionManagerFieldType.Tempo => true,
            ActionManagerFieldType.Mood => true,
            ActionManagerFieldType.Preference => true,
            ActionManagerFieldType.Situation => true,
            ActionManagerFieldType.ArtistSortOrder => true,
            ActionManagerFieldType.TitleSortOrder => true,
            ActionManagerFieldType.AlbumSortOrder => true,
            ActionManagerFieldType.Comment => true,
            ActionManagerFieldType.Composer => true,
            ActionManagerFieldType.Copyright => true,
            ActionManagerFieldType.EncodedBy => true,
            ActionManagerFieldType.Media => true,
            ActionManagerFieldType.Produced => true,
            ActionManagerFieldType.Publisher => true,
            ActionManagerFieldType.SoftwareSettings => true,
            ActionManagerFieldType.Lyricist => true,
            ActionManagerFieldType.AlbumSubtitle => true,
            ActionManagerFieldType.Language => true,
            ActionManagerFieldType.OrgArtist => true,
            ActionManagerFieldType.OrgTitle => true,
            ActionManagerFieldType.OrgLyricist => true,
            ActionManagerFieldType.BandOrchestra => true,
            ActionManagerFieldType.Conductor => true,
            ActionManagerFieldType.Custom1 => true,
            ActionManagerFieldType.Custom2 => true,
            ActionManagerFieldType.Custom3 => true,
            ActionManagerFieldType.Custom4 => true,
            ActionManagerFieldType.Custom5 => true,
            ActionManagerFieldType.Custom6 => true,
            ActionManagerFieldType.Custom7 => true,
            ActionManagerFieldType.Custom8 => true,
            ActionManagerFieldType.Custom9 => true,
            ActionManagerFieldType.Custom10 => true,
            ActionManagerFieldType.AlbumArtist => true,
            ActionManagerFieldType.Isrc => true,
            ActionManagerFieldType.InitialKey => true,
            ActionManagerFieldType.AlbumArtistSortOrder => true,
            ActionManagerFieldType.AlbumVersion => true,
            ActionManagerFieldType.PartOfSeries => true,
            ActionManagerFieldType.Lyrics => true,
            ActionManagerFieldType.Grouping => true,
            ActionManagerFieldType.Biography => true,
            ActionManagerFieldType.CatalogNumber => true,
            _ => false,
        };
    }

    /// <summary>
    /// Numeric fields, whose Content AsTtfFormattedField inserts as it is, without quotes.
    /// </summary>
    public static bool IsIntField(this ActionManagerFieldType fieldType)
    {
        return fieldType switch
        {
            ActionManagerFieldType.CurrentTrack => true,
            ActionManagerFieldType.TotalTracks => true,
            ActionManagerFieldType.CurrentCd => true,
            ActionManagerFieldType.TotalCds => true,
            ActionManagerFieldType.RecordingYear => true,
            ActionManagerFieldType.ReleaseYear => true,
            ActionManagerFieldType.Bpm => true,
            ActionManagerFieldType.OrgYear => true,
            _ => false,
        };
    }

    /// <summary>
    /// Only Pics counts as a picture field.
    /// </summary>
    public static bool IsPicsField(this ActionManagerFieldType fieldType)
    {
        return fieldType switch
        {
            ActionManagerFieldType.Pics => true,
            _ => false,
        };
    }

    private static string TemperatureToScriptValue(float temperature)
    {
        // A temperature of zero or below means there is no value, so the caller leaves its
        // fragment empty.
        if (temperature <= 0)
        {
            return string.Empty;
        }

        // Invariant culture keeps a '.' decimal separator whatever the locale, and the "f" makes a
        // float literal; for example, 2.5 becomes "2.5f".
        return temperature.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture) + "f" ;
    }

    private static string ReleaseTypeToString(ReleaseTypes releaseType)
    {
        // Gives the enum member in the qualified form the script expects; an unlisted value gives
        // an empty string, which AsTtfFormattedField treats as no value.
        return releaseType switch
        {
            ReleaseTypes.Album => "ReleaseTypes.Album",
            ReleaseTypes.Anthology => "ReleaseTypes.Anthology",
            ReleaseTypes.AudioBook => "ReleaseTypes.AudioBook",
            ReleaseTypes.Bootleg => "ReleaseTypes.Bootleg",
            ReleaseTypes.Compilation => "ReleaseTypes.Compilation",
            ReleaseTypes.Custom1 => "ReleaseTypes.Custom1",
            ReleaseTypes.Custom2 => "ReleaseTypes.Custom2",
            ReleaseTypes.Custom3 => "ReleaseTypes.Custom3",
            ReleaseTypes.Custom4 => "ReleaseTypes.Custom4",
            ReleaseTypes.Custom5 => "ReleaseTypes.Custom5",
            ReleaseTypes.DVD => "ReleaseTypes.DVD",
            ReleaseTypes.Digital => "ReleaseTypes.Digital",
            ReleaseTypes.EP => "ReleaseTypes.EP",
            ReleaseTypes.LivePerformance => "ReleaseTypes.LivePerformance",
            ReleaseTypes.Maxi => "ReleaseTypes.Maxi",
            ReleaseTypes.Sampler => "ReleaseTypes.Sampler",
            ReleaseTypes.SoundEffects => "ReleaseTypes.SoundEffects",
            ReleaseTypes.Soundtrack => "ReleaseTypes.Soundtrack",
            ReleaseTypes.Undefined => "ReleaseTypes.Undefined",
            ReleaseTypes.Video => "ReleaseTypes.Video",
            _ => string.Empty,
        };
    }

    /// <summary>
    /// Escapes backslashes and quotes so the text can sit inside a quoted literal of a generated script.
    /// </summary>
    public static string EscapeLiteral(this string text) =>
        text?.Replace("\\", "\\\\").Replace("\"", "\\\"");

    /// <summary>
    /// includeFieldName affects only ReleaseType, Temperature and Rating, which become assignments
    /// of the form "track.X = value"; string and numeric fields ignore it. A field type that
    /// matches no branch, such as Pics, leaves the value empty. That empty value is still wrapped
    /// in prefix and suffix when requested.
    /// </summary>
    public static string AsTtfFormattedField(this IActionManagerHolder holder, bool includePrefixAndSuffix, bool includeFieldName)
    {
        var value = string.Empty;

        // String fields go through TagToString with the holder's content escaped into a quoted
        // literal.
        if (IsStringField(holder.FieldType))
        {
            // Example: Content He said "hi" becomes host.RemoteCalls.TagToString(track, "He said
            // \"hi\""). A null Content escapes to null and interpolates as nothing.
            value = $"host.RemoteCalls.TagToString(track, \"{holder.Content.EscapeLiteral()}\")";
        }
        else if (holder.FieldType == ActionManagerFieldType.ReleaseType)
        {
            var releaseType = ReleaseTypeToString(holder.SelectedReleaseType);

            if (!string.IsNullOrEmpty(releaseType))
            {
                value = includeFieldName ? $"track.ReleaseType = {releaseType}" : $"{releaseType}";
            }
        }
        else if (holder.FieldType == ActionManagerFieldType.Temperature)
        {
            var temperature = TemperatureToScriptValue(holder.SelectedTemperature);

            if (!string.IsNullOrEmpty(temperature))
            {
                value = includeFieldName ? $"track.Temperature = {temperature}" : $"{temperature}";
            }
        }
        else if (holder.FieldType == ActionManagerFieldType.Rating)
        {
            var rating = holder.SelectedRating.ToString();

            if (!string.IsNullOrEmpty(rating))
            {
                value = includeFieldName ? $"track.Rating = {rating}" : $"{rating}";
            }
        }
        else if (IsIntField(holder.FieldType))
        {
            // Inserted exactly as typed, with no quoting or escaping.
            value = holder.Content;
        }

        if (!includePrefixAndSuffix)
        {
            return value;
        }

        // Example: with Prefix "(" and Suffix ")", a value v becomes "(v)".
        return $"{holder.Prefix}{value}{holder.Suffix}";
    }

    public static string ToDisplayName(this ActionDeleteTagTypes tagType)
    {
        // Unlisted tag types give an empty string.
        return tagType switch
        {
            ActionDeleteTagTypes.Apev2 => "Ape v2",
            ActionDeleteTagTypes.ID3v1 => "Id3 v1",
            ActionDeleteTagTypes.ID3v2 => "Id3 v2",
            ActionDeleteTagTypes.Lyrics3v2 => "Lyrics3 v2",
            ActionDeleteTagTypes.VorbisComments => "Vorbis comments",
            ActionDeleteTagTypes.Wav => "Wav",
            ActionDeleteTagTypes.Wma => "Wma",
            ActionDeleteTagTypes.AIFF => "AIFF",
            _ => string.Empty,
        };
    }

    public static bool ActionNeedsForEach(this ActionManagerActionType actionType)
    {
        // Returns true for the field-editing and calculation actions listed; RemoveAllTags,
        // RemoveTags and any unlisted type give false.
        return actionType switch
        {
            ActionManagerActionType.AddModifyField => true,
            ActionManagerActionType.RemoveAllTags => false,
            ActionManagerActionType.RemoveField => true,
            ActionManagerActionType.RemoveTags => false,
            ActionManagerActionType.FormatAllFields => true,
            ActionManagerActionType.SwitchFields => true,
            ActionManagerActionType.CopyField => true,
            ActionManagerActionType.CalculateBpm => true,
            ActionManagerActionType.CalculateBpmAndTemperature => true,
            ActionManagerActionType.CalculateAcoustId => true,
            ActionManagerActionType.AppendToField => true,
            ActionManagerActionType.ReplaceTextInField => true,
            ActionManagerActionType.CapitalizeField => true,
            ActionManagerActionType.CalculateTrackGain => true,
            ActionManagerActionType.CalculateMusicKey => true,
            _ => false,
        };
    }

    public static ActionHolderBase ToBaseAction(this IActionManagerHolder source)
    {
        // Copies only these twelve properties; no other state on the source holder is carried
        // over.
        return new ActionHolderBase
        {
            FieldType = source.FieldType,
            FieldTypeTo = source.FieldTypeTo,
            Content = source.Content,
            DeleteTagType = source.DeleteTagType,
            ActionType = source.ActionType,
            Cancelled = source.Cancelled,
            Prefix = source.Prefix,
            Suffix = source.Suffix,
            CapitalizationType = source.CapitalizationType,
            SelectedReleaseType = source.SelectedReleaseType,
            SelectedRating = source.SelectedRating,
            SelectedTemperature = source.SelectedTemperature,
        };
    }

    public static T FromBaseAction<T>(this ActionHolderBase source)
        where T : IActionManagerHolder, new()
    {
        // The reverse of ToBaseAction. The new() constraint lets any holder type be rebuilt, and a
        // round trip keeps exactly the same twelve properties.
        return new T
        {
            FieldType = source.FieldType,
            FieldTypeTo = source.FieldTypeTo,
            Content = source.Content,
            DeleteTagType = source.DeleteTagType,
            ActionType = source.ActionType,
            Cancelled = source.Cancelled,
            Prefix = source.Prefix,
            Suffix = source.Suffix,
            CapitalizationType = source.CapitalizationType,
            SelectedReleaseType = source.SelectedReleaseType,
            SelectedRating = source.SelectedRating,
            SelectedTemperature = source.SelectedTemperature,
        };
    }
}
