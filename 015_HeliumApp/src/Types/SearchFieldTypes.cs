/*
 * A static catalogue of searchable fields and of the operator choices for each kind of value,
 * built once when the class is first used. Each field pairs a shown name with a table.column
 * reference and an AdvancedSearchType. Each operator entry pairs shown text with one value of a
 * query-engine enum. The three field lists are built from the private TrackFields, and the two
 * narrower date lists from DateTypeOperators. Those base lists must therefore stay above the lists
 * built from them, because static field initializers run in textual order and a list read before
 * its initializer would still be null.
 */
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Types;

namespace Helium.App.Types;

/// <summary>
/// The fields and operators the smart-playlist editor, the filter bars of the browse pages and the global filter
/// offer. A field's DbField is the library column the query engine (QueryEngine) compares, as table.column of the
/// tables the FROM generator joins; the operator lists hold each operator of the query engine's enums once.
/// </summary>
public static class SearchFieldTypes
{
    /// <summary>
    /// Every field is built through this helper, and the order of TrackFields is the order shown.
    /// Most DbField values are tbldetail columns, but lyrics, album review, the two ratings,
    /// favourite and the play date point at their own tables. One Boolean field stores
    /// "tblid.idtype=1", a column with a comparison attached rather than a bare column. Only
    /// SearchFields appends the "(" and ")" entries, whose DbField equals their name. The two
    /// filter lists are separate copies made by ToList, so adding or removing entries in one list
    /// leaves the others unchanged.
    /// </summary>
    private static AdvancedSearchField Field(string name, string dbField, AdvancedSearchType type) =>
        new AdvancedSearchField { Name = name, DbField = dbField, FieldType = type };

