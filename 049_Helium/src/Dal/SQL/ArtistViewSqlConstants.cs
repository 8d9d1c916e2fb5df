/*
 * Holds SQL text templates for the artist view as composite format strings, plus one update that
 * uses named @ parameters instead. The fixed cache and id queries join tblArtists to
 * tblArtistRating with an INNER JOIN, so an artist without a rating row does not appear in them;
 * creating an artist therefore comes with a matching rating insert. As in the album view, the
 * forms differ by filter: a fixed user filter, a caller condition, or a caller-built FROM clause.
 */
namespace Helium.Dal.SQL
{
    public class ArtistViewSqlConstants
    {
        /// <summary>
        /// Reads one artist's biography by id {0}; SQL_UPDATE_ARTIST_INFO writes it back.
        /// </summary>
        public const string SQL_GET_BIOGRAPHY = "SELECT biography FROM tblArtists WHERE artist_id={0}";
        /// <summary>
        /// {0} is the picture path literal and {1} the artist id.
        /// </summary>
        public const string SQL_UPDATE_ARTIST_PICTURE = "UPDATE tblArtists SET tblArtists.ArtistPicturePath={0} WHERE tblArtists.Artist_ID={1}";
        public const string SQL_GET_COUNTRIES = "SELECT DISTINCT Country_id, CountryName FROM tblCountries";

        /// <summary>
        /// {0} is a full condition wrapped in parentheses with no user filter of its own, so a
        /// per-user result needs the user test inside {0}; DISTINCT drops identical rows.
        /// </summary>
        public const string SQL_CACHE_ARTISTS = "SELECT DISTINCT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID WHERE ({0})";
        /// <summary>
        /// Returns every artist with a rating row for user {0}.
        /// </summary>
        public const string SQL_CACHE_ARTISTS_NO_WHERE = "SELECT DISTINCT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID WHERE tblArtistRating.user_id={0}";
        /// <summary>
        /// {0} is the FROM clause, which must name tblArtists and tblArtistRating as written
        /// because the select list refers to them.
        /// </summary>
        public const string SQL_CACHE_ARTISTS_DYNAMIC = "SELECT DISTINCT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite FROM {0} WHERE ({1})";

        public const string SQL_GET_ARTIST_IDS_NO_DETAIL = "SELECT DISTINCT tblArtists.Artist_ID FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID WHERE {0}";
        /// <summary>
        /// Joins through the artist link table to tblDetail so {0} can test track columns; DISTINCT
        /// folds the one-row-per-track result back to one id per artist.
        /// </summary>
        public const string SQL_GET_ARTIST_IDS = "SELECT DISTINCT tblArtists.Artist_ID FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID INNER JOIN tblArtist_x_detail ON tblArtists.artist_id = tblArtist_x_detail.artist_id INNER JOIN tblDetail ON tblArtist_x_detail.detail_id = tblDetail.detail_id WHERE {0}";
        /// <summary>
        /// Takes no arguments and returns every artist id, with no rating join or filter.
        /// </summary>
        public const string SQL_GET_ARTIST_IDS_OPTIMIZED = "SELECT DISTINCT tblArtists.Artist_ID FROM tblArtists";
        public const string SQL_GET_ARTIST_IDS_DYNAMIC = "SELECT DISTINCT tblArtists.Artist_ID FROM {0} WHERE {1}";


        /// <summary>
        /// Exact match on name, with {0} as a quoted literal; more than one id comes back if the
        /// name is stored more than once.
        /// </summary>
        public const string SQL_GET_ARTIST_ID = "SELECT tblArtists.Artist_ID FROM tblArtists WHERE tblArtists.ArtistName={0}";
        /// <summary>
        /// {0} is the artist id and {1} the relation type; only the artist_id side is searched, so
        /// rows holding this artist as RelatedArtist_ID are not returned.
        /// </summary>
        public const string SQL_GET_SIMILAR_ARTISTS = "SELECT relatedartist_id FROM tblartistrelations WHERE artist_id = {0} AND relationtype = {1}";
        public const string SQL_GET_RELATION_TYPES = "SELECT DISTINCT relationtype FROM tblArtistRelations where artist_id={0}";

