/*
 * Builds the FROM clause for a SQL query by scanning the query's lowercased text for table and
 * column names and joining each named table onto tblDetail. GetFromClasue grows a single string
 * step by step. Each step either appends a join after the clause built so far or wraps the clause
 * inside a join that starts with another table. GetFromClauseSql only puts FROM in front of the
 * result. Fixed chains for albums, artists and ratings replace the leading tblDetail, so where
 * they run relative to the simple appends matters.
 */
using Helium.Abstractions.Types;

namespace Helium.Dal.Helpers
{
    public static class DatabaseFromHelper
    {
        /// <summary>
        /// Templates with {0} before JOIN append a join after the clause so far, and templates that
        /// start with another table wrap it, as tblX INNER JOIN (clause) ON .... Templates without
        /// {0} are fixed chains that bring in tblDetail themselves. JOIN_ALBUM_ARTIST_DETAIL starts
        /// with a space and is concatenated onto the end.
        /// </summary>
        private const string JOIN_HISTORY = "{0} LEFT JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID";
        private const string JOIN_LYRICS = "{0} LEFT JOIN tblLyrics ON tblDetail.Detail_ID = tblLyrics.Detail_ID";

        private const string JOIN_ENTRIES =
            "{0} INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID";

        private const string JOIN_IDS = "{0} INNER JOIN tblID ON tblDetail.Detail_ID = tblID.ReferenceID";
        private const string JOIN_ALBUMS = "tblAlbums INNER JOIN {0} ON tblAlbums.Album_ID = tblDetail.Album_ID";

        private const string JOIN_ALBUMS_ALBUMRATING =
            "tblAlbums INNER JOIN tblAlbumRating ON tblAlbumRating.Album_ID = tblAlbums.Album_id INNER JOIN tblDetail ON tblDetail.Album_id = tblAlbums.Album_id ";

        private const string JOIN_ARTISTS_ARTISTRATING =
            "tblArtists INNER JOIN tblArtistRating ON tblArtistRating.Artist_ID = tblArtists.Artist_ID INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.Artist_id = tblArtists.Artist_id INNER JOIN tblDetail ON tblDetail.Detail_id = tblArtist_x_detail.Detail_id ";

        private const string JOIN_ARTIST_X_DETAIL =
            "{0} INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID";

        private const string JOIN_ARTISTS =
            "tblArtists INNER JOIN {0} ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID";

        private const string JOIN_ARTISTS_RAW =
            "tblArtists  INNER JOIN tblArtist_x_detail ON tblArtists.Artist_ID = tblArtist_x_detail.Artist_ID INNER JOIN tblDetail ON tblArtist_x_detail.Detail_id = tblDetail.detail_id ";

        private const string JOIN_ALBUM_ARTIST_DETAIL =
            " INNER JOIN tblArtist_x_detail ON tblDetail.Detail_id = tblArtist_x_detail.Detail_ID INNER JOIN tblArtists ON tblArtist_x_detail.Artist_ID = tblArtists.Artist_ID  ";

        private const string JOIN_COUNTRIES =
            "tblCountries INNER JOIN {0} ON tblCountries.Country_ID = tblArtists.Country_ID";

        private const string JOIN_ARTIST_RELATIONS_RELATED =
            "tblArtistRelations INNER JOIN {0} ON tblArtistRelations.RelatedArtist_ID = tblArtists.Artist_ID";

        private const string JOIN_ARTIST_RELATIONS =
            "tblArtistRelations INNER JOIN {0} ON tblArtistRelations.Artist_ID = tblArtists.Artist_ID";

        private const string JOIN_RATING = "tblRating INNER JOIN {0} ON tblRating.Detail_ID = tblDetail.Detail_ID ";

        private const string JOIN_ALBUM_RATING =
            "tblAlbumRating INNER JOIN {0} ON tblAlbumRating.Album_ID = tblAlbums.Album_ID ";

        private const string JOIN_ARTIST_RATING =
            "tblArtistRating INNER JOIN {0} ON tblArtistRating.Artist_ID = tblArtists.Artist_ID ";

