/*
 * Models conditions for smart playlists and advanced search. A container pairs a limiter with a
 * list of condition rows. Each row names a field, with its database field and type, plus an
 * expression combine setting, and has one operator-and-parameter slot group for each kind of
 * field. Each small *ArgumentField class pairs a display name with one operator enum value.
 */
using ZalreLia.Abstractions.Types;
using System;

namespace Helium.Abstractions.Types
{
    /// <summary>
    /// Top-level definition: Limiter controls how many items are kept and in what order, and Items
    /// holds the condition rows.
    /// </summary>
    public class SmartPlaylistContainer
    {
        public SmartPlaylistLimiter Limiter { get; set; }
        public System.Collections.Generic.List<AdvancedSearchFieldHolder> Items { get; set; }
    }

    /// <summary>
    /// Named choice of ExpressionCombineType, held by each condition row.
    /// </summary>
    public class ExpressionCombineField
    {
        public string Name { get; set; }
        public ExpressionCombineType CombineType { get; set; }
    }

    public class AdvancedSearchField
    {
        public string Name { get; set; }
        /// <summary>
        /// Database field for this search field, kept apart from the display Name.
        /// </summary>
        public string DbField { get; set; }
        public AdvancedSearchType FieldType { get; set; }
    }

    public class TextualArgumentField
    {
        public string Name { get; set; }
        public TextOperators Operator { get; set; }
    }

    public class BoolArgumentField
    {
        public string Name { get; set; }
        public BoolOperators Operator { get; set; }
    }

    public class NumericalArgumentField
    {
        public string Name { get; set; }
        public ValueOperators Operator { get; set; }
    }

    public class RatingArgumentField
    {
        public string Name { get; set; }
        public RatingOperators Operator { get; set; }
    }

    public class ReleaseTypeArgumentField
    {
        public string Name { get; set; }
        public ReleaseTypeOperators Operator { get; set; }
    }

    public class QualityArgumentField
    {
        public string Name { get; set; }
        public QualityOperators Operator { get; set; }
    }

    public class LengthArgumentField
    {
        public string Name { get; set; }
        public LengthOperators Operator { get; set; }
    }

    public class PopularityArgumentField
    {
        public string Name { get; set; }
        public PopularityOperators Operator { get; set; }
    }

    public class FileTypeArgumentField
    {
        public string Name { get; set; }
        public FileTypeOperators Operator { get; set; }
    }

    public class DateArgumentField
    {
        public string Name { get; set; }
        public DateOperators Operator { get; set; }
    }

    public class AdvancedSearchFieldHolder
    {
        /// <summary>
        /// Chosen search field; its FieldType tells which slot group below belongs to the row.
        /// </summary>
        public AdvancedSearchField AdvancedSearchField { get; set; }
        /// <summary>
        /// How this row's condition combines with other rows.
        /// </summary>
        public ExpressionCombineField ExpressionCombineField { get; set; }

        // Textual argument
        public TextualArgumentField TextualOperator { get; set; }
        /// <summary>
        /// Free text compared with TextualOperator.
        /// </summary>
        public string TextualParam { get; set; }

        // Numeric argument
        public NumericalArgumentField NumericalOperator { get; set; }
        /// <summary>
        /// Nullable int bounds, so a second value can stay unset when only one is needed.
        /// </summary>
        public int? ValueParam1 { get; set; }
        public int? ValueParam2 { get; set; }

        // Bool argument
        public BoolArgumentField BoolOperator { get; set; }

        // Rating argument
        public RatingArgumentField RatingOperator { get; set; }
        /// <summary>
        /// Nullable bounds for rating conditions, compared with RatingOperator.
        /// </summary>
        public int? RatingParam1 { get; set; }
        public int? RatingParam2 { get; set; }

        // ReleaseType argument
        public ReleaseTypeArgumentField ReleaseTypeOperator { get; set; }
        /// <summary>
        /// A single value, unlike the paired bounds of the numeric groups.
        /// </summary>
        public int? ReleaseTypeParam { get; set; }

        // Quality argument
        public QualityArgumentField QualityOperator { get; set; }
        /// <summary>
        /// Nullable bounds for quality conditions.
        /// </summary>
        public int? QualityParam1 { get; set; }
        public int? QualityParam2 { get; set; }

        // Length argument
        public LengthArgumentField LengthOperator { get; set; }
        /// <summary>
        /// Length bounds are strings, unlike the int? bounds of the other groups, so whoever reads
        /// them must parse them.
        /// </summary>
        public string LengthParam1 { get; set; }
        public string LengthParam2 { get; set; }

        // Popularity argument
        public PopularityArgumentField PopularityOperator { get; set; }
        /// <summary>
        /// Nullable bounds for popularity conditions.
        /// </summary>
        public int? PopularityParam1 { get; set; }
        public int? PopularityParam2 { get; set; }

        // FileType argument
        public FileTypeArgumentField FileTypeOperator { get; set; }
        /// <summary>
        /// A single nullable value for the file type condition.
        /// </summary>
        public int? FileTypeParam { get; set; }

        // Date argument
        public DateArgumentField DateOperator { get; set; }
        /// <summary>
        /// Absolute date bounds, both nullable.
        /// </summary>
        public DateTime? DateParam1 { get; set; }
        public DateTime? DateParam2 { get; set; }
        /// <summary>
        /// Relative alternative: a number paired with a DynamicDateTypes value, kept apart from the
        /// absolute dates.
        /// </summary>
        public int? DynamicDateParam { get; set; }
        public DynamicDateTypes DynamicDateType { get; set; }

        // Temperature argument
        public TemperatureArgumentField TemperatureOperator { get; set; }
        public int? TemperatureParam { get; set; }

        // Volume argument
        public VolumeArgumentField VolumeOperator { get; set; }
        public int? VolumeParam { get; set; }

        // Playlist argument
        public PlaylistArgumentField PlaylistOperator { get; set; }
        public int? PlaylistParam { get; set; }
    }
}