    /// <summary>The track fields, in the order the field lists show them.</summary>
    private static readonly List<AdvancedSearchField> TrackFields = new()
    {
        Field("Artist", "tbldetail.artist", AdvancedSearchType.Textual),
        Field("Title", "tbldetail.title", AdvancedSearchType.Textual),
        Field("Album", "tbldetail.album", AdvancedSearchType.Textual),
        Field("Album artist", "tbldetail.albumartist", AdvancedSearchType.Textual),
        Field("Genre", "tbldetail.genre", AdvancedSearchType.Textual),
        Field("Label", "tbldetail.publisher", AdvancedSearchType.Textual),
        Field("Composer", "tbldetail.composer", AdvancedSearchType.Textual),
        Field("Conductor", "tbldetail.conductor", AdvancedSearchType.Textual),
        Field("Lyricist", "tbldetail.lyricist", AdvancedSearchType.Textual),
        Field("Comment", "tbldetail.comment", AdvancedSearchType.Textual),
        Field("Subtitle", "tbldetail.subtitle", AdvancedSearchType.Textual),
        Field("Album subtitle", "tbldetail.albumsubtitle", AdvancedSearchType.Textual),
        Field("Remix", "tbldetail.remix", AdvancedSearchType.Textual),
        Field("Mood", "tbldetail.mood", AdvancedSearchType.Textual),
        Field("Tempo", "tbldetail.tempo", AdvancedSearchType.Textual),
        Field("Situation", "tbldetail.situation", AdvancedSearchType.Textual),
        Field("Preference", "tbldetail.preference", AdvancedSearchType.Textual),
        Field("Grouping", "tbldetail.grouping", AdvancedSearchType.Textual),
        Field("Part of series", "tbldetail.partofseries", AdvancedSearchType.Textual),
        Field("Catalog number", "tbldetail.catalog_id", AdvancedSearchType.Textual),
        Field("ISRC", "tbldetail.isrc", AdvancedSearchType.Textual),
        Field("Language", "tbldetail.lang", AdvancedSearchType.Textual),
        Field("Media", "tbldetail.media", AdvancedSearchType.Textual),
        Field("Copyright", "tbldetail.copyright", AdvancedSearchType.Textual),
        Field("Encoded by", "tbldetail.encoded_by", AdvancedSearchType.Textual),
        Field("Key", "tbldetail.tkey", AdvancedSearchType.Textual),
        Field("Path", "tbldetail.path", AdvancedSearchType.Textual),
        Field("Filename", "tbldetail.filename", AdvancedSearchType.Textual),
        Field("Custom 1", "tbldetail.custom1", AdvancedSearchType.Textual),
        Field("Custom 2", "tbldetail.custom2", AdvancedSearchType.Textual),
        Field("Custom 3", "tbldetail.custom3", AdvancedSearchType.Textual),
        Field("Custom 4", "tbldetail.custom4", AdvancedSearchType.Textual),
        Field("Custom 5", "tbldetail.custom5", AdvancedSearchType.Textual),
        Field("Custom 6", "tbldetail.custom6", AdvancedSearchType.Textual),
        Field("Custom 7", "tbldetail.custom7", AdvancedSearchType.Textual),
        Field("Custom 8", "tbldetail.custom8", AdvancedSearchType.Textual),
        Field("Custom 9", "tbldetail.custom9", AdvancedSearchType.Textual),
        Field("Custom 10", "tbldetail.custom10", AdvancedSearchType.Textual),
        Field("Lyrics", "tbllyrics.lyrics", AdvancedSearchType.Textual),
        Field("Album review", "tblalbumreview.albumreview", AdvancedSearchType.Boolean),
        Field("Release year", "tbldetail.relyear", AdvancedSearchType.Numeric),
        Field("Recording year", "tbldetail.recyear", AdvancedSearchType.Numeric),
        Field("BPM", "tbldetail.bpm", AdvancedSearchType.Numeric),
        Field("Bitrate", "tbldetail.bitrate", AdvancedSearchType.Numeric),
        Field("Track number", "tbldetail.current_track", AdvancedSearchType.Numeric),
        Field("CD number", "tbldetail.current_cd", AdvancedSearchType.Numeric),
        Field("Play count", "tbldetail.playcounter", AdvancedSearchType.Numeric),
        Field("Rating", "tblrating.rating", AdvancedSearchType.Rating),
        Field("Album rating", "tblalbumrating.rating", AdvancedSearchType.Rating),
        Field("Favourite", "tblrating.isfavourite", AdvancedSearchType.Boolean),
        Field("Has lyrics", "tbldetail.haslyrics", AdvancedSearchType.Boolean),
        Field("Has MusicBrainz id", "tblid.idtype=1", AdvancedSearchType.Boolean),
        Field("Release type", "tbldetail.releasetype", AdvancedSearchType.ReleaseType),
        Field("Quality", "tbldetail.quality", AdvancedSearchType.Quality),
        Field("Length", "tbldetail.songlength", AdvancedSearchType.SongLength),
        Field("File type", "tbldetail.itemtype", AdvancedSearchType.FileType),
        Field("Added", "tbldetail.addeddate", AdvancedSearchType.Date),
        Field("Last played", "tbldetail.lastplayed", AdvancedSearchType.Date),
        Field("Played on", "tblhistory.playeddate", AdvancedSearchType.Date),
    };

    /// <summary>The smart-playlist editor's fields: the track fields and the two brackets that group conditions.</summary>
    public static List<AdvancedSearchField> SearchFields { get; } = TrackFields
        .Concat(new[] { Field("(", "(", AdvancedSearchType.OpenPara), Field(")", ")", AdvancedSearchType.ClosePara) })
        .ToList();

    /// <summary>The browse pages' filter bar.</summary>
    public static List<AdvancedSearchField> SearchFieldsFilter { get; } = TrackFields.ToList();

    /// <summary>The global filter.</summary>
    public static List<AdvancedSearchField> SearchFieldsForFilter { get; } = TrackFields.ToList();

    /// <summary>
    /// The two words that join conditions: "and" first, then "or".
    /// </summary>
    public static List<ExpressionCombineField> ExpressionSeparatorFields { get; } = new()
    {
        new ExpressionCombineField { Name = "and", CombineType = ExpressionCombineType.And },
        new ExpressionCombineField { Name = "or", CombineType = ExpressionCombineType.Or },
    };

