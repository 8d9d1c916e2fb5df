/*
 * Builds the join expression of a FROM clause by searching the lowercased query text for table
 * names and growing a string that starts as tblDetail. GetFromClasue first notes tables that a
 * rating table implies. When artists, ratings and genres all appear, it returns one fixed artist,
 * detail, genre and rating chain. Otherwise it applies the join templates in a set order, so each
 * join condition can refer to tables placed by earlier steps. GetFromClauseSql only puts FROM in
 * front. Detection is by substring, so a name inside a longer one counts as a match, for example
 * tblgenres inside tblgenrestyles.
 */
using Helium.Abstractions.Types;
using System;
using System.Linq;

namespace Helium.App.Dal.Helpers
{
    public static class DatabaseFromHelper
    {
        /// <summary>
        /// Templates that contain {0} wrap the join built so far. Templates without it replace that
        /// join entirely, or, where they end with tblDetail, take the place of its first tblDetail.
        /// </summary>
        private const string JOIN_HISTORY = "{0} LEFT JOIN tblHistory ON tblDetail.Detail_ID = tblHistory.Detail_ID";
        private const string JOIN_LYRICS = "{0} LEFT JOIN tblLyrics ON tblDetail.Detail_ID = tblLyrics.Detail_ID";
        private const string JOIN_ENTRIES = "{0} INNER JOIN tblEntries ON tblDetail.Detail_ID = tblEntries.Detail_ID";
        private const string JOIN_IDS = "{0} INNER JOIN tblID ON tblDetail.Detail_ID = tblID.ReferenceID";
        /// <summary>
        /// Puts tblAlbums in front of the join built so far; its ON condition uses
        /// tblDetail.Album_ID, which that join already contains.
        /// </summary>
        private const string JOIN_ALBUMS = "tblAlbums INNER JOIN {0} ON tblAlbums.Album_ID = tblDetail.Album_ID";
        /// <summary>
        /// Used by cutting the leading tblDetail off the join built so far and appending the
        /// remainder after this chain, which itself ends with tblDetail and a space.
        /// </summary>
        private const string JOIN_ALBUMS_ALBUMRATING = "tblAlbums INNER JOIN tblAlbumRating ON tblAlbumRating.Album_ID = tblAlbums.Album_ID INNER JOIN tblDetail ON tblDetail.Album_ID = tblAlbums.Album_ID ";
        private const string JOIN_ARTISTS_ARTISTRATING = "tblArtists INNER JOIN tblArtistRating ON tblArtistRating.Artist_ID = tblArtists.Artist_ID INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.Artist_id = tblArtists.Artist_id INNER JOIN tblDetail ON tblDetail.Detail_id = tblArtist_x_detail.Detail_id ";