        private const string JOIN_PODCASTITEM =
            "tblPodcastItem INNER JOIN {0} ON tblPodcastItem.Detail_ID = tblDetail.Detail_ID";

        private const string JOIN_CATEGORY_X_DETAIL =
            "tblCategory_x_Detail INNER JOIN {0} ON tblCategory_x_Detail.Detail_ID = tblDetail.Detail_ID";

        private const string JOIN_GENRE_X_DETAIL =
            "{0} INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID";

        private const string JOIN_GENRE = "{0} INNER JOIN tblGenres on tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID";

        private const string JOIN_LABELS_X_DETAIL =
            "{0} INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_Id = tblDetail.Detail_Id";

        private const string JOIN_LABELS = "{0} INNER JOIN  tblLabels ON tblLabels_x_Detail.Label_Id = tblLabels.Label_Id";

        private const string JOIN_ARTISTS_DETAIL_GENRE_RATING =
            "tblArtists inner join tblArtist_x_detail on tblArtist_x_detail.artist_id = tblArtists.artist_id inner join tblDetail on tblDetail.detail_id = tblArtist_x_detail.detail_id inner join tblGenre_x_detail on tblGenre_x_detail.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblgenre_x_detail.genre_id inner join tblRating on tblRating.detail_id = tblDetail.detail_id ";