        public const string SQL_SET_ARTIST_FAVOURITE = "UPDATE tblArtistRating SET isfavourite={0} WHERE artist_id={1} AND user_id={2}";


        /// <summary>
        /// Deletes relations of one type in both directions: {0} and {2} both take the artist id
        /// and {1} and {3} the type, since the template uses four separate slots. The _SINGLE form
        /// clears only rows with the artist on the artist_id side.
        /// </summary>
        public const string SQL_DELETE_RELATIONS_FOR_ARTIST_OF_TYPE = "DELETE FROM tblArtistRelations WHERE ((artist_id = {0}) AND (RelationType = {1})) OR ((RelatedArtist_ID = {2}) AND (RelationType = {3}))";
        public const string SQL_DELETE_RELATIONS_FOR_ARTIST_OF_TYPE_SINGLE = "DELETE FROM  tblArtistRelations WHERE (artist_id = {0}) AND (RelationType = {1})";
        /// <summary>
        /// {0} is the artist, {1} the related artist and {2} the relation type; one row records one
        /// direction only.
        /// </summary>
        public const string SQL_CREATE_GROUP_MEMBER = "INSERT INTO tblArtistRelations (Artist_ID, RelatedArtist_ID, RelationType) VALUES ({0}, {1}, {2}) ";

        public const string SQL_UPDATE_ARTIST_INFO = "UPDATE tblArtists SET Country_id = @countryId, Biography = @biography, Formed = @formed, Disbanded = @disbanded, ArtistUrl = @artistUrl, BornName = @bornName, IsArtist = @isArtist, HasBiography = @hasBiography, ArtistSortOrder = @artistSortOrder WHERE artist_id=@artistId";

        /// <summary>
        /// A country is created by name, and its new id is read back by name with
        /// SQL_GET_SPECIFIC_COUNTRY_ID; both take the name as a quoted literal.
        /// </summary>
        public const string SQL_CREATE_COUNTRY = "INSERT INTO tblCountries (CountryName) VALUES ({0})";
        public const string SQL_GET_SPECIFIC_COUNTRY_ID = "SELECT Country_id FROM tblCountries WHERE CountryName={0}";

        /// <summary>
        /// {0} is the name and {1} the sort name. A matching SQL_CREATE_ARTIST_RATING row with
        /// artist id, user id and rating is what makes the new artist appear in the rating-joined
        /// queries above.
        /// </summary>
        public const string SQL_CREATE_ARTIST = "INSERT INTO tblArtists (ArtistName, ArtistSortOrder) VALUES ({0}, {1});";
        public const string SQL_CREATE_ARTIST_RATING = "INSERT INTO tblArtistRating (Artist_Id, User_Id, Rating) VALUES ({0}, {1}, {2});";