        private const string JOIN_ARTIST_X_DETAIL = "{0} INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID";
        /// <summary>
        /// The ON condition refers to tblArtist_x_Detail. Where the query names neither tblartists
        /// nor tblartist_x_detail, JOIN_ARTIST_X_DETAIL is nested inside this template so the link
        /// table is present.
        /// </summary>
        private const string JOIN_ARTISTS = "tblArtists INNER JOIN {0} ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID";
        private const string JOIN_ARTISTS_RAW = "tblArtists  INNER JOIN tblArtist_x_detail ON tblArtists.Artist_ID = tblArtist_x_detail.Artist_ID INNER JOIN tblDetail ON tblArtist_x_detail.Detail_id = tblDetail.detail_id ";
        /// <summary>
        /// Starts with a space and has no placeholder, so it is concatenated onto the value rather
        /// than passed to string.Format.
        /// </summary>
        private const string JOIN_ALBUM_ARTIST_DETAIL = " INNER JOIN tblArtist_x_detail ON tblDetail.Detail_id = tblArtist_x_detail.Detail_ID INNER JOIN tblArtists ON tblArtist_x_detail.Artist_ID = tblArtists.Artist_ID  ";
        private const string JOIN_COUNTRIES = "tblCountries INNER JOIN {0} ON tblCountries.Country_ID = tblArtists.Country_ID";
        private const string JOIN_ARTIST_RELATIONS_RELATED = "tblArtistRelations INNER JOIN {0} ON tblArtistRelations.RelatedArtist_ID = tblArtists.Artist_ID";
        private const string JOIN_ARTIST_RELATIONS = "tblArtistRelations INNER JOIN {0} ON tblArtistRelations.Artist_ID = tblArtists.Artist_ID";
        private const string JOIN_RATING = "tblRating INNER JOIN {0} ON tblRating.Detail_ID = tblDetail.Detail_ID ";
        private const string JOIN_ALBUM_RATING = "tblAlbumRating INNER JOIN {0} ON tblAlbumRating.Album_ID = tblAlbums.Album_ID ";
        private const string JOIN_ARTIST_RATING = "tblArtistRating INNER JOIN {0} ON tblArtistRating.Artist_ID = tblArtists.Artist_ID ";
        private const string JOIN_PODCASTITEM = "tblPodcastItem INNER JOIN {0} ON tblPodcastItem.Detail_ID = tblDetail.Detail_ID";
        private const string JOIN_CATEGORY_X_DETAIL = "tblCategory_x_Detail INNER JOIN {0} ON tblCategory_x_Detail.Detail_ID = tblDetail.Detail_ID";
        private const string JOIN_GENRE_X_DETAIL = "{0} INNER JOIN tblGenre_x_Detail ON tblDetail.Detail_ID = tblGenre_x_Detail.Detail_ID";
        private const string JOIN_GENRE = "{0} INNER JOIN tblGenres on tblGenres.Genre_ID = tblGenre_x_Detail.Genre_ID";
        private const string JOIN_LABELS_X_DETAIL = "{0} INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Detail_Id = tblDetail.Detail_Id";
        private const string JOIN_LABELS = "{0} INNER JOIN  tblLabels ON tblLabels_x_Detail.Label_Id = tblLabels.Label_Id";

        /// <summary>
        /// Returned by itself from the early exit for queries naming artists, ratings and genres.
        /// </summary>
        private const string JOIN_ARTISTS_DETAIL_GENRE_RATING = "tblArtists inner join tblArtist_x_detail on tblArtist_x_detail.artist_id = tblArtists.artist_id inner join tblDetail on tblDetail.detail_id = tblArtist_x_detail.detail_id inner join tblGenre_x_detail on tblGenre_x_detail.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblgenre_x_detail.genre_id inner join tblRating on tblRating.detail_id = tblDetail.detail_id ";

