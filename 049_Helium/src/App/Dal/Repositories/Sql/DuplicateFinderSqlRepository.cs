/*
 * Builds SQL text for finding duplicate tracks and albums, and for counting the rows such a search
 * covers. The track lists join tblDetail to tblRating and keep only rows with a non-empty title
 * and no Parent_Detail_ID. They are sorted by title and length, or by artist, title and length, so
 * that likely duplicates sit next to each other. Variants ending in Nou have no user filter, while
 * the others need the caller to bind @userid. Each count query uses the same filter as its list
 * query.
 */
namespace Helium.App.Dal.Repositories.Sql;

public static class DuplicateFinderSqlRepository
{
	/// <summary>
	/// With no user filter, the join yields one row per tblRating row, and DISTINCT merges rows
	/// only when every column matches. A track rated 3 by one user and 5 by another therefore comes
	/// back twice, once with Rating 3 and once with Rating 5.
	/// </summary>
	public static string GetTracksDupeNou()
	{
		return "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, tblDetail.songlength, tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, tblDetail.Album, tblDetail.relyear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) ORDER BY tblDetail.title, tblDetail.songlength ";
	}

	public static string GetTracksDupeArtTit()
	{
		return "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, tblDetail.songlength, tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, tblDetail.Album, tblDetail.relyear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) ORDER BY tblDetail.Artist, tblDetail.title, tblDetail.songlength ";
	}

	public static string GetTracksDupe()
	{
		return "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, tblDetail.songlength, tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, tblDetail.Album, tblDetail.relyear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userid) ORDER BY tblDetail.title, tblDetail.songlength ";
	}

	public static string GetTrackslDupeArtTit()
	{
		return "SELECT DISTINCT tblDetail.Detail_ID, tblDetail.title, tblDetail.artist, tblDetail.songlength, tblDetail.Bitrate, tblDetail.Path, tblDetail.Remix, tblDetail.Subtitle, tblDetail.FileName, tblDetail.Album, tblDetail.relyear, tblDetail.Genre, tblRating.Rating FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userid) ORDER BY tblDetail.Artist, tblDetail.title, tblDetail.songlength ";
	}

	/// <summary>
	/// DISTINCT here applies to the single aggregate row, so the result is just the number of
	/// albums with a non-empty AlbumName. Rows with a NULL name are left out too, because NULL
	/// &lt;&gt; '' is not true.
	/// </summary>
	public static string GetTracksDupeAlbCnt()
	{
		return "SELECT DISTINCT count(tblAlbums.Album_ID)FROM tblAlbums WHERE  (tblAlbums.AlbumName <> '')  ";
	}

	/// <summary>
	/// The inner join drops albums that have no tracks. The average bitrate column has no alias, so
	/// it has to be read by position, as the thirteenth column.
	/// </summary>
	public static string GetAlbumsDupeAlb()
	{
		return "SELECT distinct tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.AlbumPath, Avg(tblDetail.bitrate) FROM tblAlbums INNER JOIN tblDetail ON tblAlbums.Album_ID = tblDetail.Album_ID GROUP BY tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.TotalItems, tblAlbums.TotalLength,  tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.AlbumPath ";
	}

	/// <summary>
	/// Counts rows of the join rather than distinct tracks, so a track with tblRating rows for
	/// three users adds 3 to the total.
	/// </summary>
	public static string GetTracksDupeArtTitCntNou()
	{
		return "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL)";
	}

	public static string GetTracksDupeCntNou()
	{
		return "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) ";
	}

	public static string GetTracksDupeArtTitCnt()
	{
		return "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userid) ";
	}

	public static string GetTracksDupeCnt()
	{
		return "SELECT DISTINCT count(tblDetail.Detail_ID) FROM tblDetail INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID WHERE  (tblDetail.title <> '') and (tblDetail.Parent_Detail_ID IS NULL) and (tblRating.User_ID = @userid) ";
	}
}
