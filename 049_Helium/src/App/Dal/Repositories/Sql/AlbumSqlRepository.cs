/*
 * Builds the SQL text that loads album rows into a cache, together with each album's rating and
 * favourite flag from tblAlbumRating. Both methods return one statement shared by SQL Server,
 * MySQL, SQLite and PostgreSQL, and an empty string for any other DatabaseTypes value, so an empty
 * result means no query was produced.
 */
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions;
using Helium.App.Dal.SQL;

namespace Helium.App.Dal.Repositories.Sql
{
	public static class AlbumSqlRepository
	{
		public static string GetCacheAlbumsAll(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "SELECT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems,  tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa, tblalbums.itemtype FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID WHERE tblAlbumRating.user_id=@userid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetCacheAlbumsOptimized(DatabaseTypes database, string inStatement, string whereArg)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					sql = "SELECT tblAlbums.Album_ID, tblAlbums.AlbumName, tblAlbums.AlbumSortorder, tblAlbums.AlbumSubtitle, tblAlbums.AlbumArtist, tblAlbums.AlbumPicturePath, tblAlbums.AlbumLabel, tblAlbums.TotalItems,  tblAlbums.TotalLength, tblAlbums.TotalSize, tblAlbums.Releasetype, tblAlbums.ReleaseYear, tblAlbums.PartOfSeries, tblAlbums.TotalCDs, tblAlbums.ArtistSortOrder, tblAlbums.AlbumPath, tblAlbums.AddedDate, tblAlbums.albumversion, tblAlbums.RecYear, tblAlbumRating.Rating, tblAlbumRating.isfavourite, tblAlbums.IsVa, tblalbums.itemtype FROM tblAlbums INNER JOIN tblAlbumRating ON tblAlbums.Album_ID = tblAlbumRating.Album_ID " +
						$"WHERE (tblAlbums.Album_ID IN ({inStatement})) AND ({whereArg})";

					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
	}
}
