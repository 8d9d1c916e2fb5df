/*
 * Turns advanced-search field holders into SQL condition fragments, and into short readable
 * descriptions of the same conditions. Each SQL handler reads one field kind's operator and
 * parameters and converts them where needed: length text to seconds, ratings and popularity
 * through HeliumHelpers, dates to yyyy-MM-dd. It returns a fragment that starts with a comparison
 * operator so it can follow the column name, and range cases repeat the column for their second
 * bound. The ToText handlers mirror the SQL handlers for display. Unknown operators, and many
 * missing parameters, yield an empty string, and no state is kept between calls.
 */
using System;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// Stateless static helpers: each result depends only on the arguments, plus the current clock
    /// for relative dates.
    /// </summary>
    public static class QueryEngineHelpers
    {
        /// <summary>
        /// Parses fixed-position "hh:mm:ss" text into total seconds by reading two characters at
        /// offsets 0, 3 and 6, so the separators themselves are never checked. For "01:02:03" the
        /// result is 3600 + 120 + 3 = 3723. Text shorter than eight characters makes Substring
        /// throw, and so does a null string.
        /// </summary>
        public static int LengthStringToInt(string data)
        {
            string hoursVal = data.Substring(0, 2);
            string minutesVal = data.Substring(3, 2);
            string secondsVal = data.Substring(6, 2);

            // A pair that does not parse leaves its part at 0 instead of throwing, so "ab:02:03"
            // gives 123.
            int.TryParse(hoursVal, out int hours);
            int.TryParse(minutesVal, out int minutes);
            int.TryParse(secondsVal, out int seconds);

            // Hours are not capped at 23, so "99:00:00" gives 356400.
            return (hours * 3600) + (minutes * 60) + seconds;
        }

        /// <summary>
        /// Builds the condition for a text field. The value is passed through QuotedArg(...),
        /// so the database helpers decide how it ends up in the query.
        /// </summary>
        public static string HandleTextArgument(
            IDatabaseHelpers databaseHelpers,
            AdvancedSearchFieldHolder field)
        {
            var textParam = field.TextualParam;
            // Backslash handling runs on the raw text before any wildcard is added, so the % signs
            // added below are not touched by it.
            string escaped = databaseHelpers.FixBackslashForMySql(textParam, false);

            // The LIKE keyword comes from the database helpers, so the operator word can differ
            // per database.
            string likeCommand = databaseHelpers.LikeCommand;

            switch (field.TextualOperator.Operator)
            {
                case TextOperators.Contains:
                    // The wildcards go inside the value before quoting, so "rock" is passed to
                    // QuotedArg as the pattern %rock%.
                    return " " + likeCommand + " " + databaseHelpers.QuotedArg("%" + escaped + "%");

                case TextOperators.DoesNotContain:
                    // NOT goes before the LIKE keyword; the pattern is the same as for Contains.
                    return " NOT " + likeCommand + " " + databaseHelpers.QuotedArg("%" + escaped + "%");

                case TextOperators.Is:
                    // For "IS" => no wildcards
                    return " = " + databaseHelpers.QuotedArg(escaped);

                // Exact inequality, like Is, uses the escaped text with no wildcards.
                case TextOperators.IsNot:
                    return " <> " + databaseHelpers.QuotedArg(escaped);

                // Only a trailing wildcard, so "ro" becomes ro% and matches values beginning with
                // it.
                case TextOperators.StartsWith:
                    return " " + likeCommand + " " + databaseHelpers.QuotedArg(escaped + "%");

                // Only a leading wildcard, so "ck" becomes %ck and matches values ending with it.
                case TextOperators.EndsWith:
                    return " " + likeCommand + " " + databaseHelpers.QuotedArg("%" + escaped);

                // Both empty tests ignore the typed text and compare against the literal empty
                // string; in SQL a NULL column value satisfies neither comparison.
                case TextOperators.IsEmpty:
                    return " = ''";

                case TextOperators.IsNotEmpty:
                    return " <> ''";

                // An operator outside this list yields an empty fragment.
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// String-building logic for numeric ranges:
        /// e.g. " = 3", " >= 2 AND column <= 5", etc.
        /// </summary>
        public static string HandleNumericArgument(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.ValueParam1;
            int? v2 = field.ValueParam2;

            // Either missing parameter gives an empty fragment for every operator, including
            // IsEmpty and IsNotEmpty, which do not use the values.
            if (v1 == null || v2 == null)
                return string.Empty;

            int val1 = v1.Value;
            int val2 = v2.Value;

            // The range case repeats DbField so that, placed after the column, it reads "col >= 2
            // AND col <= 5" with both bounds inclusive. IsEmpty treats zero and negative values as
            // empty.
            return field.NumericalOperator.Operator switch
            {
                ValueOperators.Is => $" = {val1}",
                ValueOperators.IsNot => $" <> {val1}",
                ValueOperators.IsAtMost => $" <= {val1}",
                ValueOperators.IsAtLeast => $" >= {val1}",
                ValueOperators.IsInTheRange => $" >= {val1} AND {field.AdvancedSearchField.DbField} <= {val2}",
                ValueOperators.IsEmpty => " <= 0 ",
                ValueOperators.IsNotEmpty => " > 0 ",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Returns the fragment together with a flag that is true only for the False operator. When
        /// isAcoustId is set, the fragments are full conditions on the ID tables rather than
        /// comparisons to follow a column.
        /// </summary>
        public static (string, bool) HandleBooleanArgument(AdvancedSearchFieldHolder field, bool isAcoustId)
        {
            // The review column is matched by its full name, ignoring case, and is tested for NULL
            // instead of being compared with 1 or 0.
            bool isReview = field.AdvancedSearchField.DbField.Equals("tblalbumreview.albumreview", StringComparison.InvariantCultureIgnoreCase);
            return field.BoolOperator.Operator switch
            {
                BoolOperators.True => (InternalHandleBooleanTrue(isReview, isAcoustId), false),
                BoolOperators.False => (InternalHandleBooleanFalse(isReview, isAcoustId, field), true),
                _ => (string.Empty, false),
            };
        }

        /// <summary>
        /// The review check comes first, so a review column gets " IS NOT NULL " even when
        /// isAcoustId is set. Other columns use = 1, and the AcoustId case tests tblID.IDType = 1
        /// without referring to the column.
        /// </summary>
        private static string InternalHandleBooleanTrue(bool isReview, bool isAcoustId)
        {
            if (isReview)
                return " IS NOT NULL ";

            if (!isAcoustId)
                return " = 1";

            return " (tblID.IDType = 1) ";
        }

        /// <summary>
        /// The review column is false when it is NULL. For other non-AcoustId columns, the fragment
        /// checks NULL and then repeats the column to also match 0. The AcoustId case keeps rows
        /// whose Detail_ID has no tblid row of IDType 1.
        /// </summary>
        private static string InternalHandleBooleanFalse(bool isReview, bool isAcoustId, AdvancedSearchFieldHolder field)
        {
            if (isReview)
                return " IS NULL ";

            if (!isAcoustId)
                return " IS NULL) OR (" + field.AdvancedSearchField.DbField + " = 0)";

            return $" (tblDetail.Detail_ID NOT IN ( SELECT tblid.ReferenceID FROM tblid WHERE IDType=1 )) ";
        }

        public static string HandleRatingArgument(AdvancedSearchFieldHolder field)
        {
            // If user typed e.g. "4" => we call HeliumHelpers.UpsizeRating(4).
            int? v = field.RatingParam1 != null
                ? HeliumHelpers.UpsizeRating(field.RatingParam1.Value)
                : 0;
            // A missing parameter becomes 0 rather than an empty fragment, so the text always
            // contains a number. The second bound is used only by the range case.
            int? v2 = field.RatingParam2 != null
                ? HeliumHelpers.UpsizeRating(field.RatingParam2.Value)
                : 0;


            // Ratings are compared after UpsizeRating, so the numbers in the SQL are the converted
            // values, not the typed ones. IsEmpty matches zero, negative or NULL and repeats the
            // column for the NULL test. IsNotEmpty needs a value above 0.
            return field.RatingOperator.Operator switch
            {
                RatingOperators.Is => $" = {v}",
                RatingOperators.IsNot => $" <> {v}",
                RatingOperators.IsAtMost => $" <= {v}",
                RatingOperators.IsAtLeast => $" >= {v}",
                RatingOperators.IsInTheRange => $" >= {v} AND {field.AdvancedSearchField.DbField} <= {v2}",
                RatingOperators.IsEmpty => " <= 0 OR " + field.AdvancedSearchField.DbField + " IS NULL ",
                RatingOperators.IsNotEmpty => " > 0 ",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// A missing release type gives an empty fragment. Only Is and IsNot are supported, and the
        /// integer is written as it is.
        /// </summary>
        public static string HandleReleaseTypeArgument(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.ReleaseTypeParam;
            if (v1 == null)
                return string.Empty;

            return field.ReleaseTypeOperator.Operator switch
            {
                ReleaseTypeOperators.Is => $" = {v1.Value}",
                ReleaseTypeOperators.IsNot => $" <> {v1.Value}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Maps an integer star value to a band of half a star on each side, so stored fractional
        /// temperatures match the nearest whole value.
        /// </summary>
        public static string HandleTemperatureArgument(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.TemperatureParam;
            // A missing value returns empty before the operator is read, so IsEmpty and IsNotEmpty
            // also need a value to be present.
            if (v1 == null)
                return string.Empty;

            TemperatureOperators op = field.TemperatureOperator.Operator;
            int val = v1.Value;
            string dbField = field.AdvancedSearchField.DbField;

            // The empty tests come before the value checks, so they give the same fragment
            // whatever the value is.
            if (op == TemperatureOperators.IsEmpty)
                return " = 0";

            if (op == TemperatureOperators.IsNotEmpty)
                return " > 0";

            // Zero has no band: Is and IsAtMost both mean exactly 0, IsNot means above 0, and
            // IsAtLeast matches every non-negative value.
            if (val == 0)
            {
                return op switch
                {
                    TemperatureOperators.Is => " = 0",
                    TemperatureOperators.IsNot => " > 0",
                    TemperatureOperators.IsAtLeast => " >= 0",
                    TemperatureOperators.IsAtMost => " = 0",
                    _ => string.Empty,
                };
            }

            // For nonzero star, compute lower/upper bounds
            string lowerBound = val == 1 ? "0" : FormattableString.Invariant($"{val - 0.5}");
            // Value 1 uses a strict "> 0" so that 0 stays the empty value; other values use ">="
            // with val - 0.5, so 3 gives ">= 2.5". FormattableString.Invariant keeps a dot as the
            // decimal separator whatever the current culture.
            string lowerOp = val == 1 ? ">" : ">=";

            // Value 10 has no upper bound; other values get val + 0.5, so 3 gives 3.5 and Is
            // becomes " >= 2.5 AND col < 3.5".
            string upperBound = val == 10 ? null : FormattableString.Invariant($"{val + 0.5}");

            // Traced cases: 1 Is gives " > 0 AND col < 1.5"; 3 IsNot gives " <= 2.5 OR col >=
            // 3.5"; 10 Is gives " >= 9.5"; 10 IsNot gives " <= 9.5"; 10 IsAtMost gives " <= 10".
            // The upper bound is exclusive, so 3.5 belongs to star 4.
            return op switch
            {
                TemperatureOperators.Is =>
                // e.g. " >= 1.5 AND temperature < 2.5"
                upperBound != null
                    ? $" {lowerOp} {lowerBound} AND {dbField} < {upperBound}"
                    : " " + lowerOp + " " + lowerBound,
                TemperatureOperators.IsNot =>
                // e.g. " <= 0.5 OR temperature >= 1.5"
                upperBound != null
                    ? $" <= {lowerBound} OR {dbField} >= {upperBound}"
                    : " <= " + lowerBound,
                TemperatureOperators.IsAtLeast =>
                // e.g. " >= 1.5"
                " " + lowerOp + " " + lowerBound,
                TemperatureOperators.IsAtMost =>
                // e.g. " < 1.5"
                upperBound != null
                    ? " < " + upperBound
                    : " <= 10",
                _ => string.Empty,
            };
        }


        /// <summary>
        /// Uses the quality parameters as they are, with no null check and no conversion. IsEmpty
        /// treats zero and negative values as empty.
        /// </summary>
        public static string HandleQualityTypeArgument(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.QualityParam1;
            int? v2 = field.QualityParam2;

            return field.QualityOperator.Operator switch
            {
                QualityOperators.Is => $" = {v1}",
                QualityOperators.IsNot => $" <> {v1}",
                QualityOperators.IsAtMost => $" <= {v1}",
                QualityOperators.IsAtLeast => $" >= {v1}",
                QualityOperators.IsInTheRange => $" >= {v1} AND {field.AdvancedSearchField.DbField} <= {v2}",
                QualityOperators.IsEmpty => " <= 0 ",
                QualityOperators.IsNotEmpty => " > 0 ",
                _ => string.Empty,
            };
        }

        public static string HandleSongLengthTypeArgument(AdvancedSearchFieldHolder field)
        {
            // Convert "hh:mm:ss" to seconds
            int val1 = LengthStringToInt(field.LengthParam1);
            // Both lengths are parsed for every operator, so LengthParam2 must also be at least
            // eight characters long even when only the first value is used. "00:03:30" becomes 210
            // and Is gives " = 210".
            int val2 = LengthStringToInt(field.LengthParam2);

            // There are no empty tests for length; those operators fall to the default and yield
            // an empty fragment.
            return field.LengthOperator.Operator switch
            {
                LengthOperators.Is => $" = {val1}",
                LengthOperators.IsNot => $" <> {val1}",
                LengthOperators.IsAtMost => $" <= {val1}",
                LengthOperators.IsAtLeast => $" >= {val1}",
                LengthOperators.IsInTheRange => $" >= {val1} AND {field.AdvancedSearchField.DbField} <= {val2}",
                _ => string.Empty,
            };
        }

        public static string HandlePopularityTypeArgument(AdvancedSearchFieldHolder field)
        {
            int? p1 = field.PopularityParam1;
            int? p2 = field.PopularityParam2;
            // Both popularity values are required for every operator, as in the numeric handler.
            if (p1 == null || p2 == null)
                return string.Empty;

            // The values pass through HeliumHelpers.UpsizeObscure, so the SQL compares converted
            // values rather than the typed ones.
            int val1 = HeliumHelpers.UpsizeObscure(p1.Value);
            int val2 = HeliumHelpers.UpsizeObscure(p2.Value);

            return field.PopularityOperator.Operator switch
            {
                PopularityOperators.Is => $" = {val1}",
                PopularityOperators.IsNot => $" <> {val1}",
                PopularityOperators.IsAtMost => $" <= {val1}",
                PopularityOperators.IsAtLeast => $" >= {val1}",
                PopularityOperators.IsInTheRange => $" >= {val1} AND {field.AdvancedSearchField.DbField} <= {val2}",
                PopularityOperators.IsEmpty => " <= 0 ",
                PopularityOperators.IsNotEmpty => " > 0 ",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Writes the file-type integer as it is, supporting only Is and IsNot; a missing value
        /// gives an empty fragment.
        /// </summary>
        public static string HandleFiletypeTypeArgument(AdvancedSearchFieldHolder field)
        {
            int? val = field.FileTypeParam;
            if (val == null)
                return string.Empty;

            // e.g. " = 2" 

            return field.FileTypeOperator.Operator switch
            {
                FileTypeOperators.Is => $" = {val.Value}",
                FileTypeOperators.IsNot => $" <> {val.Value}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Returns a date-only expression for the column, which goes in front of a fragment from
        /// HandleDateTypeArgument. It returns empty for IsEmpty and IsNotEmpty, whose fragments
        /// name the column themselves, and for unlisted database types.
        /// </summary>
        public static string HandleDateNotHistoryField(AdvancedSearchFieldHolder field, IConnectionData connectionData)
        {
            var dbField = field.AdvancedSearchField.DbField;
            // Date part of the field, e.g. for MySQL => "DATE(...)" or SQL Server => DATEPART(...) pieces
            if (field.DateOperator.Operator != DateOperators.IsEmpty
                && field.DateOperator.Operator != DateOperators.IsNotEmpty)
            {
                // The SQL Server branch builds yyyy-MM-dd text. STR(..., 2) right-aligns month and
                // day in two characters and REPLACE turns the padding space into '0', so March
                // becomes "03". ltrim removes the leading spaces STR puts before the year. The
                // result compares as text with the quoted dates below.
                return connectionData.DatabaseType switch
                {
                    DatabaseTypes.MySQL => "DATE(" + dbField + ")",
                    DatabaseTypes.PostgreSQL => "DATE(" + dbField + ")",
                    DatabaseTypes.SQLite => "DATE(" + dbField + ")",
                    DatabaseTypes.SQLServer => $"ltrim(str(DATEPART(year, {dbField}))) + '-' + REPLACE(STR(DATEPART(month, {dbField}), 2), SPACE(1), '0') + '-' + REPLACE(STR(DATEPART(day, {dbField}), 2), SPACE(1), '0')",
                    _ => string.Empty,
                };
            }
            return string.Empty;
        }

        /// <summary>
        /// Dates are formatted as yyyy-MM-dd and quoted; a missing date becomes DateTime.MinValue,
        /// written as '0001-01-01'. The empty tests give a full condition naming the column, and
        /// give nothing when isHistory is true.
        /// </summary>
        public static string HandleDateTypeArgument(AdvancedSearchFieldHolder field, bool isHistory)
        {
            string dbField = field.AdvancedSearchField.DbField;
            string val1 = (field.DateParam1 ?? DateTime.MinValue).ToString("yyyy-MM-dd");
            string val2 = (field.DateParam2 ?? DateTime.MinValue).ToString("yyyy-MM-dd");

            return field.DateOperator.Operator switch
            {
                DateOperators.Is => $" = '{val1}'",
                DateOperators.IsNot => $" <> '{val1}'",
                DateOperators.IsAtMost => $" <= '{val1}'",
                DateOperators.IsAtLeast => $" >= '{val1}'",
                DateOperators.IsInTheRange => $" >= '{val1}' AND {dbField} <= '{val2}'",
                DateOperators.IsEmpty => !isHistory ? " " + dbField + " IS NULL " : string.Empty,
                DateOperators.IsNotEmpty => !isHistory ? " " + dbField + " IS NOT NULL " : string.Empty,
                DateOperators.InTheLast or DateOperators.NotInTheLast => GetDateIntervalArg(field),
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Steps back from the local current time by the given count of units, then compares only
        /// the date part. For 2 weeks the cutoff is 14 days ago. A missing count gives an empty
        /// fragment, and an unlisted unit leaves the cutoff at today.
        /// </summary>
        private static string GetDateIntervalArg(AdvancedSearchFieldHolder field)
        {
            if (field.DynamicDateParam == null)
                return string.Empty;

            var dateTime = DateTime.Now;
            dateTime = field.DynamicDateType switch
            {
                DynamicDateTypes.Days => dateTime.AddDays(-field.DynamicDateParam.Value),
                DynamicDateTypes.Weeks => dateTime.AddDays(-field.DynamicDateParam.Value * 7),
                DynamicDateTypes.Months => dateTime.AddMonths(-field.DynamicDateParam.Value),
                DynamicDateTypes.Years => dateTime.AddYears(-field.DynamicDateParam.Value),
                _ => dateTime,
            };

            // Any operator other than InTheLast takes this branch, giving "on or before the
            // cutoff"; InTheLast gives "on or after".
            if (field.DateOperator.Operator != DateOperators.InTheLast)
                return $" <= '{dateTime:yyyy-MM-dd}'"; // for IsNotInLast
            return $" >= '{dateTime:yyyy-MM-dd}'";
        }

        /// <summary>
        /// Volume supports only Is and IsNot on the raw integer; a missing value gives an empty
        /// fragment.
        /// </summary>
        public static string HandleVolumeTypeArgument(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.VolumeParam;
            if (v1 == null)
                return string.Empty;

            return field.VolumeOperator.Operator switch
            {
                VolumeOperators.Is => $" = {v1.Value}",
                VolumeOperators.IsNot => $" <> {v1.Value}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Playlist works like volume: the raw integer with Is or IsNot, and empty when missing.
        /// </summary>
        public static string HandlePlaylistTypeArgument(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.PlaylistParam;
            if (v1 == null)
                return string.Empty;

            return field.PlaylistOperator.Operator switch
            {
                PlaylistOperators.Is => $" = {v1.Value}",
                PlaylistOperators.IsNot => $" <> {v1.Value}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Describes the text condition for display using the typed text as entered, without the
        /// escaping or quoting applied in HandleTextArgument.
        /// </summary>
        public static string HandleTextArgumentToText(AdvancedSearchFieldHolder field)
        {
            var textParam = field.TextualParam;
            return field.TextualOperator.Operator switch
            {
                TextOperators.Contains => "contains " + textParam,
                TextOperators.DoesNotContain => "does not contain " + textParam,
                TextOperators.Is => "is " + textParam,
                TextOperators.IsNot => "is not " + textParam,
                TextOperators.StartsWith => "starts with " + textParam,
                TextOperators.EndsWith => "ends with " + textParam,
                TextOperators.IsEmpty => "is empty " + textParam,
                TextOperators.IsNotEmpty => "is not empty " + textParam,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Like its SQL counterpart, this needs both values even for single-value operators; a
        /// range shows as "is in the range 2-5".
        /// </summary>
        public static string HandleNumericalArgumentToText(AdvancedSearchFieldHolder field)
        {
            int? v = field.ValueParam1;
            int? v2 = field.ValueParam2;

            if (v == null || v2 == null)
                return string.Empty;

            int val = v.Value;
            int val2 = v2.Value;

            return field.NumericalOperator.Operator switch
            {
                ValueOperators.Is => $"is {val}",
                ValueOperators.IsNot => $"is not {val}",
                ValueOperators.IsAtMost => $"is at most {val}",
                ValueOperators.IsAtLeast => $"is at least {val}",
                ValueOperators.IsInTheRange => $"is in the range {val}-{val2}",
                ValueOperators.IsEmpty => "is empty",
                ValueOperators.IsNotEmpty => "is not empty",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Only True and False produce text; the review and AcoustId cases are worded the same as
        /// other booleans.
        /// </summary>
        public static string HandleBooleanArgumentToText(AdvancedSearchFieldHolder field)
        {
            return field.BoolOperator.Operator switch
            {
                BoolOperators.True => "is true",
                BoolOperators.False => "is false",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Shows the rating parameters as typed, without UpsizeRating, so the text can differ from
        /// the numbers in the SQL fragment.
        /// </summary>
        public static string HandleRatingArgumentToText(AdvancedSearchFieldHolder field)
        {
            int? v2 = field.RatingParam2;

            return field.RatingOperator.Operator switch
            {
                RatingOperators.Is => $"is {field.RatingParam1}",
                RatingOperators.IsNot => $"is not {field.RatingParam1}",
                RatingOperators.IsAtMost => $"is at most {field.RatingParam1}",
                RatingOperators.IsAtLeast => $"is at least {field.RatingParam1}",
                RatingOperators.IsInTheRange => $"is in the range {field.RatingParam1}-{v2}",
                RatingOperators.IsEmpty => "is empty",
                RatingOperators.IsNotEmpty => "is not empty",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Shows the release-type integer as it is; a missing value gives empty text.
        /// </summary>
        public static string HandleReleaseTypeArgumentToText(AdvancedSearchFieldHolder field)
        {
            var val = field.ReleaseTypeParam;
            if (val == null)
                return string.Empty;

            return field.ReleaseTypeOperator.Operator switch
            {
                ReleaseTypeOperators.Is => $"is {val.Value}",
                ReleaseTypeOperators.IsNot => $"is not {val.Value}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Shows the whole star value, not the half-star band used in HandleTemperatureArgument.
        /// </summary>
        public static string HandleTemperatureArgumentToText(AdvancedSearchFieldHolder field)
        {
            var val = field.TemperatureParam;
            if (val == null)
                return string.Empty;

            return field.TemperatureOperator.Operator switch
            {
                TemperatureOperators.Is => $"is {val.Value}",
                TemperatureOperators.IsNot => $"is not {val.Value}",
                TemperatureOperators.IsAtLeast => $"is at least {val.Value}",
                TemperatureOperators.IsAtMost => $"is at most {val.Value}",
                TemperatureOperators.IsEmpty => "is empty",
                TemperatureOperators.IsNotEmpty => "is not empty",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Quality text uses the raw parameters with no null check, as the SQL handler does.
        /// </summary>
        public static string HandleQualityTypeArgumentToText(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.QualityParam1;
            int? v2 = field.QualityParam2;

            return field.QualityOperator.Operator switch
            {
                QualityOperators.Is => $"is {v1}",
                QualityOperators.IsNot => $"is not {v1}",
                QualityOperators.IsAtMost => $"is at most {v1}",
                QualityOperators.IsAtLeast => $"is at least {v1}",
                QualityOperators.IsInTheRange => $"is in the range {v1}-{v2}",
                QualityOperators.IsEmpty => "is empty",
                QualityOperators.IsNotEmpty => "is not empty",
                _ => string.Empty,
            };
        }

        public static string HandleSongLengthTypeArgumentToText(AdvancedSearchFieldHolder field)
        {
            // Lengths are shown as total seconds, not as hh:mm:ss, so "00:03:30" reads "is 210";
            // both parameters must parse here too.
            int val1 = LengthStringToInt(field.LengthParam1);
            int val2 = LengthStringToInt(field.LengthParam2);

            return field.LengthOperator.Operator switch
            {
                LengthOperators.Is => $"is {val1}",
                LengthOperators.IsNot => $"is not {val1}",
                LengthOperators.IsAtMost => $"is at most {val1}",
                LengthOperators.IsAtLeast => $"is at least {val1}",
                LengthOperators.IsInTheRange => $"is in the range {val1}-{val2}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Unlike the rating text, popularity text shows the values after UpsizeObscure, the same
        /// numbers the SQL uses.
        /// </summary>
        public static string HandlePopularityTypeArgumentToText(AdvancedSearchFieldHolder field)
        {
            int? p1 = field.PopularityParam1;
            int? p2 = field.PopularityParam2;
            if (p1 == null || p2 == null)
                return string.Empty;

            int val1 = HeliumHelpers.UpsizeObscure(p1.Value);
            int val2 = HeliumHelpers.UpsizeObscure(p2.Value);

            return field.PopularityOperator.Operator switch
            {
                PopularityOperators.Is => $"is {val1}",
                PopularityOperators.IsNot => $"is not {val1}",
                PopularityOperators.IsAtMost => $"is at most {val1}",
                PopularityOperators.IsAtLeast => $"is at least {val1}",
                PopularityOperators.IsInTheRange => $"is in the range {val1}-{val2}",
                PopularityOperators.IsEmpty => "is empty",
                PopularityOperators.IsNotEmpty => "is not empty",
                _ => string.Empty,
            };
        }

        public static string HandleFileTypeTypeArgumentToText(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.FileTypeParam;
            if (v1 == null)
                return string.Empty;

            string value = string.Empty;
            // The cast does not check that the number is a defined member, and unmatched numbers
            // keep the empty name, so the text becomes "is ".
            AudioFileTypes item = (AudioFileTypes)v1.Value;
            value = item switch
            {
                AudioFileTypes.AAC => "AAC",
                AudioFileTypes.FLAC => "FLAC",
                AudioFileTypes.MPEG => "MPEG",
                AudioFileTypes.MPEGPlus => "MPEG Plus",
                AudioFileTypes.Monkey => "Monkey Audio",
                AudioFileTypes.OGG => "Ogg Vorbis",
                AudioFileTypes.WAVE => "WAVE",
                AudioFileTypes.WMA => "WMA",
                AudioFileTypes.WavePack => "WavPack",
                AudioFileTypes.M4A => "M4A",
                _ => value,
            };

            return field.FileTypeOperator.Operator switch
            {
                FileTypeOperators.Is => "is " + value,
                FileTypeOperators.IsNot => "is not " + value,
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Both dates are required even for single-date operators. Dates use DateTime's default
        /// culture-dependent format, which includes the time.
        /// </summary>
        public static string HandleDateTypeArgumentToText(AdvancedSearchFieldHolder field)
        {
            DateTime? v1 = field.DateParam1;
            DateTime? v2 = field.DateParam2;

            if (v1 == null || v2 == null)
                return string.Empty;

            DateTime val = v1.Value;
            DateTime val2 = v2.Value;

            return field.DateOperator.Operator switch
            {
                DateOperators.Is => $"is {val}",
                DateOperators.IsNot => $"is not {val}",
                DateOperators.IsAtMost => $"is at most {val}",
                DateOperators.IsAtLeast => $"is at least {val}",
                DateOperators.IsInTheRange => $"is in the range {val}-{val2}",
                DateOperators.IsEmpty => "is empty",
                DateOperators.IsNotEmpty => "is not empty",
                DateOperators.InTheLast or DateOperators.NotInTheLast => GetDynamicDateArgText(field),
                _ => string.Empty,
            };
        }

        private static string GetDynamicDateArgText(AdvancedSearchFieldHolder field)
        {
            // Weeks, Months and Years get their own words, and any other unit type is shown as
            // "days".
            string text = ((field.DynamicDateType != DynamicDateTypes.Weeks) ? ((field.DynamicDateType != DynamicDateTypes.Months) ? ((field.DynamicDateType == DynamicDateTypes.Years) ? "years" : "days") : "months") : "weeks");
            // Any operator other than InTheLast reads "not in the last", so 3 months gives "not in
            // the last 3 months".
            if (field.DateOperator.Operator != DateOperators.InTheLast)
            {
                return $"not in the last {field.DynamicDateParam.Value} {text}";
            }

            return $"in the last {field.DynamicDateParam.Value} {text}";
        }

        /// <summary>
        /// Shows the volume integer as it is; a missing value gives empty text.
        /// </summary>
        public static string HandleVolumeArgumentToText(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.VolumeParam;
            if (v1 == null)
                return string.Empty;

            return field.VolumeOperator.Operator switch
            {
                VolumeOperators.Is => $"is {v1.Value}",
                VolumeOperators.IsNot => $"is not {v1.Value}",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Shows the playlist integer as it is; a missing value gives empty text.
        /// </summary>
        public static string HandlePlaylistArgumentToText(AdvancedSearchFieldHolder field)
        {
            int? v1 = field.PlaylistParam;
            if (v1 == null)
                return string.Empty;

            return field.PlaylistOperator.Operator switch
            {
                PlaylistOperators.Is => $"is {v1.Value}",
                PlaylistOperators.IsNot => $"is not {v1.Value}",
                _ => string.Empty,
            };
        }
    }
}