    /// <summary>
    /// Eight text operators: the four match tests, their starts-with and ends-with variants, and
    /// two emptiness tests.
    /// </summary>
    public static List<TextualArgumentField> TextualContentOperators { get; } = new()
    {
        new TextualArgumentField { Name = "contains", Operator = TextOperators.Contains },
        new TextualArgumentField { Name = "does not contain", Operator = TextOperators.DoesNotContain },
        new TextualArgumentField { Name = "is", Operator = TextOperators.Is },
        new TextualArgumentField { Name = "is not", Operator = TextOperators.IsNot },
        new TextualArgumentField { Name = "starts with", Operator = TextOperators.StartsWith },
        new TextualArgumentField { Name = "ends with", Operator = TextOperators.EndsWith },
        new TextualArgumentField { Name = "is empty", Operator = TextOperators.IsEmpty },
        new TextualArgumentField { Name = "is not empty", Operator = TextOperators.IsNotEmpty },
    };

    /// <summary>
    /// Numeric operators. Five compare values, IsInTheRange among them, and the last two test for
    /// emptiness.
    /// </summary>
    public static List<NumericalArgumentField> NumericalContentOperators { get; } = new()
    {
        new NumericalArgumentField { Name = "is", Operator = ValueOperators.Is },
        new NumericalArgumentField { Name = "is not", Operator = ValueOperators.IsNot },
        new NumericalArgumentField { Name = "is at least", Operator = ValueOperators.IsAtLeast },
        new NumericalArgumentField { Name = "is at most", Operator = ValueOperators.IsAtMost },
        new NumericalArgumentField { Name = "is in the range", Operator = ValueOperators.IsInTheRange },
        new NumericalArgumentField { Name = "is empty", Operator = ValueOperators.IsEmpty },
        new NumericalArgumentField { Name = "is not empty", Operator = ValueOperators.IsNotEmpty },
    };

    public static List<BoolArgumentField> BoolContentOperators { get; } = new()
    {
        new BoolArgumentField { Name = "is true", Operator = BoolOperators.True },
        new BoolArgumentField { Name = "is false", Operator = BoolOperators.False },
    };

    /// <summary>
    /// The same seven operator kinds as the numeric list, but the emptiness tests read "is not
    /// rated" for IsEmpty and "is rated" for IsNotEmpty.
    /// </summary>
    public static List<RatingArgumentField> RatingContentOperators { get; } = new()
    {
        new RatingArgumentField { Name = "is", Operator = RatingOperators.Is },
        new RatingArgumentField { Name = "is not", Operator = RatingOperators.IsNot },
        new RatingArgumentField { Name = "is at least", Operator = RatingOperators.IsAtLeast },
        new RatingArgumentField { Name = "is at most", Operator = RatingOperators.IsAtMost },
        new RatingArgumentField { Name = "is in the range", Operator = RatingOperators.IsInTheRange },
        new RatingArgumentField { Name = "is not rated", Operator = RatingOperators.IsEmpty },
        new RatingArgumentField { Name = "is rated", Operator = RatingOperators.IsNotEmpty },
    };

    /// <summary>
    /// Release types offer only equality and inequality.
    /// </summary>
    public static List<ReleaseTypeArgumentField> ReleaseTypeContentOperators { get; } = new()
    {
        new ReleaseTypeArgumentField { Name = "is", Operator = ReleaseTypeOperators.Is },
        new ReleaseTypeArgumentField { Name = "is not", Operator = ReleaseTypeOperators.IsNot },
    };

    /// <summary>
    /// Quality offers the same seven operators, worded the same way as the numeric list.
    /// </summary>
    public static List<QualityArgumentField> QualityContentOperators { get; } = new()
    {
        new QualityArgumentField { Name = "is", Operator = QualityOperators.Is },
        new QualityArgumentField { Name = "is not", Operator = QualityOperators.IsNot },
        new QualityArgumentField { Name = "is at least", Operator = QualityOperators.IsAtLeast },
        new QualityArgumentField { Name = "is at most", Operator = QualityOperators.IsAtMost },
        new QualityArgumentField { Name = "is in the range", Operator = QualityOperators.IsInTheRange },
        new QualityArgumentField { Name = "is empty", Operator = QualityOperators.IsEmpty },
        new QualityArgumentField { Name = "is not empty", Operator = QualityOperators.IsNotEmpty },
    };