        /// <summary>
        /// Returns the clause body without the FROM keyword. Matching is plain substring search, so
        /// a table name occurring anywhere in the text, even inside a longer name, counts as a
        /// reference.
        /// </summary>
        public static string GetFromClasue(string query, DatabaseTypes dbtype)
        {
            // Lowercasing makes every test case-insensitive; fromClause keeps the templates' mixed
            // case, so the tests on it further down lower it again.
            string tmpQuery = query.ToLower();

            string fromClause = "tblDetail";

            // Rating tables imply their parent table: appending the parent's name to tmpQuery
            // makes the later tests act as if the query had named it. For example, a query naming
            // only tblAlbumRating gains " tblalbums", so the album block below builds the album
            // rating chain.
            if (tmpQuery.Contains("tblalbumrating"))
            {
                if (!tmpQuery.Contains("tblalbums"))
                {
                    tmpQuery += " tblalbums";
                }
            }

            if (tmpQuery.Contains("tblartistrating"))
            {
                if (!tmpQuery.Contains("tblartists"))
                {
                    tmpQuery += " tblartists";
                }
            }

            if (tmpQuery.Contains("tblrating"))
            {
                if (!tmpQuery.Contains("tbldetail"))
                {
                    tmpQuery += " tbldetail";
                }
            }

            // Artists, ratings and genres together return the fixed five-table chain at once, so
            // no history, lyrics, id, label or other join is added. Because artist rating implies
            // artists, a query naming tblArtistRating, tblRating and tblGenres also ends here.
            if (tmpQuery.Contains("tblartists") && tmpQuery.Contains("tblrating") &&
                tmpQuery.Contains("tblgenres"))
            {
                fromClause = JOIN_ARTISTS_DETAIL_GENRE_RATING;
                return fromClause;
            }

            // History and lyrics are LEFT joins, which keep details that have no history or lyrics
            // row; entries and ids are inner joins.
            if (tmpQuery.Contains("tblhistory"))
                fromClause = string.Format(JOIN_HISTORY, fromClause);
            if (tmpQuery.Contains("tbllyrics"))
                fromClause = string.Format(JOIN_LYRICS, fromClause);
            if (tmpQuery.Contains("tblentries"))
                fromClause = string.Format(JOIN_ENTRIES, fromClause);

            if (tmpQuery.Contains("tblid"))
            {
                // When tblID appears in a NOT IN subquery for idtype 3 or 1, that subquery reads
                // tblID itself and no join is added. The test compares exact lowercase text, so
                // the subquery is recognised only when spelled with this spacing.
                if (!tmpQuery.Contains("(tbldetail.detail_id not in ( select tblid.referenceid from tblid where idtype=3 ))") &&
                    !tmpQuery.Contains("(tbldetail.detail_id not in ( select tblid.referenceid from tblid where idtype=1 ))"))
                {
                    fromClause = string.Format(JOIN_IDS, fromClause);
                }
            }

            // With album rating, the clause starts with a fixed chain that ends with tblDetail, so
            // any history, lyrics, entries or id joins added before follow it.
            if (tmpQuery.Contains("tblalbums"))
            {
                if (tmpQuery.Contains("tblalbumrating"))
                {
                    // Up to here only appends have run, so fromClause still starts with tblDetail
                    // and Substring drops exactly that word. Example: "tblDetail LEFT JOIN
                    // tblHistory ON ..." becomes the album rating chain followed by " LEFT JOIN
                    // tblHistory ON ...".
                    fromClause = JOIN_ALBUMS_ALBUMRATING + fromClause.Substring("tblDetail".Length);
                }
                else
                    fromClause = string.Format(JOIN_ALBUMS, fromClause);
            }

            // Artist rating with artists and without albums starts the clause with a fixed chain
            // that ends with tblDetail, so the joins built so far follow it. With albums, artists
            // are appended below and the artist rating join is added further down.
            if (tmpQuery.Contains("tblartistrating") && tmpQuery.Contains("tblartists") && !tmpQuery.Contains("tblalbums"))
            {
                // The tblalbums exclusion guarantees the clause still starts with tblDetail here,
                // which the Substring call relies on.
                fromClause = JOIN_ARTISTS_ARTISTRATING + fromClause.Substring("tblDetail".Length);
            }
            else if (tmpQuery.Contains("tblartists"))
            {
                // When the query names tblArtist_x_Detail, the link table is appended before
                // tblArtists, whose join condition refers to it.
                if (tmpQuery.Contains("tblartist_x_detail"))
                    fromClause += JOIN_ALBUM_ARTIST_DETAIL;
                else
                {
                    // With albums already joined, the artist link and artist joins are added after
                    // the album chain. Without albums, the clause starts with the raw artist chain,
                    // which ends with tblDetail, and the joins built so far follow it.
                    if (tmpQuery.Contains("tblalbums"))
                        fromClause += JOIN_ALBUM_ARTIST_DETAIL;
                    else
                        fromClause = JOIN_ARTISTS_RAW + fromClause.Substring("tblDetail".Length);
                }
            }

            // Countries join through tblArtists, so when the artist block above did not run, the
            // link table and artists are wrapped in first. Each wrap nests the clause, as
            // tblCountries INNER JOIN tblArtists INNER JOIN (clause) ON ... ON ....
            if (tmpQuery.Contains("tblcountries"))
            {
                string artist_countrystr = JOIN_COUNTRIES;

                if (tmpQuery.Contains("tblartists"))
                    fromClause = string.Format(artist_countrystr, fromClause);
                else if (tmpQuery.Contains("tblartist_x_detail"))
                {
                    // With the link table named but not artists, only tblArtists is wrapped here;
                    // the link table itself is appended by the tblArtist_x_Detail step further
                    // down.
                    fromClause = string.Format(artist_countrystr,
                        string.Format(JOIN_ARTISTS, fromClause));
                }
                else
                    fromClause = string.Format(artist_countrystr,
                        string.Format(JOIN_ARTISTS, string.Format(JOIN_ARTIST_X_DETAIL, fromClause)));
            }

            if (tmpQuery.Contains("tblartistrelations"))
            {
                // A relatedartist_id reference joins the relations on RelatedArtist_ID, and any
                // other reference joins them on Artist_ID. Both paths bring in the link table and
                // artists the same way the countries block does.
                if (tmpQuery.Contains("relatedartist_id"))
                {
                    if (tmpQuery.Contains("tblartists"))
                    {
                        fromClause = string.Format(JOIN_ARTIST_RELATIONS_RELATED, fromClause);
                    }
                    else if(tmpQuery.Contains("tblartist_x_detail"))
                    {
                        fromClause = string.Format(JOIN_ARTIST_RELATIONS_RELATED,
                        string.Format(JOIN_ARTISTS, fromClause));
                    }
                    else
                        fromClause = string.Format(JOIN_ARTIST_RELATIONS_RELATED,
                            string.Format(JOIN_ARTISTS, string.Format(JOIN_ARTIST_X_DETAIL, fromClause)));
                }
                else
                {
                    if (tmpQuery.Contains("tblartists"))
                    {
                        fromClause = string.Format(JOIN_ARTIST_RELATIONS, fromClause);
                    }
                    else if (tmpQuery.Contains("tblartist_x_detail"))
                    {
                        fromClause = string.Format(JOIN_ARTIST_RELATIONS,
                        string.Format(JOIN_ARTISTS, fromClause));
                    }
                    else
                        fromClause = string.Format(JOIN_ARTIST_RELATIONS,
                        string.Format(JOIN_ARTISTS, string.Format(JOIN_ARTIST_X_DETAIL, fromClause)));
                    
                }
            }

            // Wraps the clause so tblRating joins on tblDetail.Detail_ID. Because of the early
            // return above, this runs only when artists or genres are absent.
            if (tmpQuery.Contains("tblrating"))
                fromClause = string.Format(JOIN_RATING, fromClause);
            if (tmpQuery.Contains("tbllabels"))
            {
                // The link table is appended before tblLabels because the labels join condition
                // refers to it.
                fromClause = string.Format(JOIN_LABELS_X_DETAIL, fromClause);
                fromClause = string.Format(JOIN_LABELS, fromClause);
            }
                
            // Skipped when an artist chain above has already joined the link table.
            if (tmpQuery.Contains("tblartist_x_detail") && !fromClause.ToLowerInvariant().Contains("join tblartist_x_detail"))
                fromClause = string.Format(JOIN_ARTIST_X_DETAIL, fromClause);

            // Skipped when the album rating chain has already joined this table.
            if (tmpQuery.Contains("tblalbumrating") && !fromClause.ToLowerInvariant().Contains("tblalbumrating"))
                fromClause = string.Format(JOIN_ALBUM_RATING, fromClause);

            // Skipped when the artist rating chain has joined this table. That chain is not used
            // when albums are present, so in that case artist rating is wrapped in here.
            if (tmpQuery.Contains("tblartistrating") && !fromClause.ToLowerInvariant().Contains("tblartistrating"))
                fromClause = string.Format(JOIN_ARTIST_RATING, fromClause);

            if (tmpQuery.Contains("tblpodcastitem"))
                fromClause = string.Format(JOIN_PODCASTITEM, fromClause);

            if (tmpQuery.Contains("tblcategory_x_detail"))
                fromClause = string.Format(JOIN_CATEGORY_X_DETAIL, fromClause);

            if (tmpQuery.Contains("tblgenres.genrename") && tmpQuery.Contains("tblgenrestyles.genre_style_id") &&
                tmpQuery.Contains("tblgenrecategories.genre_style_id"))
                fromClause += string.Format(JOIN_GENRE_X_DETAIL, fromClause);

            // The genre link table goes in before tblGenres because the genres join refers to it.
            // Only the genrename and genre_id columns trigger this, not the bare table name.
            if (tmpQuery.Contains("tblgenres.genrename") || tmpQuery.Contains("tblgenres.genre_id"))
            {
                fromClause = string.Format(JOIN_GENRE_X_DETAIL, fromClause);
                fromClause = string.Format(JOIN_GENRE, fromClause);
            }

            return fromClause;
        }

        /// <summary>
        /// Example: a query naming only tblHistory gives "FROM tblDetail LEFT JOIN tblHistory ON
        /// tblDetail.Detail_ID = tblHistory.Detail_ID".
        /// </summary>
        public static string GetFromClauseSql(string query, DatabaseTypes dbtype)
        {
            string fromClause = GetFromClasue(query, dbtype);
            return "FROM " + fromClause;
        }
    }
}