        /// <summary>
        /// Returns the join expression without the FROM keyword. The query is only searched, never
        /// parsed, and the order of the checks below decides how the joins nest.
        /// </summary>
        public static string GetFromClasue(string query, DatabaseTypes dbtype)
        {
            // A null query throws here. Lowercasing makes every check case-insensitive, which is
            // why all search strings below are lowercase.
            string queryLower = query.ToLower();
            // The join starts as the bare detail table. Each step below wraps it, appends to it,
            // or swaps its leading tblDetail for a chain that also ends with tblDetail.
            var value = "tblDetail";

            // The words added in these three checks only steer later checks and never reach the
            // result. An album rating forces the albums branch, an artist rating forces the
            // artists branch, and tblrating adds a tbldetail mention.
            if (queryLower.Contains("tblalbumrating") && !queryLower.Contains("tblalbums"))
            {
                queryLower += " tblalbums";
            }

            if (queryLower.Contains("tblartistrating") && !queryLower.Contains("tblartists"))
            {
                queryLower += " tblartists";
            }

            if (queryLower.Contains("tblrating") && !queryLower.Contains("tbldetail"))
            {
                queryLower += " tbldetail";
            }


            //optimize genre queries
            if (queryLower.Contains("tblartists") && queryLower.Contains("tblrating") && queryLower.Contains("tblgenres"))
            {
                // Example: a query naming tblartists, tblrating and tblgenres gets this chain even
                // if it also names tblhistory or tbllabels, because the return skips every later
                // step.
                value = JOIN_ARTISTS_DETAIL_GENRE_RATING;
                return value;
            }


            if (queryLower.Contains("tblhistory"))
            {
                // Example: with only tblhistory in the query, the value becomes "tblDetail LEFT
                // JOIN tblHistory ON ..."; LEFT keeps tracks that have no history rows.
                value = string.Format(JOIN_HISTORY, value);
            }

            if (queryLower.Contains("tbllyrics"))
            {
                value = string.Format(JOIN_LYRICS, value);
            }

            if (queryLower.Contains("tblentries"))
            {
                // INNER JOIN here, so tracks without an entries row drop out, unlike with the LEFT
                // joins for history and lyrics.
                value = string.Format(JOIN_ENTRIES, value);
            }

            // The id join is skipped when the query contains either NOT IN subquery with idtype 3
            // or 1, because that subquery reads tblid itself. The match is on the exact text,
            // spacing included, and once it matches, no other use of tblid in the query is joined
            // either.
            if (queryLower.Contains("tblid") && !queryLower.Contains("(tbldetail.detail_id not in ( select tblid.referenceid from tblid where idtype=3 ))") && !queryLower.Contains("(tbldetail.detail_id not in ( select tblid.referenceid from tblid where idtype=1 ))"))
            {
                value = string.Format(JOIN_IDS, value);
            }


            if (queryLower.Contains("tblalbums"))
            {
                if (queryLower.Contains("tblalbumrating"))
                {
                    // The fixed chain ends with tblDetail, so the history, lyrics, entries or id
                    // joins added above follow it.
                    value = JOIN_ALBUMS_ALBUMRATING + value.Substring("tblDetail".Length);
                }
                else
                {
                    // Example: "tblDetail LEFT JOIN tblHistory ..." becomes "tblAlbums INNER JOIN
                    // tblDetail LEFT JOIN tblHistory ... ON tblAlbums.Album_ID =
                    // tblDetail.Album_ID".
                    value = string.Format(JOIN_ALBUMS, value);
                }
            }

            // Without albums the artist rating chain starts the value; it ends with tblDetail, so the
            // joins built so far follow it. With albums, artists are appended below and the artist
            // rating join is added further down.
            if (queryLower.Contains("tblartistrating") && queryLower.Contains("tblartists") && !queryLower.Contains("tblalbums"))
            {
                // Substring drops exactly the nine characters of tblDetail. That holds because the
                // albums branch, the only earlier step that changes the start of the value, did
                // not run here.
                value = JOIN_ARTISTS_ARTISTRATING + value.Substring("tblDetail".Length);
            }
            else
            if (queryLower.Contains("tblartists"))
            {
                // When the link table or albums are mentioned, the artist chain is appended after
                // the value instead of replacing its start.
                if (queryLower.Contains("tblartist_x_detail"))
                {
                    // Appends the link table before tblArtists, whose join condition refers to it.
                    value += JOIN_ALBUM_ARTIST_DETAIL;
                }
                else if (queryLower.Contains("tblalbums"))
                {
                    value += JOIN_ALBUM_ARTIST_DETAIL;
                }
                else
                {
                    // Starts again from tblArtists; the raw chain ends with tblDetail, so the joins
                    // built so far follow it.
                    value = JOIN_ARTISTS_RAW + value.Substring("tblDetail".Length);
                }

            }

            if (queryLower.Contains("tblcountries"))
            {
                var joinCountries = JOIN_COUNTRIES;

                // Picks how much to nest by what the query names. Countries wrap the value
                // directly when tblartists is named. JOIN_ARTISTS goes in first when only the link
                // table is named. Otherwise the link table and the artists are both nested in.
                if (queryLower.Contains("tblartists"))
                {
                    value = string.Format(joinCountries, value);
                }
                else
                if (queryLower.Contains("tblartist_x_detail"))
                {
                    value = string.Format(joinCountries, string.Format(JOIN_ARTISTS, value));
                }
                else
                {
                    value = string.Format(joinCountries, string.Format(JOIN_ARTISTS, string.Format(JOIN_ARTIST_X_DETAIL, value)));
                }
            }

            if (queryLower.Contains("tblartistrelations"))
            {
                // If relatedartist_id appears anywhere in the query, the join matches tblArtists
                // on RelatedArtist_ID instead of Artist_ID. The three nesting cases below mirror
                // those for countries.
                if (queryLower.Contains("relatedartist_id"))
                {
                    if (queryLower.Contains("tblartists"))
                    {
                        value = string.Format(JOIN_ARTIST_RELATIONS_RELATED, value);
                    }
                    else
                    if (queryLower.Contains("tblartist_x_detail"))
                    {
                        value = string.Format(JOIN_ARTIST_RELATIONS_RELATED, string.Format(JOIN_ARTISTS, value));

                    }
                    else
                    {
                        value = string.Format(JOIN_ARTIST_RELATIONS_RELATED, string.Format(JOIN_ARTISTS, string.Format(JOIN_ARTIST_X_DETAIL, value)));

                    }
                }
                else
                {
                    if (queryLower.Contains("tblartists"))
                    {
                        value = string.Format(JOIN_ARTIST_RELATIONS, value);
                    }
                    else
                    if (queryLower.Contains("tblartist_x_detail"))
                    {
                        value = string.Format(JOIN_ARTIST_RELATIONS, string.Format(JOIN_ARTISTS, value));

                    }
                    else
                    {
                        value = string.Format(JOIN_ARTIST_RELATIONS, string.Format(JOIN_ARTISTS, string.Format(JOIN_ARTIST_X_DETAIL, value)));

                    }

                }
            }

            if (queryLower.Contains("tblrating"))
            {
                // Example: a query naming only tblrating gives "tblRating INNER JOIN tblDetail ON
                // tblRating.Detail_ID = tblDetail.Detail_ID ".
                value = string.Format(JOIN_RATING, value);
            }

            if (queryLower.Contains("tbllabels"))
            {
                // The link table goes in first, and tblLabels then wraps it, because JOIN_LABELS
                // joins on tblLabels_x_Detail.Label_Id. Any mention of tbllabels, including
                // tbllabels_x_detail alone, adds both.
                value = string.Format(JOIN_LABELS_X_DETAIL, value);
                value = string.Format(JOIN_LABELS, value);
            }


            // Skipped when an artist chain above has already joined the link table.
            if (queryLower.Contains("tblartist_x_detail") && !value.ToLowerInvariant().Contains("join tblartist_x_detail"))
            {
                value = string.Format(JOIN_ARTIST_X_DETAIL, value);
            }

            // Tests the built value rather than the query, because the album and artist rating
            // chains may already have joined the rating table. The value is lowercased since the
            // templates use mixed case.
            if (queryLower.Contains("tblalbumrating") && !value.ToLowerInvariant().Contains("tblalbumrating"))
            {
                value = string.Format(JOIN_ALBUM_RATING, value);
            }

            // Same test as for album ratings, made against the artist rating chain.
            if (queryLower.Contains("tblartistrating") && !value.ToLowerInvariant().Contains("tblartistrating"))
            {
                value = string.Format(JOIN_ARTIST_RATING, value);
            }

            if (queryLower.Contains("tblpodcastitem"))
            {
                // Like the other Detail_ID joins, this relies on tblDetail being somewhere in the
                // value.
                value = string.Format(JOIN_PODCASTITEM, value);
            }

            if (queryLower.Contains("tblcategory_x_detail"))
            {
                value = string.Format(JOIN_CATEGORY_X_DETAIL, value);
            }

            if (queryLower.Contains("tblgenres.genrename") && queryLower.Contains("tblgenrestyles.genre_style_id") && queryLower.Contains("tblgenrecategories.genre_style_id"))
            {
                value += string.Format(JOIN_GENRE_X_DETAIL, value);
            }

            // The genre link table and then tblGenres go outside every join added above. This step
            // is never reached after the early return for artists, ratings and genres.
            if (queryLower.Contains("tblgenres.genrename") || queryLower.Contains("tblgenres.genre_id"))
            {
                value = string.Format(JOIN_GENRE_X_DETAIL, value);
                value = string.Format(JOIN_GENRE, value);
            }

            return value;
        }

        /// <summary>
        /// Gives the same expression as GetFromClasue with "FROM " in front, ready to follow a
        /// SELECT list.
        /// </summary>
        public static string GetFromClauseSql(string query, DatabaseTypes dbtype)
        {
            var from = GetFromClasue(query, dbtype);
            return "FROM " + from;
        }

    }
}
