/*
 * Returns SQL statement text for the album views: reading and editing album rows, their tracks,
 * labels, genres, collections, reviews and artist links, per-user rating, hidden and favourite
 * state, and listening statistics. Each method switches on the DatabaseTypes value and returns an
 * empty string for anything other than SQL Server, MySQL, SQLite or PostgreSQL; only
 * GetOverallStatisticsForAlbum and GetTopGenres differ by engine. Most statements use named @
 * parameters that the caller binds, but four methods splice a string argument into the text, so
 * the caller supplies that fragment ready-formed. Nothing here runs a query or holds state.
 */
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions;
using Helium.App.Dal.SQL;

namespace Helium.App.Dal.Repositories.Sql
{
	public static class AlbumViewSqlRepository
	{
		public static string UpdateAlbumPicture(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Binds @picturepath and @albumid and writes only the albumpicturepath column
					// of the matching tblalbums rows.
					sql = "UPDATE tblalbums SET albumpicturepath = @picturepath WHERE Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string UpdateAlbumPath(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "update tblalbums set albumpath=@newpath where Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetTracksForAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Joins each track to its tblRating row for @userid, so tracks with no rating
					// row for that user drop out. Rows come sorted by disc, then
					// ParentCurrentTrack, then current_track. The field list from SqlConstants is
					// followed directly by FROM with no space, so that list has to end in
					// whitespace.
					sql = "SELECT " + SqlConstants.AllDetailFieldsSelect() + "FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblDetail.Album_ID = @albumid) AND (tblRating.User_ID=@userid) ORDER BY tblDetail.current_cd, tblDetail.ParentCurrentTrack, tblDetail.current_track";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsFromArtist(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Finds album ids through the artist-to-track link table; DISTINCT collapses
					// the one row per linked track into one per album, and tracks whose Album text
					// is empty are skipped.
					sql = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail INNER JOIN tblArtist_x_Detail ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID WHERE (tblArtist_x_Detail.Artist_ID = @artistid) AND (tblDetail.Album <> '') ";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsFromArtistByName(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Matches on the AlbumArtist text stored on each track rather than on an
					// artist id, so only tracks whose stored name equals @albumartist are found;
					// empty Album text is skipped here as well.
					sql = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail WHERE (tblDetail.AlbumArtist = @albumartist) AND (tblDetail.Album <> '') ";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsFromLabel(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Unlike the two artist lookups above, this one applies no filter on empty
					// Album text, so tracks without an album name still contribute their Album_ID.
					sql = "SELECT DISTINCT tblDetail.Album_ID FROM tblDetail INNER JOIN tblLabels_x_Detail ON tblDetail.Detail_ID = tblLabels_x_Detail.Detail_ID WHERE (tblLabels_x_Detail.Label_ID = @labelid)";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetFileListForAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Sorted by filename first, with disc and track only breaking ties, so the
					// order follows file names rather than play order. The embedded line breaks
					// and spaces are only layout.
					sql = "SELECT detail_id, path, filename FROM tblDetail \r\n                WHERE Album_ID=@albumid \r\n                ORDER BY tblDetail.filename, tblDetail.current_cd, tblDetail.current_track";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetSubracksForAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Loads the child tracks whose parent_detail_id is the given track, with the
					// same field list, user rating join and trailing-whitespace rule as
					// GetTracksForAlbum, ordered by disc then track.
					sql = "SELECT " + SqlConstants.AllDetailFieldsSelect() + "FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE (tblDetail.parent_detail_id = @parentdetailid) AND (tblRating.User_ID=@userid) ORDER BY tblDetail.current_cd, tblDetail.current_track ";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetReleaseTypes(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Returns each distinct ReleaseType once, in no set order.
					sql = "SELECT DISTINCT ReleaseType FROM tblAlbums";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetReleaseYears(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Newest year first; where a NULL year is stored, its place in the list
					// follows the engine's own rule for sorting NULLs.
					sql = "SELECT DISTINCT ReleaseYear FROM tblAlbums ORDER BY ReleaseYear DESC";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string SetAlbumFavourite(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:

					// Changes only an existing tblAlbumRating row for the album and user; if no
					// such row exists, nothing is updated and no row is created. HideAlbum,
					// ShowAlbum and UpdateAlbumRatings behave the same way.
					sql = "UPDATE tblAlbumRating SET isfavourite=@isfavourite WHERE Album_ID=@albumid AND user_id=@userid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string DeleteAlbumTracks(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Removes every track row of the album in one statement; this statement leaves
					// the tblAlbums row in place.
					sql = "DELETE FROM tblDetail WHERE Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string DeleteAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Touches only tblAlbums; the album's tracks and its review have their own
					// delete statements in this class.
					sql = "DELETE FROM tblAlbums WHERE Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string DeleteIdsForTracks(DatabaseTypes database, string inString)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// inString is pasted between the IN brackets as it is, so it must be a
					// ready-made, non-empty comma-separated list such as "4,7,9". Only rows whose
					// idtype is 9 or 10 are removed; rows of other id types with the same
					// referenceid stay.
					sql = "DELETE FROM tblid WHERE (idtype=9 OR idtype=10) AND referenceid IN(" + inString + ")";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetEmptyAlbumId(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Matches albums whose name equals the empty string; a NULL name does not
					// compare equal to '' and is not found. The result may hold no row or several.
					sql = "SELECT Album_ID FROM tblAlbums WHERE AlbumName=''";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumWhereTitleAppears(DatabaseTypes database, string likeCommand)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// likeCommand supplies the operator placed between title and @title: "LIKE"
					// gives title LIKE @title, so @title may carry wildcards, while "=" gives an
					// equality test. artist and remix are always compared with =.
					sql = "SELECT DISTINCT Album_ID FROM tblDetail WHERE artist=@artist AND title " + likeCommand + " @title AND remix=@remix";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetLabelsForAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Walks from the album to its tracks, then to their label links and label
					// names; DISTINCT keeps each label once even when many tracks carry it, and
					// names come back sorted alphabetically.
					sql = "SELECT DISTINCT tblLabels.LabelName FROM tblLabels INNER JOIN tblLabels_x_Detail ON tblLabels_x_Detail.Label_id = tblLabels.Label_id INNER JOIN tblDetail ON tblDetail.Detail_id = tblLabels_x_Detail.Detail_id WHERE tblDetail.Album_ID=@albumid ORDER BY tblLabels.LabelName ";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		/// <summary>
		/// Counts plays per calendar year for one album and user: each tblHistory row for any of
		/// the album's tracks adds one to the year of its PlayedDate. Two plays in one year and one
		/// play in another give two rows, with counts 2 and 1.
		/// </summary>
		public static string GetOverallStatisticsForAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLite:
					// The SQLite form takes the year as text from strftime, has no ORDER BY and
					// leaves the count unnamed, so only the column positions (year, count) are
					// shared by all four forms; the other three sort newest year first.
					sql = "select strftime('%Y', tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) FROM tblAlbums INNER JOIN tblDetail ON tblDetail.Album_ID = tblalbums.album_id INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.Album_ID=@albumid and tblhistory.user_id=@userid GROUP BY dp";
					break;
				case DatabaseTypes.SQLServer:
					// SQL Server groups by the DatePart expression itself, because it does not
					// accept a select-list alias such as dp in GROUP BY.
					sql = "select DatePart(year, tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) as cnt FROM tblAlbums INNER JOIN tblDetail ON tblDetail.Album_ID = tblalbums.Album_ID INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.Album_ID=@albumid and tblhistory.user_id=@userid GROUP BY DatePart(year, tblhistory.PlayedDate)order by dp desc";
					break;
				case DatabaseTypes.MySQL:
					sql = "select YEAR(tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) as cnt FROM tblAlbums INNER JOIN tblDetail ON tblDetail.Album_ID = tblalbums.Album_ID INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.Album_ID=@albumid and tblhistory.user_id=@userid GROUP BY dp order by dp desc";
					break;
				case DatabaseTypes.PostgreSQL:
					sql = "select DATE_PART('year', tblhistory.PlayedDate) as dp, count(tbldetail.detail_id) as cnt FROM tblAlbums INNER JOIN tblDetail ON tblDetail.Album_ID = tblalbums.Album_ID INNER JOIN tblHistory ON tblHistory.detail_id = tbldetail.detail_id WHERE tblalbums.Album_ID=@albumid and tblhistory.user_id=@userid GROUP BY dp order by dp desc";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsForGenre(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// An album qualifies when any one of its tracks is linked to @genreid and the
					// user has a rating row for the album; DISTINCT collapses the resulting one
					// row per track.
					sql = "select distinct tblalbums.Album_ID from tblalbumrating inner join tblalbums on tblalbums.Album_ID=tblalbumrating.Album_ID inner join tbldetail on tbldetail.Album_ID = tblalbums.Album_ID inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id where tblgenre_x_detail.Genre_ID = @genreid and tblalbumrating.user_id=@userid ";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsForGenreStyle(DatabaseTypes database, string arg)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// arg is the rest of the genre_style_id condition, pasted verbatim: "IN (2,5)"
					// gives where tblgenres.genre_style_id IN (2,5) and ..., while "= 2" tests a
					// single style. An album qualifies when any of its tracks has a genre of a
					// matching style and the user has a rating row for it.
					sql = "select distinct tblalbums.Album_ID from tblalbumrating inner join tblalbums on tblalbums.Album_ID=tblalbumrating.Album_ID inner join tbldetail on tbldetail.Album_ID = tblalbums.Album_ID inner join tblgenre_x_detail on tblgenre_x_detail.detail_id = tbldetail.detail_id inner join tblGenres on tblgenres.genre_id = tblGenre_x_Detail.genre_id where tblgenres.genre_style_id " + arg + " and tblalbumrating.user_id=@userid ";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsForYear(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Filters on the album's own releaseyear, not on track years, and still
					// requires a rating row for the user.
					sql = "select distinct tblalbums.Album_ID from tblalbumrating inner join tblalbums on tblalbums.album_id=tblalbumrating.Album_ID where tblalbums.releaseyear=@releaseyear and tblalbumrating.user_id=@userid ";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumPath(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Derives the path from the album's tracks rather than from
					// tblalbums.albumpath, taking the greatest tblDetail.path by string
					// comparison. For tracks under ...\CD1 and ...\CD2 it returns the CD2 path; an
					// album with no tracks yields NULL.
					sql = "select Max(tblDetail.path) from tbldetail where Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumPictureOptions(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// picturesettings is read here and written by UpdateAlbumPictureOptions as a
					// single column value; this class places no format on it.
					sql = "select picturesettings FROM tblalbums where Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string UpdateAlbumPictureOptions(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "UPDATE tblAlbums SET picturesettings=@settings WHERE Album_ID=@albumid;";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string UpdateAlbumArtists(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Renames an album artist on every album that carries the old name and sets
					// ArtistSortOrder to the new name as well, replacing any other sort order
					// those albums had. @newalbumartist is bound once and used twice.
					sql = "UPDATE tblAlbums SET AlbumArtist=@newalbumartist, ArtistSortOrder=@newalbumartist WHERE AlbumArtist=@albumartist";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsByAlbumArtist(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "SELECT Album_ID FROM tblAlbums WHERE albumartist=@albumartist";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsCollections(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "SELECT AlbumCollection_ID, CollectionName FROM tblAlbumCollections";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsCollectionOrder(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// The collection order is kept as one TemplateData value in tblTemplates under
					// the fixed type 'albumcollectionorder', not as columns of
					// tblAlbumCollections.
					sql = "SELECT TemplateData FROM tblTemplates WHERE TemplateType='albumcollectionorder'";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsFromAlbumCollection(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "SELECT Album_ID FROM tblAlbumCollections_x_Albums WHERE AlbumCollection_ID = @collectionid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumCollectionMap(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Sorted by collection id, so all albums of one collection arrive as a
					// consecutive run of rows.
					sql = "SELECT Album_ID, AlbumCollection_ID FROM tblAlbumCollections_x_Albums ORDER BY AlbumCollection_id";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string RemoveAlbumFromCollection(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Deletes only the one album-to-collection link; both the album and the
					// collection stay.
					sql = "DELETE FROM tblAlbumCollections_x_Albums WHERE Album_ID=@albumid AND AlbumCollection_ID=@collectionid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string AddAlbumToCollection(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// The statement adds a link row without checking for an existing one; whether
					// a duplicate pair is refused depends on the table's constraints.
					sql = "INSERT INTO tblAlbumCollections_x_Albums(Album_ID, AlbumCollection_ID) VALUES (@albumid, @collectionid)";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string CreateNewCollection(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// The new id is not returned; GetCollectionIdByName reads it back by name and
					// takes the highest id, which is the new row's.
					sql = "INSERT INTO tblAlbumCollections (CollectionName) VALUES (@name)";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetCollectionIdByName(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// If no collection has the name, MAX over no rows still returns one row,
					// holding NULL.
					sql = "SELECT MAX(AlbumCollection_ID) FROM tblAlbumCollections WHERE CollectionName=@name";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string DeleteCollectionById(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Removes the collection row only; its album links in
					// tblAlbumCollections_x_Albums are not deleted by this statement.
					sql = "DELETE FROM tblAlbumCollections WHERE AlbumCollection_ID=@id";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string RenameCollectionById(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "UPDATE tblAlbumCollections SET CollectionName=@name WHERE AlbumCollection_ID=@id";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumReview(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// The review statements all key on Album_ID. CreateAlbumReview inserts a new
					// row while UpdateAlbumReview changes only an existing one, so the caller has
					// to pick between them.
					sql = "SELECT AlbumReview FROM tblAlbumReview WHERE Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string DeleteAlbumReview(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "DELETE FROM tblAlbumReview WHERE Album_ID=@albumId";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string CreateAlbumReview(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "INSERT INTO tblAlbumReview (AlbumReview, Album_ID) VALUES (@review, @albumid)";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string UpdateAlbumReview(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "UPDATE tblAlbumReview SET AlbumReview=@review WHERE Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAllAlbumReviewsIds(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Lists the album id of every tblAlbumReview row, without the review text.
					sql = "SELECT Album_ID FROM tblAlbumReview";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string HideAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Hiding is per user, by setting hidden to 1 on that user's tblAlbumRating
					// row. ShowAlbum clears the flag to NULL rather than 0, so a visibility test
					// has to treat NULL as shown.
					sql = "UPDATE tblAlbumRating SET hidden=1 WHERE Album_ID=@albumid AND user_id=@userid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string ShowAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "UPDATE tblAlbumRating SET hidden=null WHERE Album_ID=@albumid AND user_id=@userid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string ChangeAlbumSortOrder(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Writes ArtistSortOrder for this one album only, whereas UpdateAlbumArtists
					// resets it for every album of an artist.
					sql = "UPDATE tblAlbums SET ArtistSortOrder=@sortorder WHERE Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumArtistsForAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Returns the artists linked to an album in ordernumber sequence, each with
					// the command value that CreateCrossArtistAlbum stored for the link.
					sql = "select artist_id, command \r\n                from tblArtists_x_album \r\n                where Album_ID = @albumid order by ordernumber";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetArtistIdByName(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Can return several ids when more than one artist row has the same name;
					// matching is by equality under the database's collation.
					sql = "SELECT artist_id FROM tblArtists where artistname=@name";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string UpdateItemType(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "UPDATE tblAlbums SET itemtype=@itemtype WHERE album_id=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string UpdateAlbumRatings(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "update tblalbumrating set rating=@rating WHERE album_id = @albumid AND user_id=@userid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string DeleteArtistCrossAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Drops every artist link of the album. CreateCrossArtistAlbum writes single
					// rows with their own ordernumber, so rewriting an album's artist list means
					// this delete followed by inserts.
					sql = "DELETE FROM tblArtists_x_album WHERE Album_ID = @albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string CreateArtistRating(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// New artist rating rows start at rating 0 and not favourite for the given
					// user.
					sql = "INSERT INTO tblArtistRating (Artist_id, user_id, rating, isfavourite) \r\n                  VALUES (@artistid, @userid, 0, 0)";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string UpdateAlbumArtistAndIsVa(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Sets the album artist, copies it into artistsortorder and stores the
					// various-artists flag from @IsVarious in one statement; @albumartist is used
					// twice.
					sql = "update tblalbums set albumartist = @albumartist, artistsortorder=@albumartist, isva=@IsVarious where Album_ID=@albumid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string CreateCrossArtistAlbum(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "INSERT INTO tblArtists_x_album (artist_id, Album_ID, command, ordernumber) VALUES (@artistid, @albumid, @cmd, @order)";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumIdsDynamic(DatabaseTypes database, string fromClause, string whereClause)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// fromClause and whereClause are pasted in as written, and fromClause must
					// name tblAlbums because the select list refers to tblAlbums.Album_ID. For
					// example, "tblAlbums" with "tblAlbums.IsVa=1" gives SELECT DISTINCT
					// tblAlbums.Album_ID FROM tblAlbums WHERE tblAlbums.IsVa=1.
					sql = "SELECT DISTINCT tblAlbums.Album_ID FROM " + fromClause + " WHERE " + whereClause;
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string CreateNewArtist(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Inserts the artist with IsNew set to 1; the new Artist_ID is not returned,
					// but GetArtistIdByName can look it up by name afterwards.
					sql = "INSERT INTO tblArtists (ArtistName, ArtistSortorder, IsNew) VALUES (@name,@sort,1)";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetAlbumsPlayedAtLeastOnce(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Only albums with at least one history row for the user appear, each with its
					// latest PlayedDate across all its tracks; the line breaks in the text are
					// only layout.
					sql = "SELECT \r\n    a.album_id,\r\n    MAX(h.PlayedDate) AS LastPlayed\r\nFROM tblAlbums a\r\n    INNER JOIN tblDetail d ON d.album_id = a.album_id\r\n    INNER JOIN tblHistory h ON h.detail_id = d.detail_id\r\nWHERE h.user_id = @userid\r\nGROUP BY a.album_id";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		/// <summary>
		/// Ranks genres by how many albums they dominate. In the CTE, each album's genres are
		/// grouped and numbered by track count, highest first, and rn = 1 keeps one genre per
		/// album; the outer query then counts albums per kept genre. An album with 6 Rock and 2
		/// Jazz tracks counts once, for Rock; with tied counts, the engine picks one of the tied
		/// genres. Empty and NULL genre names are skipped, and the counts cover all users.
		/// </summary>
		public static string GetTopGenres(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// MySQL, SQLite and PostgreSQL apply the cap with LIMIT @topn at the end,
					// while the SQL Server form puts it as TOP (@topn) in the outer select list;
					// the rest of the text is the same.
					sql = "WITH GenrePerAlbum AS (\r\n    SELECT\r\n        a.album_id,\r\n        g.GenreName,\r\n        ROW_NUMBER() OVER (\r\n            PARTITION BY a.album_id\r\n            ORDER BY COUNT(*) DESC\r\n        ) AS rn\r\n    FROM tblAlbums a\r\n        INNER JOIN tblDetail d  ON d.album_id  = a.album_id\r\n        INNER JOIN tblGenre_x_detail gx ON gx.detail_id = d.detail_id\r\n        INNER JOIN tblGenres g  ON g.genre_id  = gx.genre_id\r\n    WHERE g.GenreName IS NOT NULL AND g.GenreName <> ''\r\n    GROUP BY a.album_id, g.GenreName\r\n)\r\nSELECT\r\n    GenreName,\r\n    COUNT(*) AS AlbumCount\r\nFROM GenrePerAlbum\r\nWHERE rn = 1\r\nGROUP BY GenreName\r\nORDER BY AlbumCount DESC\r\nLIMIT @topn";
					break;
				case DatabaseTypes.SQLServer:
					sql = "WITH GenrePerAlbum AS (\r\n    SELECT\r\n        a.album_id,\r\n        g.GenreName,\r\n        ROW_NUMBER() OVER (\r\n            PARTITION BY a.album_id\r\n            ORDER BY COUNT(*) DESC\r\n        ) AS rn\r\n    FROM tblAlbums a\r\n        INNER JOIN tblDetail d  ON d.album_id  = a.album_id\r\n        INNER JOIN tblGenre_x_detail gx ON gx.detail_id = d.detail_id\r\n        INNER JOIN tblGenres g  ON g.genre_id  = gx.genre_id\r\n    WHERE g.GenreName IS NOT NULL AND g.GenreName <> ''\r\n    GROUP BY a.album_id, g.GenreName\r\n)\r\nSELECT TOP (@topn)\r\n    GenreName,\r\n    COUNT(*) AS AlbumCount\r\nFROM GenrePerAlbum\r\nWHERE rn = 1\r\nGROUP BY GenreName\r\nORDER BY AlbumCount DESC";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetTotalGenres(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Counts the genre ids linked to at least one track, across all users; genres
					// with no track links are not counted.
					sql = "SELECT COUNT(DISTINCT gx.genre_id)\r\nFROM tblGenre_x_detail gx;";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetTotalHoursListened(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Each history row adds its track's full songlength, so a track played three
					// times counts three times; COALESCE turns the empty sum for a user with no
					// history into 0. The query itself does no unit conversion.
					sql = "SELECT COALESCE(SUM(d.songlength), 0)\r\nFROM tblHistory h\r\n    INNER JOIN tblDetail d ON d.detail_id = h.detail_id\r\nWHERE h.user_id = @userid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetUnlistenedSecondsPerGenre(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// The user test sits in the LEFT JOIN's ON clause rather than in WHERE, so
					// plays by other users do not match and their tracks still count as unlistened
					// for this user; h.history_id IS NULL then keeps only tracks with no play by
					// this user. Tracks with an empty or NULL genre are left out, and each genre's
					// total is a sum of songlength.
					sql = "SELECT\r\n    d.genre,\r\n    COALESCE(SUM(d.songlength), 0) AS unlistened_seconds\r\nFROM tblDetail d\r\n    LEFT JOIN tblHistory h\r\n        ON h.detail_id = d.detail_id\r\n       AND h.user_id = @userid\r\nWHERE d.genre IS NOT NULL\r\n  AND d.genre <> ''\r\n  AND h.history_id IS NULL\r\nGROUP BY d.genre";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
	}
}
