/*
 * Turns an advanced-search definition, held as an ordered list of AdvancedSearchFieldHolder
 * entries, into a SQL condition string and into a readable description. LoadQuery fills QueryData
 * from JSON. GetQuery then walks that list in order, wrapping each term produced by FieldToSql in
 * parentheses and joining it to the next term with the holder's combine word. Bracket entries pass
 * through bare, so the user's grouping survives. FieldToSql picks an operator per field type,
 * quoting text through the injected database helpers and shaping date columns to suit the
 * connection's database type; FieldToText mirrors the same switch with words instead of SQL.
 * HolderToQuery and the HolderToText overloads convert holders without touching QueryData, but
 * GetQuery needs QueryData assigned first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Helium.Abstractions.Constants;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Types;
using ZalreLia.Abstractions.Types;
using Newtonsoft.Json;

namespace Helium.Dal.Core.Helpers
{
    /// <summary>
    /// Apart from QueryData, the only state is the three injected services, and all of them are
    /// read only by FieldToSql.
    /// </summary>
    public class QueryEngine : IQueryEngine
    {
        /// <summary>
        /// Supplies backslash escaping and value quoting; only the Textual branch of FieldToSql
        /// uses it.
        /// </summary>
        private readonly IDatabaseHelpers _databaseHelpers;
        /// <summary>
        /// Read only for DatabaseType, which decides whether date columns are wrapped in DATE() or
        /// rebuilt as a yyyy-MM-dd string from DATEPART pieces.
        /// </summary>
        private readonly IConnectionData _connectionData;
        /// <summary>
        /// Its UserId is written into play-history date filters, so those filters match only the
        /// current user's history rows.
        /// </summary>
        private readonly ICurrentUser _currentUser;

        public QueryEngine(IDatabaseHelpers databaseHelpers, IConnectionData connectionData, ICurrentUser currentUser)
        {
            _databaseHelpers = databaseHelpers;
            _connectionData = connectionData;
            _currentUser = currentUser;
        }

        /// <summary>
        /// The ordered terms that GetQuery walks. It stays null until LoadQuery or the setter
        /// assigns it, and GetQuery reads its Count directly.
        /// </summary>
        public List<AdvancedSearchFieldHolder> QueryData { get; set; }

        /// <summary>
        /// Replaces QueryData wholesale with the list that Json.NET deserializes, so terms loaded
        /// earlier are dropped rather than merged.
        /// </summary>
        public void LoadQuery(string json)
        {
            QueryData = JsonConvert.DeserializeObject<List<AdvancedSearchFieldHolder>>(json);
        }

        /// <summary>
        /// Builds one term as SQL. For most types it writes the column from DbField, then an
        /// operator, then the value; for example, a Numeric field "t.c" with Is and 5 gives "t.c =
        /// 5". A null holder or a null AdvancedSearchField yields an empty string. An operator no
        /// case matches leaves only the column name.
        /// </summary>
        private string FieldToSql(AdvancedSearchFieldHolder field)
        {
            // Set only in the play-history date branch, when the whole condition has already been
            // written against a different column; later date steps then must not add the wrapped
            // column or a second IS NULL test.
            var alreadyHandled = false;

            if (field?.AdvancedSearchField == null)
                return string.Empty;

            var query = new StringBuilder();
            // For this DbField the value is a complete condition rather than a column, so it must
            // not be written as a prefix; the Boolean branch writes its own test instead. The
            // comparison ignores case under the current culture.
            var isTrack = field.AdvancedSearchField.DbField.Equals("tblid.idtype=1", StringComparison.CurrentCultureIgnoreCase);

            // Date fields skip the prefix because their column must first be wrapped in a date
            // expression. Every other type gets DbField written first, including OpenPara and
            // ClosePara, whose bracket then follows it.
            if (field.AdvancedSearchField.FieldType != AdvancedSearchType.Date && !isTrack)
                query.Append(field.AdvancedSearchField.DbField);

            switch (field.AdvancedSearchField.FieldType)
            {
                case AdvancedSearchType.Textual:

                    // Backslashes are escaped before the value is wrapped with % wildcards and
                    // passed to QuotedArg; for example, Contains with abc appends " LIKE " plus
                    // QuotedArg("%abc%").
                    var textVal = _databaseHelpers.FixBackslashForMySql(field.TextualParam, false);

                    switch (field.TextualOperator.Operator)
                    {
                        case TextOperators.Contains:
                            query.AppendFormat(" LIKE {0}", _databaseHelpers.QuotedArg("%" + textVal + "%"));
                            break;
                        case TextOperators.DoesNotContain:
                            query.AppendFormat(" NOT LIKE {0}", _databaseHelpers.QuotedArg("%" + textVal + "%"));
                            break;
                        case TextOperators.Is:
                            query.AppendFormat(" = {0}", _databaseHelpers.QuotedArg(textVal));
                            break;
                        case TextOperators.IsNot:
                            query.AppendFormat(" <> {0}", _databaseHelpers.QuotedArg(textVal));
                            break;
                        case TextOperators.StartsWith:
                            query.AppendFormat(" LIKE {0}", _databaseHelpers.QuotedArg(textVal + "%"));
                            break;
                        case TextOperators.EndsWith:
                            query.AppendFormat(" LIKE {0}", _databaseHelpers.QuotedArg("%" + textVal));
                            break;
                        case TextOperators.IsEmpty:
                            // The empty tests ignore TextualParam and compare with the
                            // empty-string literal; under SQL's NULL rules a NULL column satisfies
                            // neither = '' nor <> ''.
                            query.Append(" = ''");
                            break;
                        case TextOperators.IsNotEmpty:
                            query.Append(" <> ''");
                            break;
                    }

                    break;
                case AdvancedSearchType.Numeric:

                    // ValueParam1.Value and ValueParam2.Value are both read before the operator is
                    // looked at, so both must be readable even for single-value and empty
                    // operators.
                    var value1 = field.ValueParam1.Value;
                    var value2 = field.ValueParam2.Value;

                    switch (field.NumericalOperator.Operator)
                    {
                        case ValueOperators.Is:
                            query.AppendFormat(" = {0}", value1);
                            break;
                        case ValueOperators.IsNot:
                            query.AppendFormat(" <> {0}", value1);
                            break;
                        case ValueOperators.IsAtMost:
                            query.AppendFormat(" <= {0}", value1);
                            break;
                        case ValueOperators.IsAtLeast:
                            query.AppendFormat(" >= {0}", value1);
                            break;
                        case ValueOperators.IsInTheRange:
                            // The range repeats the column for the upper bound, giving inclusive
                            // limits: "t.c" with 3 and 7 becomes "t.c >= 3 AND t.c <= 7".
                            // GetQuery's surrounding parentheses keep the AND inside this term.
                            query.AppendFormat(" >= {0} AND {1} <= {2}", value1, field.AdvancedSearchField.DbField, value2);
                            break;
                        case ValueOperators.IsEmpty:
                            // For numbers, "empty" means zero or below rather than NULL.
                            query.Append(" <= 0 ");
                            break;
                        case ValueOperators.IsNotEmpty:
                            query.Append(" > 0 ");
                            break;
                    }

                    break;
                case AdvancedSearchType.Boolean:

                    // The album review column is treated as present or absent, so it is tested
                    // with IS NULL and IS NOT NULL instead of being compared with 1 or 0.
                    var isAlbumReview = field.AdvancedSearchField.DbField.Equals("tblalbumreview.albumreview", StringComparison.InvariantCultureIgnoreCase);

                    switch (field.BoolOperator.Operator)
                    {
                        case BoolOperators.True:
                            if (isAlbumReview)
                                query.Append(" IS NOT NULL ");
                            else if (isTrack)
                            {
                                // DbField was not written for the track flag, so the whole
                                // condition is supplied here as a test that tblID.IDType equals 1.
                                query.Append(" (tblID.IDType = 1) ");
                            }
                            else
                                query.Append(" = 1");
                            break;
                        case BoolOperators.False:
                            if (isAlbumReview)
                                query.Append(" IS NULL ");
                            else if (isTrack)
                            {
                                // False for the track flag does not negate the True test. It
                                // selects detail rows whose Detail_ID appears in no
                                // tblID.ReferenceID with IDType 1, through a subquery.
                                query.Append(" (tblDetail.Detail_ID NOT IN ( SELECT tblID.ReferenceID FROM tblID WHERE IDType=1 )) ");
                            }
                            else
                            {
                                // A "(" is inserted before the already-written column, so False
                                // becomes "(col IS NULL) OR (col = 0)" and a missing value counts
                                // as false; for example, "t.flag" gives "(t.flag IS NULL) OR
                                // (t.flag = 0)".
                                query.Insert(0, "(");
                                query.AppendFormat(" IS NULL) OR ({0} = 0)", field.AdvancedSearchField.DbField);
                            }
                            break;
                    }

                    break;
                case AdvancedSearchType.Rating:

                    var rating1 = field.RatingParam1;
                    var rating2 = field.RatingParam2;

                    // Both ratings are replaced by what HeliumHelpers.UpsizeRating returns before
                    // any comparison, and both .Value reads happen whatever the operator.
                    // FieldToText prints the values as given.
                    rating1 = HeliumHelpers.UpsizeRating(rating1.Value);
                    rating2 = HeliumHelpers.UpsizeRating(rating2.Value);

                    switch (field.RatingOperator.Operator)
                    {
                        case RatingOperators.Is:
                            query.AppendFormat(" = {0}", rating1);
                            break;
                        case RatingOperators.IsNot:
                            query.AppendFormat(" <> {0}", rating1);
                            break;
                        case RatingOperators.IsAtMost:
                            query.AppendFormat(" <= {0}", rating1);
                            break;
                        case RatingOperators.IsAtLeast:
                            query.AppendFormat(" >= {0}", rating1);
                            break;
                        case RatingOperators.IsInTheRange:
                            query.AppendFormat(" >= {0} AND {1} <= {2}", rating1, field.AdvancedSearchField.DbField, rating2);
                            break;
                        case RatingOperators.IsEmpty:
                            // Empty covers NULL as well as values of zero or below, with the
                            // column repeated after OR. GetQuery's wrapping parentheses stop the
                            // OR from binding to neighbouring terms.
                            query.AppendFormat(" <= 0 OR {0} IS NULL ", field.AdvancedSearchField.DbField);
                            break;
                        case RatingOperators.IsNotEmpty:
                            query.Append(" > 0 ");
                            break;
                    }

                    break;
                case AdvancedSearchType.ReleaseType:

                    var releaseType = field.ReleaseTypeParam;

                    switch (field.ReleaseTypeOperator.Operator)
                    {
                        case ReleaseTypeOperators.Is:
                            // The release type's value is written as an unquoted literal.
                            query.AppendFormat(" = {0}", releaseType.Value);
                            break;
                        case ReleaseTypeOperators.IsNot:
                            query.AppendFormat(" <> {0}", releaseType.Value);
                            break;
                    }

                    break;
                case AdvancedSearchType.Quality:

                    // The quality params are used without .Value or any conversion, so whatever
                    // they format to is written into the SQL.
                    var quality1 = field.QualityParam1;
                    var quality2 = field.QualityParam2;

                    switch (field.QualityOperator.Operator)
                    {
                        case QualityOperators.Is:
                            query.AppendFormat(" = {0}", quality1);
                            break;
                        case QualityOperators.IsNot:
                            query.AppendFormat(" <> {0}", quality1);
                            break;
                        case QualityOperators.IsAtMost:
                            query.AppendFormat(" <= {0}", quality1);
                            break;
                        case QualityOperators.IsAtLeast:
                            query.AppendFormat(" >= {0}", quality1);
                            break;
                        case QualityOperators.IsInTheRange:
                            query.AppendFormat(" >= {0} AND {1} <= {2}", quality1, field.AdvancedSearchField.DbField, quality2);
                            break;
                        case QualityOperators.IsEmpty:
                            query.Append(" <= 0 ");
                            break;
                        case QualityOperators.IsNotEmpty:
                            query.Append(" > 0 ");
                            break;
                    }

                    break;
                case AdvancedSearchType.SongLength:

                    var length1 = field.LengthParam1;
                    // Both length strings are parsed before the operator is checked, so
                    // LengthParam2 must also reach at least eight characters. Lengths are compared
                    // in seconds: "00:03:30" becomes 210.
                    var length1Int = LengthStringToInt(length1);
                    var length2 = field.LengthParam2;
                    var length2Int = LengthStringToInt(length2);

                    // Length has no empty tests, so any other operator leaves only the column name
                    // in the term.
                    switch (field.LengthOperator.Operator)
                    {
                        case LengthOperators.Is:
                            query.AppendFormat(" = {0}", length1Int);
                            break;
                        case LengthOperators.IsNot:
                            query.AppendFormat(" <> {0}", length1Int);
                            break;
                        case LengthOperators.IsAtMost:
                            query.AppendFormat(" <= {0}", length1Int);
                            break;
                        case LengthOperators.IsAtLeast:
                            query.AppendFormat(" >= {0}", length1Int);
                            break;
                        case LengthOperators.IsInTheRange:
                            query.AppendFormat(" >= {0} AND {1} <= {2}", length1Int, field.AdvancedSearchField.DbField, length2Int);
                            break;
                    }

                    break;
                case AdvancedSearchType.Popularity:

                    // Both popularity values pass through HeliumHelpers.UpsizeObscure first, and
                    // both .Value reads happen whatever the operator; FieldToText uses the same
                    // converted values.
                    var pop1 = HeliumHelpers.UpsizeObscure(field.PopularityParam1.Value);
                    var pop2 = HeliumHelpers.UpsizeObscure(field.PopularityParam2.Value);

                    switch (field.PopularityOperator.Operator)
                    {
                        case PopularityOperators.Is:
                            query.AppendFormat(" = {0}", pop1);
                            break;
                        case PopularityOperators.IsNot:
                            query.AppendFormat(" <> {0}", pop1);
                            break;
                        case PopularityOperators.IsAtMost:
                            query.AppendFormat(" <= {0}", pop1);
                            break;
                        case PopularityOperators.IsAtLeast:
                            query.AppendFormat(" >= {0}", pop1);
                            break;
                        case PopularityOperators.IsInTheRange:
                            query.AppendFormat(" >= {0} AND {1} <= {2}", pop1, field.AdvancedSearchField.DbField, pop2);
                            break;
                        case PopularityOperators.IsEmpty:
                            query.Append(" <= 0 ");
                            break;
                        case PopularityOperators.IsNotEmpty:
                            query.Append(" > 0 ");
                            break;
                    }

                    break;
                // Brackets emit only the bracket character after DbField. GetQuery leaves them
                // unwrapped and decides which combine words appear around them.
                case AdvancedSearchType.OpenPara:
                    query.Append("(");
                    break;
                case AdvancedSearchType.ClosePara:
                    query.Append(")");
                    break;
                case AdvancedSearchType.FileType:

                    var audioType = field.FileTypeParam;

                    switch (field.FileTypeOperator.Operator)
                    {
                        case FileTypeOperators.Is:
                            // The file type's value is written as an unquoted literal; only
                            // FieldToText maps it to a name.
                            query.AppendFormat(" = {0}", audioType.Value);
                            break;
                        case FileTypeOperators.IsNot:
                            query.AppendFormat(" <> {0}", audioType.Value);
                            break;
                    }

                    break;
                case AdvancedSearchType.Date:

                    // Play-history dates are matched by an exact, case-sensitive string compare.
                    // The empty tests switch to tbldetail.lastplayed and mark the term handled.
                    // Every other operator first limits rows to the current user; with UserId 7
                    // the term starts "(tblhistory.user_id=7) AND " and then the wrapped column
                    // follows.
                    if (field.AdvancedSearchField.DbField == "tblhistory.playeddate")
                    {
                        if (field.DateOperator.Operator == DateOperators.IsEmpty)
                        {
                            alreadyHandled = true;

                            query.AppendFormat(" (tbldetail.lastplayed is null) ");
                        }
                        else if (field.DateOperator.Operator == DateOperators.IsNotEmpty)
                        {
                            alreadyHandled = true;

                            query.AppendFormat(" (tbldetail.lastplayed is not null) ");
                        }
                        else
                            query.AppendFormat("({0}.user_id={1}) AND ", "tblhistory", _currentUser.UserId);
                    }

                    if (!alreadyHandled)
                    {
                        // Comparisons other than the empty tests use a date-only form of the
                        // column, so a stored time of day cannot stop a date from matching Is or
                        // IsNot. The empty tests append the raw column themselves further down.
                        if ((field.DateOperator.Operator != DateOperators.IsEmpty) && (field.DateOperator.Operator != DateOperators.IsNotEmpty))
                        {
                            // Outside MySQL the date is rebuilt as text. STR(n, 2) pads a
                            // one-digit month or day with a leading space and REPLACE turns that
                            // space into 0, so month 3 becomes "03". The result then sorts and
                            // compares like the yyyy-MM-dd literals written below.
                            if (_connectionData.DatabaseType == DatabaseTypes.MySQL)
                                query.AppendFormat(@"DATE({0})", field.AdvancedSearchField.DbField);
                            else
                            {
                                query.AppendFormat(@"ltrim(str(DATEPART(year, {0}))) + '-' + REPLACE(STR(DATEPART(month, {0}), 2), SPACE(1), '0') + '-' + REPLACE(STR(DATEPART(day, {0}), 2), SPACE(1), '0')", field.AdvancedSearchField.DbField);
                            }
                        }
                    }

                    // A missing date param falls back to DateTime.MinValue, which formats as
                    // 0001-01-01.
                    DateTime date1 = field.DateParam1.HasValue ? field.DateParam1.Value : DateTime.MinValue;
                    DateTime date2 = field.DateParam2.HasValue ? field.DateParam2.Value : DateTime.MinValue;

                    switch (field.DateOperator.Operator)
                    {
                        case DateOperators.Is:
                            query.AppendFormat(" = '{0}'", date1.ToString("yyyy-MM-dd"));
                            break;
                        case DateOperators.IsNot:
                            query.AppendFormat(" <> '{0}'", date1.ToString("yyyy-MM-dd"));
                            break;
                        case DateOperators.IsAtMost:
                            query.AppendFormat(" <= '{0}'", date1.ToString("yyyy-MM-dd"));
                            break;
                        case DateOperators.IsAtLeast:
                            query.AppendFormat(" >= '{0}'", date1.ToString("yyyy-MM-dd"));
                            break;
                        case DateOperators.IsInTheRange:
                            // The upper bound is the day after DateParam2, compared with < against
                            // the unwrapped column, so rows at any time on DateParam2 itself still
                            // match. For example, an end date on the 9th gives "< '…-10'".
                            query.AppendFormat(" >= '{0}' AND {1} < '{2}'", date1.ToString("yyyy-MM-dd"), field.AdvancedSearchField.DbField, date2.AddDays(1).ToString("yyyy-MM-dd"));
                            break;
                        case DateOperators.IsEmpty:
                            // When alreadyHandled is set, the lastplayed test has already been
                            // written, and appending here would add a second condition.
                            if (!alreadyHandled)
                                query.AppendFormat(" {0} IS NULL ", field.AdvancedSearchField.DbField);
                            break;
                        case DateOperators.IsNotEmpty:
                            if (!alreadyHandled)
                                query.AppendFormat(" {0} IS NOT NULL ", field.AdvancedSearchField.DbField);
                            break;
                        case DateOperators.InTheLast:
                        case DateOperators.NotInTheLast:

                            // The cutoff counts back from the local DateTime.Now: Weeks with 2
                            // subtracts 14 days, and Months and Years use calendar arithmetic. A
                            // DynamicDateType that no case matches leaves the cutoff at today.
                            var resultDate = DateTime.Now;

                            switch (field.DynamicDateType)
                            {
                                case DynamicDateTypes.Days:
                                    resultDate = resultDate.AddDays(-field.DynamicDateParam.Value);
                                    break;
                                case DynamicDateTypes.Weeks:
                                    resultDate = resultDate.AddDays(-(field.DynamicDateParam.Value * 7));
                                    break;
                                case DynamicDateTypes.Months:
                                    resultDate = resultDate.AddMonths(-field.DynamicDateParam.Value);
                                    break;
                                case DynamicDateTypes.Years:
                                    resultDate = resultDate.AddYears(-field.DynamicDateParam.Value);
                                    break;
                            }

                            // Only the day of the cutoff is written, and both forms include that
                            // day: InTheLast is on or after it, NotInTheLast is on or before it.
                            if (field.DateOperator.Operator == DateOperators.InTheLast)
                                query.AppendFormat(" >= '{0}'", resultDate.ToString("yyyy-MM-dd"));
                            else
                                query.AppendFormat(" <= '{0}'", resultDate.ToString("yyyy-MM-dd"));

                            break;
                    }
                    break;
            }

            return query.ToString();
        }

        /// <summary>
        /// Mirrors FieldToSql's cases but writes the field's Name followed by words and needs no
        /// database access; for example, Name Year with IsInTheRange, 1 and 5 gives "Year is in the
        /// range 1-5". The null rule and the up-front .Value reads match FieldToSql.
        /// </summary>
        private string FieldToText(AdvancedSearchFieldHolder field)
        {
            if (field?.AdvancedSearchField == null)
                return string.Empty;

            var sbText = new StringBuilder();

            sbText.Append(field.AdvancedSearchField.Name);
            sbText.Append(" ");

            switch (field.AdvancedSearchField.FieldType)
            {
                case AdvancedSearchType.Textual:

                    // The raw TextualParam is shown, without the backslash escaping that
                    // FieldToSql applies.
                    var textVal = field.TextualParam;

                    switch (field.TextualOperator.Operator)
                    {
                        case TextOperators.Contains:
                            sbText.AppendFormat("contains {0}", textVal);
                            break;
                        case TextOperators.DoesNotContain:
                            sbText.AppendFormat("does not contain {0}", textVal);
                            break;
                        case TextOperators.Is:
                            sbText.AppendFormat("is {0}", textVal);
                            break;
                        case TextOperators.IsNot:
                            sbText.AppendFormat("is not {0}", textVal);
                            break;
                        case TextOperators.StartsWith:
                            sbText.AppendFormat("starts with {0}", textVal);
                            break;
                        case TextOperators.EndsWith:
                            sbText.AppendFormat("ends with {0}", textVal);
                            break;
                        case TextOperators.IsEmpty:
                            // Both empty operators still append TextualParam after their words.
                            sbText.AppendFormat("is empty {0}", textVal);
                            break;
                        case TextOperators.IsNotEmpty:
                            sbText.AppendFormat("is not empty {0}", textVal);
                            break;
                    }

                    break;
                case AdvancedSearchType.Numeric:

                    var value1 = field.ValueParam1.Value;
                    var value2 = field.ValueParam2.Value;

                    switch (field.NumericalOperator.Operator)
                    {
                        case ValueOperators.Is:
                            sbText.AppendFormat("is {0}", value1);
                            break;
                        case ValueOperators.IsNot:
                            sbText.AppendFormat("is not {0}", value1);
                            break;
                        case ValueOperators.IsAtMost:
                            sbText.AppendFormat("is at most {0}", value1);
                            break;
                        case ValueOperators.IsAtLeast:
                            sbText.AppendFormat("is at least {0}", value1);
                            break;
                        case ValueOperators.IsInTheRange:
                            sbText.AppendFormat("is in the range {0}-{1}", value1, value2);
                            break;
                        case ValueOperators.IsEmpty:
                            sbText.Append("is empty");
                            break;
                        case ValueOperators.IsNotEmpty:
                            sbText.Append("is not empty");
                            break;
                    }

                    break;
                case AdvancedSearchType.Boolean:

                    switch (field.BoolOperator.Operator)
                    {
                        case BoolOperators.True:
                            sbText.Append("is true");
                            break;
                        case BoolOperators.False:
                            sbText.Append("is false");
                            break;
                    }
                    break;
                case AdvancedSearchType.Rating:

                    var rating1 = field.RatingParam1;
                    var rating2 = field.RatingParam2;

                    switch (field.RatingOperator.Operator)
                    {
                        case RatingOperators.Is:
                            // Ratings are shown as held in the holder, not through UpsizeRating,
                            // so the words can differ from the values compared in SQL.
                            sbText.AppendFormat("is {0}", field.RatingParam1);
                            break;
                        case RatingOperators.IsNot:
                            sbText.AppendFormat("is not {0}", field.RatingParam1);
                            break;
                        case RatingOperators.IsAtMost:
                            sbText.AppendFormat("is at most {0}", field.RatingParam1);
                            break;
                        case RatingOperators.IsAtLeast:
                            sbText.AppendFormat("is at least {0}", field.RatingParam1);
                            break;
                        case RatingOperators.IsInTheRange:
                            sbText.AppendFormat("is in the range {0}-{1}", field.RatingParam1, rating2);
                            break;
                        case RatingOperators.IsEmpty:
                            sbText.Append("is empty");
                            break;
                        case RatingOperators.IsNotEmpty:
                            sbText.Append("is not empty");
                            break;
                    }

                    break;
                case AdvancedSearchType.ReleaseType:

                    var releaseType = field.ReleaseTypeParam;

                    switch (field.ReleaseTypeOperator.Operator)
                    {
                        case ReleaseTypeOperators.Is:
                            sbText.AppendFormat("is {0}", releaseType.Value);
                            break;
                        case ReleaseTypeOperators.IsNot:
                            sbText.AppendFormat("is not {0}", releaseType.Value);
                            break;

                    }

                    break;
                case AdvancedSearchType.Quality:

                    var quality1 = field.QualityParam1;
                    var quality2 = field.QualityParam2;

                    switch (field.QualityOperator.Operator)
                    {
                        case QualityOperators.Is:
                            sbText.AppendFormat("is {0}", quality1);
                            break;
                        case QualityOperators.IsNot:
                            sbText.AppendFormat("is not {0}", quality1);
                            break;
                        case QualityOperators.IsAtMost:
                            sbText.AppendFormat("is at most {0}", quality1);
                            break;
                        case QualityOperators.IsAtLeast:
                            sbText.AppendFormat("is at least {0}", quality1);
                            break;
                        case QualityOperators.IsInTheRange:
                            sbText.AppendFormat("is in the range {0}-{1}", quality1, quality2);
                            break;
                        case QualityOperators.IsEmpty:
                            sbText.Append("is empty");
                            break;
                        case QualityOperators.IsNotEmpty:
                            sbText.Append("is not empty");
                            break;
                    }

                    break;
                case AdvancedSearchType.SongLength:

                    var length1 = field.LengthParam1;
                    // Lengths are shown as whole seconds, not as the hh:mm:ss text the user
                    // supplied.
                    var length1Int = LengthStringToInt(length1);
                    var length2 = field.LengthParam2;
                    var length2Int = LengthStringToInt(length2);

                    switch (field.LengthOperator.Operator)
                    {
                        case LengthOperators.Is:
                            sbText.AppendFormat("is {0}", length1Int);
                            break;
                        case LengthOperators.IsNot:
                            sbText.AppendFormat("is not {0}", length1Int);
                            break;
                        case LengthOperators.IsAtMost:
                            sbText.AppendFormat("is at most {0}", length1Int);
                            break;
                        case LengthOperators.IsAtLeast:
                            sbText.AppendFormat("is at least {0}", length1Int);
                            break;
                        case LengthOperators.IsInTheRange:
                            sbText.AppendFormat("is in the range {0}-{1}", length1Int, length2Int);
                            break;

                    }

                    break;
                case AdvancedSearchType.Popularity:

                    // Unlike ratings, popularity is shown after UpsizeObscure, so the text matches
                    // the values used in SQL.
                    var pop1 = HeliumHelpers.UpsizeObscure(field.PopularityParam1.Value);
                    var pop2 = HeliumHelpers.UpsizeObscure(field.PopularityParam2.Value);

                    switch (field.PopularityOperator.Operator)
                    {
                        case PopularityOperators.Is:
                            sbText.AppendFormat("is {0}", pop1);
                            break;
                        case PopularityOperators.IsNot:
                            sbText.AppendFormat("is not {0}", pop1);
                            break;
                        case PopularityOperators.IsAtMost:
                            sbText.AppendFormat("is at most {0}", pop1);
                            break;
                        case PopularityOperators.IsAtLeast:
                            sbText.AppendFormat("is at least {0}", pop1);
                            break;
                        case PopularityOperators.IsInTheRange:
                            sbText.AppendFormat("is in the range {0}-{1}", pop1, pop2);
                            break;
                        case PopularityOperators.IsEmpty:
                            sbText.Append("is empty");
                            break;
                        case PopularityOperators.IsNotEmpty:
                            sbText.Append("is not empty");
                            break;
                    }

                    break;
                case AdvancedSearchType.OpenPara:
                    sbText.Append("(");
                    break;
                case AdvancedSearchType.ClosePara:
                    sbText.Append(")");
                    break;
                case AdvancedSearchType.FileType:

                    var audioType = field.FileTypeParam;
                    var audioTypeStr = string.Empty;

                    // The stored value is cast to AudioFileTypes only to pick a display name. A
                    // value that no case lists leaves the empty string, so the text ends with "is
                    // " and nothing after it.
                    switch ((AudioFileTypes)audioType.Value)
                    {
                        case AudioFileTypes.AAC:
                            audioTypeStr = "AAC";
                            break;
                        case AudioFileTypes.FLAC:
                            audioTypeStr = "FLAC";
                            break;
                        case AudioFileTypes.MPEG:
                            audioTypeStr = "MPEG";
                            break;
                        case AudioFileTypes.MPEGPlus:
                            audioTypeStr = "MPEG Plus";
                            break;
                        case AudioFileTypes.Monkey:
                            audioTypeStr = "Monkey Audio";
                            break;
                        case AudioFileTypes.OGG:
                            audioTypeStr = "Ogg Vorbis";
                            break;
                        case AudioFileTypes.WAVE:
                            audioTypeStr = "WAVE";
                            break;
                        case AudioFileTypes.WMA:
                            audioTypeStr = "WMA";
                            break;
                        case AudioFileTypes.WavePack:
                            audioTypeStr = "WavPack";
                            break;
                        case AudioFileTypes.M4A:
                            audioTypeStr = "M4A";
                            break;
                    }

                    switch (field.FileTypeOperator.Operator)
                    {
                        case FileTypeOperators.Is:
                            sbText.AppendFormat("is {0}", audioTypeStr);
                            break;
                        case FileTypeOperators.IsNot:
                            sbText.AppendFormat("is not {0}", audioTypeStr);
                            break;
                    }

                    break;
                case AdvancedSearchType.Date:

                    DateTime date1 = field.DateParam1.HasValue ? field.DateParam1.Value : DateTime.MinValue;
                    DateTime date2 = field.DateParam2.HasValue ? field.DateParam2.Value : DateTime.MinValue;

                    switch (field.DateOperator.Operator)
                    {
                        case DateOperators.Is:
                            // Dates are printed with DateTime's default culture-dependent format,
                            // including the time, rather than the yyyy-MM-dd form used in SQL.
                            sbText.AppendFormat("is {0}", date1);
                            break;
                        case DateOperators.IsNot:
                            sbText.AppendFormat("is not {0}", date1);
                            break;
                        case DateOperators.IsAtMost:
                            sbText.AppendFormat("is at most {0}", date1);
                            break;
                        case DateOperators.IsAtLeast:
                            sbText.AppendFormat("is at least {0}", date1);
                            break;
                        case DateOperators.IsInTheRange:
                            sbText.AppendFormat("is in the range {0}-{1}", date1, date2);
                            break;
                        case DateOperators.IsEmpty:
                            sbText.Append("is empty");
                            break;
                        case DateOperators.IsNotEmpty:
                            sbText.Append("is not empty");
                            break;
                        case DateOperators.InTheLast:
                        case DateOperators.NotInTheLast:

                            // Starts as days, so both Days and any type that no case matches read
                            // as days.
                            var txt = "days";

                            switch (field.DynamicDateType)
                            {
                                case DynamicDateTypes.Weeks:
                                    txt = "weeks";
                                    break;
                                case DynamicDateTypes.Months:
                                    txt = "months";
                                    break;
                                case DynamicDateTypes.Years:
                                    txt = "years";
                                    break;
                            }

                            if (field.DateOperator.Operator == DateOperators.InTheLast)
                                sbText.AppendFormat("in the last {0} {1}", field.DynamicDateParam.Value, txt);
                            else
                                sbText.AppendFormat("not in the last {0} {1}", field.DynamicDateParam.Value, txt);

                            break;
                    }

                    break;
            }

            return sbText.ToString();
        }

        /// <summary>
        /// Walks QueryData in order, appending each term followed by its holder's CombineType. Take
        /// holders A(AND), OpenPara, B(OR), C(AND), ClosePara(x), D with empty bracket DbFields:
        /// the result is "(A)AND((B)OR(C))x(D)". The word after a group comes from the ClosePara
        /// holder, and C's word is dropped. CombineType is appended as is, with no added spaces.
        /// </summary>
        public string GetQuery()
        {
            var result = new StringBuilder();
            var count = 0;

            for (var i = 0; i < QueryData.Count; i++)
            {
                var holder = QueryData[i];

                // Bracket entries are not wrapped; wrapping them would turn a group's "(" into
                // "(()" and unbalance the query.
                var skipParen = holder.AdvancedSearchField.FieldType == AdvancedSearchType.OpenPara ||
                                holder.AdvancedSearchField.FieldType == AdvancedSearchType.ClosePara;

                if (!skipParen)
                    result.Append("(");

                result.Append(FieldToSql(holder));

                if (!skipParen)
                    result.Append(")");

                // No combine word follows an OpenPara, because the first term inside the group
                // comes straight after the bracket.
                var addCombo = holder.AdvancedSearchField.FieldType != AdvancedSearchType.OpenPara;

                // count always equals i here, so this condition only skips the combine word after
                // the final holder.
                if ((count < (QueryData.Count - 1)) && addCombo)
                {
                    var doAdd = true;

                    if (i < (QueryData.Count - 1))
                    {
                        var next = QueryData[i + 1];

                        // No combine word goes before a ClosePara, so the last term of a group
                        // closes cleanly; the ClosePara's own combine word joins the group to what
                        // follows.
                        if (next.AdvancedSearchField.FieldType == AdvancedSearchType.ClosePara)
                        {
                            doAdd = false;
                        }
                    }

                    if (doAdd)
                        result.Append(holder.ExpressionCombineField.CombineType);
                }

                count++;
            }

            return result.ToString();
        }

        /// <summary>
        /// Reads fixed positions 0–1, 3–4 and 6–7, so the input must be hh:mm:ss with any
        /// single-character separators: "01:02:03" gives 3723. A part that fails to parse counts as
        /// 0. A string shorter than eight characters makes Substring throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public int LengthStringToInt(string data)
        {
            var hours = data.Substring(0, 2);
            var minutes = data.Substring(3, 2);
            var seconds = data.Substring(6, 2);

            int.TryParse(hours, out var hoursInt);
            int.TryParse(minutes, out var minutesInt);
            int.TryParse(seconds, out var secondsInt);

            return (hoursInt * 3600) + (minutesInt * 60) + secondsInt;
        }

        /// <summary>
        /// Any exception from FieldToSql, such as an unset .Value param or a short length string,
        /// becomes an empty string here. GetQuery calls FieldToSql directly, so exceptions there
        /// are not caught.
        /// </summary>
        public string HolderToQuery(AdvancedSearchFieldHolder holder)
        {
            try
            {
                return FieldToSql(holder);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// No exception handling here, unlike HolderToQuery.
        /// </summary>
        public string HolderToText(AdvancedSearchFieldHolder holder)
        {
            return FieldToText(holder);
        }

        /// <summary>
        /// Joins the descriptions with a comma and Environment.NewLine between items and nothing
        /// after the last. An empty list returns an empty string, and a null entry contributes an
        /// empty description.
        /// </summary>
        public string HolderToText(List<AdvancedSearchFieldHolder> holders)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < holders.Count; i++)
            {
                sb.Append(HolderToText(holders[i]));

                if (i < (holders.Count - 1))
                {
                    sb.AppendLine(",");
                }
            }

            return sb.ToString();
        }
    }
}
