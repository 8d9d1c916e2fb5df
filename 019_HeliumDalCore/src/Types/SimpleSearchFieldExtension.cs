/*
 * Turns a list of search fields and one search argument into a query filter, either as a dynamic
 * LINQ predicate string or as a SQL statement that selects tblDetail.detail_id. Each field is
 * first mapped to a name by ToSqlField or ToLinqField, and fields that map to an empty string are
 * skipped. The four numeric fields only take part when the argument parses as an int, and every
 * other field gets an equality or substring/LIKE test. The resulting conditions are joined with
 * OR, so a row matches if any one field matches.
 */
using System.Collections.Generic;
using System.Text;

namespace Helium.Dal.Core.Types
{
    public static class SimpleSearchFieldExtension
    {
        /// <summary>
        /// Maps each field to its tblDetail column, qualified with the table name. Several columns
        /// differ from the enum name, e.g. Language is lang and Key is tkey. Any unlisted value
        /// yields an empty string, which the SQL builder treats as "skip this field".
        /// </summary>
        public static string ToSqlField(this SimpleSearchField field)
        {
            return field switch
            {
                SimpleSearchField.Path => "tblDetail.path",
                SimpleSearchField.Filename => "tblDetail.filename",
                SimpleSearchField.Artist => "tblDetail.artist",
                SimpleSearchField.Title => "tblDetail.title",
                SimpleSearchField.Subtitle => "tblDetail.subtitle",
                SimpleSearchField.Album => "tblDetail.album",
                SimpleSearchField.Remix => "tblDetail.remix",
                SimpleSearchField.RecYear => "tblDetail.recyear",
                SimpleSearchField.Bpm => "tblDetail.bpm",
                SimpleSearchField.Genre => "tblDetail.genre",
                SimpleSearchField.Tempo => "tblDetail.tempo",
                SimpleSearchField.Preference => "tblDetail.preference",
                SimpleSearchField.Mood => "tblDetail.mood",
                SimpleSearchField.Situation => "tblDetail.situation",
                SimpleSearchField.ArtistSortOrder => "tblDetail.artistsortorder",
                SimpleSearchField.TitleSortOrder => "tblDetail.titlesortorder",
                SimpleSearchField.AlbumSortOrder => "tblDetail.albumsortorder",
                SimpleSearchField.Comment => "tblDetail.comment",
                SimpleSearchField.Composer => "tblDetail.composer",
                SimpleSearchField.Copyright => "tblDetail.copyright",
                SimpleSearchField.EncodedBy => "tblDetail.encoded_by",
                SimpleSearchField.Media => "tblDetail.media",
                SimpleSearchField.Produced => "tblDetail.produced",
                SimpleSearchField.Publisher => "tblDetail.publisher",
                SimpleSearchField.RelYear => "tblDetail.relyear",
                SimpleSearchField.SoftwareSettings => "tblDetail.software_settings",
                SimpleSearchField.Lyricist => "tblDetail.lyricist",
                SimpleSearchField.AlbumSubtitle => "tblDetail.AlbumSubtitle",
                SimpleSearchField.Language => "tblDetail.lang",
                SimpleSearchField.OriginalArtist => "tblDetail.org_artist",
                SimpleSearchField.OriginalTitle => "tblDetail.org_title",
                SimpleSearchField.OriginalLyricist => "tblDetail.org_lyricist",
                SimpleSearchField.OriginalYear => "tblDetail.orgyear",
                SimpleSearchField.BandOrchestra => "tblDetail.band_orch",
                SimpleSearchField.Conductor => "tblDetail.conductor",
                SimpleSearchField.PartOfSeries => "tblDetail.PartOfSeries",
                SimpleSearchField.AlbumArtist => "tblDetail.AlbumArtist",
                SimpleSearchField.Grouping => "tblDetail.grouping",
                SimpleSearchField.Isrc => "tblDetail.isrc",
                SimpleSearchField.FileOwner => "tblDetail.FileOwner",
                SimpleSearchField.AlbumArtistSortOrder => "tblDetail.AlbumArtistSortOrder",
                SimpleSearchField.Custom1 => "tblDetail.custom1",
                SimpleSearchField.Custom2 => "tblDetail.custom2",
                SimpleSearchField.Custom3 => "tblDetail.custom3",
                SimpleSearchField.Custom4 => "tblDetail.custom4",
                SimpleSearchField.Custom5 => "tblDetail.custom5",
                SimpleSearchField.Custom6 => "tblDetail.custom6",
                SimpleSearchField.Custom7 => "tblDetail.custom7",
                SimpleSearchField.Custom8 => "tblDetail.custom8",
                SimpleSearchField.Custom9 => "tblDetail.custom9",
                SimpleSearchField.Custom10 => "tblDetail.custom10",
                SimpleSearchField.Key => "tblDetail.tkey",
                SimpleSearchField.AlbumVersion => "tblDetail.AlbumVersion",
                _ => string.Empty,
            };
        }
        /// <summary>
        /// Maps each field to the property name used inside the dynamic LINQ text, which can differ
        /// from both the enum and the SQL column: RecYear becomes RecordingYear, FileOwner becomes
        /// Owner and Key becomes InitialKey. Unlisted values give an empty string and are skipped
        /// by GetLinqClause.
        /// </summary>
        public static string ToLinqField(this SimpleSearchField field)
        {
            return field switch
            {
                SimpleSearchField.Path => "Path",
                SimpleSearchField.Filename => "Filename",
                SimpleSearchField.Artist => "Artist",
                SimpleSearchField.Title => "Title",
                SimpleSearchField.Subtitle => "Subtitle",
                SimpleSearchField.Album => "Album",
                SimpleSearchField.Remix => "Remix",
                SimpleSearchField.RecYear => "RecordingYear",
                SimpleSearchField.Bpm => "Bpm",
                SimpleSearchField.Genre => "Genre",
                SimpleSearchField.Tempo => "Tempo",
                SimpleSearchField.Preference => "Preference",
                SimpleSearchField.Mood => "Mood",
                SimpleSearchField.Situation => "Situation",
                SimpleSearchField.ArtistSortOrder => "ArtistSortOrder",
                SimpleSearchField.TitleSortOrder => "TitleSortOrder",
                SimpleSearchField.AlbumSortOrder => "AlbumSortOrder",
                SimpleSearchField.Comment => "Comment",
                SimpleSearchField.Composer => "Composer",
                SimpleSearchField.Copyright => "Copyright",
                SimpleSearchField.EncodedBy => "EncodedBy",
                SimpleSearchField.Media => "Media",
                SimpleSearchField.Produced => "Produced",
                SimpleSearchField.Publisher => "Publisher",
                SimpleSearchField.RelYear => "ReleaseYear",
                SimpleSearchField.SoftwareSettings => "SoftwareSettings",
                SimpleSearchField.Lyricist => "Lyricist",
                SimpleSearchField.AlbumSubtitle => "AlbumSubtitle",
                SimpleSearchField.Language => "Language",
                SimpleSearchField.OriginalArtist => "OrgArtist",
                SimpleSearchField.OriginalTitle => "OrgTitle",
                SimpleSearchField.OriginalLyricist => "OrgLyricist",
                SimpleSearchField.OriginalYear => "OrgYear",
                SimpleSearchField.BandOrchestra => "BandOrchestra",
                SimpleSearchField.Conductor => "Conductor",
                SimpleSearchField.PartOfSeries => "PartOfSeries",
                SimpleSearchField.AlbumArtist => "AlbumArtist",
                SimpleSearchField.Grouping => "Grouping",
                SimpleSearchField.Isrc => "Isrc",
                SimpleSearchField.FileOwner => "Owner",
                SimpleSearchField.AlbumArtistSortOrder => "AlbumArtistSortOrder",
                SimpleSearchField.Custom1 => "Custom1",
                SimpleSearchField.Custom2 => "Custom2",
                SimpleSearchField.Custom3 => "Custom3",
                SimpleSearchField.Custom4 => "Custom4",
                SimpleSearchField.Custom5 => "Custom5",
                SimpleSearchField.Custom6 => "Custom6",
                SimpleSearchField.Custom7 => "Custom7",
                SimpleSearchField.Custom8 => "Custom8",
                SimpleSearchField.Custom9 => "Custom9",
                SimpleSearchField.Custom10 => "Custom10",
                SimpleSearchField.Key => "InitialKey",
                SimpleSearchField.AlbumVersion => "AlbumVersion",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Escapes the argument for use inside a double-quoted string literal in the LINQ text.
        /// Backslashes must be doubled before quotes are escaped, because in the reverse order the
        /// backslash added before each quote would be doubled again. Example: a"b\ becomes a\"b\\.
        /// </summary>
        private static string EscapeLinqString(string value)
        {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// Builds a predicate of the form cond || cond, followed by a line break. Example: fields
        /// Artist and Bpm with arg "Ab" and exactMatches false give
        /// Artist.ToLower().Contains("ab"), because "Ab" is not an int and so Bpm adds nothing.
        /// </summary>
        public static string GetLinqClause(List<SimpleSearchField> fields, string quotedArg, string arg, bool exactMatches)
        {
            StringBuilder sb = new StringBuilder();
            List<string> lines = new List<string>();
            foreach (SimpleSearchField field in fields)
            {
                string sField = field.ToLinqField();
                if (!string.IsNullOrEmpty(sField))
                {
                    string sLine;

                    // Numeric fields are compared as numbers, so they only contribute when arg
                    // parses as an int. With arg "120" and Bpm this yields Bpm == 120, while arg
                    // "abc" drops the field entirely rather than producing a condition.
                    if (field == SimpleSearchField.RecYear ||
                        field == SimpleSearchField.Bpm ||
                        field == SimpleSearchField.RelYear ||
                        field == SimpleSearchField.OriginalYear)
                    {
                        int intValue;
                        if (int.TryParse(arg, out intValue))
                        {
                            // The raw arg is written here, not intValue. TryParse accepts
                            // surrounding whitespace, so " 120" produces Bpm ==  120.
                            sLine = sField + " == " + arg + " ";
                            lines.Add(sLine);
                        }
                    }
                    else
                    {
                        // Both sides are lowercased so that matching ignores case: the property
                        // through ToLower() inside the expression, and the argument here before
                        // escaping. Exact mode compares with ==, while the other mode uses
                        // Contains for a substring match.
                        sLine = exactMatches ? sField + ".ToLower() == \"" + EscapeLinqString(arg.ToLower()) + "\" " : sField + ".ToLower().Contains(\"" + EscapeLinqString(arg.ToLower()) + "\") ";
                        lines.Add(sLine);
                    }
                }
            }
            // If no field produced a condition, Join returns an empty string and the result is
            // only a line break.
            sb.AppendLine(string.Join(" || ", lines));


            return sb.ToString();
        }

        /// <summary>
        /// Builds a complete SELECT of detail ids, with the conditions joined by OR and a semicolon
        /// on its own final line. Text fields compare against quotedArg exactly as given, so any
        /// quoting and wildcards must already be in it, while numeric fields use the parsed int.
        /// Example: fields Artist and RecYear, arg "1999" and a quotedArg of '%1999%' give
        /// lower(tblDetail.artist) LIKE '%1999%' OR lower(tblDetail.recyear) = 1999.
        /// </summary>
        public static string GetSqlFromSimpleSearchFields(List<SimpleSearchField> fields, string quotedArg, string arg, bool exactMatches,
            Helium.Abstractions.Types.DatabaseTypes databaseType)
        {
            //using quotedArg to enable escaping and invisibility to injection 
            //    e.g. important when arg contains single quote/escape character
            //using args (typically extracted by OR'ing lowercase versions or arguments)
            //    which can't be index in query so no performance benefit from trying to compare to lowercase field

            StringBuilder sb = new StringBuilder();
            // The WHERE keyword is emitted before any condition is known; the joined conditions
            // follow on the next line.
            sb.AppendLine("SELECT tblDetail.detail_id FROM tblDetail WHERE ");
            List<string> lines = new List<string>();
            foreach (SimpleSearchField field in fields)
            {
                string sField = field.ToSqlField();
                if (!string.IsNullOrEmpty(sField))
                {
                    string sLine;

                    // Same numeric check as the LINQ builder: a non-integer arg removes these four
                    // fields from the query instead of adding a text comparison.
                    if (field == SimpleSearchField.RecYear ||
                        field == SimpleSearchField.Bpm ||
                        field == SimpleSearchField.RelYear ||
                        field == SimpleSearchField.OriginalYear)
                    {
                        int intValue;
                        if (int.TryParse(arg, out intValue))
                        {
                            // The parsed intValue is interpolated, not arg, so normalised text
                            // reaches the SQL. For example, arg " +42" appears as 42.
                            sLine = $"lower({sField}) = {intValue} ";
                            lines.Add(sLine);
                        }
                    }
                    else
                    {
                        if (exactMatches)
                        {
                            // Exact mode uses =, so a % inside quotedArg is compared as a literal
                            // character rather than acting as a wildcard.
                            sLine = $"lower({sField}) = {quotedArg} ";
                        }
                        else
                        {
                            // PostgreSQL gets ILIKE, which matches without regard to case; every
                            // other database type gets LIKE. The column is wrapped in lower() in
                            // both cases.
                            string sLike = databaseType == Helium.Abstractions.Types.DatabaseTypes.PostgreSQL ? "ILIKE" : "LIKE";
                            sLine = $"lower({sField}) {sLike} {quotedArg} ";
                        }
                        lines.Add(sLine);
                    }
                }
            }
            // With OR, a detail row is selected as soon as any single field matches the argument.
            sb.AppendLine(string.Join(" OR ", lines));
            sb.AppendLine(";");
            return sb.ToString();

        }

    }
}