    /// <summary>
    /// Length has no emptiness tests, only the four comparisons and the range.
    /// </summary>
    public static List<LengthArgumentField> LengthContentOperators { get; } = new()
    {
        new LengthArgumentField { Name = "is", Operator = LengthOperators.Is },
        new LengthArgumentField { Name = "is not", Operator = LengthOperators.IsNot },
        new LengthArgumentField { Name = "is at least", Operator = LengthOperators.IsAtLeast },
        new LengthArgumentField { Name = "is at most", Operator = LengthOperators.IsAtMost },
        new LengthArgumentField { Name = "is in the range", Operator = LengthOperators.IsInTheRange },
    };

    /// <summary>
    /// Popularity uses the full set of seven, worded as in the numeric list.
    /// </summary>
    public static List<PopularityArgumentField> PopularityContentOperators { get; } = new()
    {
        new PopularityArgumentField { Name = "is", Operator = PopularityOperators.Is },
        new PopularityArgumentField { Name = "is not", Operator = PopularityOperators.IsNot },
        new PopularityArgumentField { Name = "is at least", Operator = PopularityOperators.IsAtLeast },
        new PopularityArgumentField { Name = "is at most", Operator = PopularityOperators.IsAtMost },
        new PopularityArgumentField { Name = "is in the range", Operator = PopularityOperators.IsInTheRange },
        new PopularityArgumentField { Name = "is empty", Operator = PopularityOperators.IsEmpty },
        new PopularityArgumentField { Name = "is not empty", Operator = PopularityOperators.IsNotEmpty },
    };

    /// <summary>
    /// File types offer only equality and inequality.
    /// </summary>
    public static List<FileTypeArgumentField> FileTypeContentOperators { get; } = new()
    {
        new FileTypeArgumentField { Name = "is", Operator = FileTypeOperators.Is },
        new FileTypeArgumentField { Name = "is not", Operator = FileTypeOperators.IsNot },
    };

    /// <summary>
    /// Dates word IsAtLeast and IsAtMost as "on or after" and "on or before". The last two entries,
    /// InTheLast and NotInTheLast, are the relative ones. The pattern "is not (InTheLast or
    /// NotInTheLast)" below removes both of them, leaving the first seven for the global filter,
    /// while the filter bar gets a copy of all nine.
    /// </summary>
    public static List<DateArgumentField> DateTypeOperators { get; } = new()
    {
        new DateArgumentField { Name = "is", Operator = DateOperators.Is },
        new DateArgumentField { Name = "is not", Operator = DateOperators.IsNot },
        new DateArgumentField { Name = "is on or after", Operator = DateOperators.IsAtLeast },
        new DateArgumentField { Name = "is on or before", Operator = DateOperators.IsAtMost },
        new DateArgumentField { Name = "is in the range", Operator = DateOperators.IsInTheRange },
        new DateArgumentField { Name = "is empty", Operator = DateOperators.IsEmpty },
        new DateArgumentField { Name = "is not empty", Operator = DateOperators.IsNotEmpty },
        new DateArgumentField { Name = "is in the last", Operator = DateOperators.InTheLast },
        new DateArgumentField { Name = "is not in the last", Operator = DateOperators.NotInTheLast },
    };

    /// <summary>The global filter's date operators: its rows hold dates, no amount and unit, so "in the last" is left out.</summary>
    public static List<DateArgumentField> DateTypeOperatorsForFilter { get; } = DateTypeOperators
        .Where(x => x.Operator is not (DateOperators.InTheLast or DateOperators.NotInTheLast)).ToList();

    /// <summary>The filter bar's date operators: the same list (its panel has the amount and unit inputs too).</summary>
    public static List<DateArgumentField> DateTypeOperatorsFilter { get; } = DateTypeOperators.ToList();
}