        /// <summary>
        /// {1} appears twice, so one user id filters both play history and album rating; albums
        /// match on AlbumArtist text equal to {0} and are listed most played first.
        /// </summary>
        public const string SQL_ALBUM_STATISTICS_FOR_ARTIST = "select tblAlbums.album_id, tblAlbums.AlbumName, tblAlbumRating.IsFavourite, count(tblHistory.detail_id) as cnt FROM tblAlbumRating INNER JOIN tblAlbums ON tblAlbums.Album_id = tblAlbumRating.Album_id INNER JOIN tblDetail ON tblDetail.album_id = tblAlbums.album_id INNER JOIN tblHistory ON tblHistory.detail_id = tblDetail.detail_id WHERE tblAlbums.AlbumArtist = {0} AND tblHistory.user_id={1} AND tblAlbumRating.user_id={1} GROUP BY tblAlbums.album_id, tblAlbums.AlbumName, tblAlbumRating.IsFavourite ORDER BY cnt DESC ";
        /// <summary>
        /// Gives per-track play counts for artist id {0} through the link table, with the same
        /// double use of {1}, most played first; unplayed tracks drop out through the inner join on
        /// tblHistory.
        /// </summary>
        public const string SQL_PLAY_STATISTICS_FOR_ARTIST = "select tblDetail.detail_id, tblDetail.album_id, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblRating.isfavourite, count(tblHistory.detail_id) as cnt FROM tblRating INNER JOIN tblDetail ON tblDetail.detail_id = tblRating.detail_id INNER JOIN tblArtist_x_detail ON tblDetail.detail_id = tblArtist_x_Detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tblDetail.detail_id where tblArtist_x_Detail.artist_id = {0} AND tblHistory.user_id={1} AND tblrating.user_id={1} GROUP BY tblDetail.detail_id, tblDetail.album_id, tblDetail.title, tblDetail.subtitle, tblDetail.remix, tblrating.isfavourite ORDER BY cnt DESC ";
        /// <summary>
        /// Counts plays per year for artist {0} and user {1}, newest year first; this form repeats
        /// DatePart in GROUP BY, while the MYSQL form uses YEAR() and the alias.
        /// </summary>
        public const string SQL_PLAY_STATISTICS_OVERALL_FOR_ARTIST = "select DatePart(year, tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblartists.artist_id={0} and tblhistory.user_id={1} GROUP BY DatePart(year, tblhistory.PlayedDate) ORDER BY dp DESC ";
        public const string SQL_PLAY_STATISTICS_OVERALL_FOR_ARTIST_MYSQL = "select Year(tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblArtists INNER JOIN tblArtist_x_detail ON tblArtist_x_detail.artist_id = tblArtists.artist_id INNER JOIN tblDetail ON tblDetail.detail_id = tblArtist_x_detail.detail_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblartists.artist_id={0} and tblhistory.user_id={1} GROUP BY dp ORDER BY dp DESC ";
        
        /// <summary>
        /// Has no DISTINCT, so an artist id repeats once for every matching track row.
        /// </summary>
        public const string SQL_GET_ARTISTS_FOR_GENRE = "select tblArtists.artist_id FROM tblArtistRating INNER JOIN tblartists ON tblartists.artist_id = tblartistrating.artist_id INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id = tblartists.artist_id INNER JOIN tbldetail ON tbldetail.detail_id = tblartist_x_detail.detail_id INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.detail_id = tbldetail.detail_id WHERE tblgenre_x_detail.genre_id = {0} and tblartistrating.user_id={1}";
        /// <summary>
        /// {0} holds both operator and value, e.g. IN (2,5), as in the album genre style query.
        /// </summary>
        public const string SQL_GET_ARTISTS_FOR_GENRE_STYLE = "select tblArtists.artist_id FROM tblArtistRating INNER JOIN tblartists ON tblartists.artist_id = tblartistrating.artist_id INNER JOIN tblartist_x_detail ON tblartist_x_detail.artist_id = tblartists.artist_id INNER JOIN tbldetail ON tbldetail.detail_id = tblartist_x_detail.detail_id INNER JOIN tblgenre_x_detail ON tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id WHERE tblgenres.genre_style_id {0} and tblartistrating.user_id={1}";

        /// <summary>
        /// Reads one artist's picture settings by id {0}; the update writes the new value as {0}
        /// for artist id {1}.
        /// </summary>
        public const string SQL_GET_ARTIST_PICTURE_OPTIONS = "select picturesettings FROM tblartists where artist_id={0}";
        public const string SQL_GET_UPDATE_ARTIST_PICTURE_OPTIONS = "UPDATE tblartists SET picturesettings={0} WHERE artist_id={1};";
    }
}
