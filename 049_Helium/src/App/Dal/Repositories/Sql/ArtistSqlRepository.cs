/*
 * Builds the SQL text that loads artist rows into a cache, plus the country list. Each method
 * returns one statement shared by SQL Server, MySQL, SQLite and PostgreSQL, and an empty string
 * for any other DatabaseTypes value. The three artist queries select the same sixteen columns in
 * the same order, so their rows share one shape.
 */
using Helium.Abstractions.Types;
using Helium.Dal.Core.Abstractions;

namespace Helium.App.Dal.Repositories.Sql
{
	public static class ArtistSqlRepository
	{
		public static string CacheArtists(DatabaseTypes database, string inStatement)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// inStatement is a complete predicate placed inside WHERE ( ... ), not just an
					// id list, so any user filter on tblArtistRating has to be part of it. Artists
					// with no rating row are dropped by the inner join.
					sql = "SELECT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite, tblArtists.FormedDate, tblArtists.DisbandedDate, tblArtists.Biography FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID WHERE (" + inStatement + ")";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string CacheArtistsNoWhere(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// Loads every artist that has a tblArtistRating row for @userid; artists
					// without one are left out.
					sql = "SELECT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, tblArtists.TotalItems, tblArtistRating.Rating, tblArtistRating.isfavourite, tblArtists.FormedDate, tblArtists.DisbandedDate, tblArtists.Biography FROM tblArtists INNER JOIN tblArtistRating ON tblArtists.Artist_ID = tblArtistRating.Artist_ID WHERE tblArtistRating.user_id=@userid";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string CacheAlbumArtists(DatabaseTypes database, string inStatement)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// No rating table is joined, so artists without rating rows are included. The
					// literals 0, 0 fill the Rating and isfavourite positions to keep the column
					// layout of the other two queries.
					sql = "SELECT tblArtists.Artist_ID, tblArtists.Country_id, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath, tblArtists.Formed, tblArtists.Disbanded, tblArtists.ArtistURL, tblArtists.BornName, tblArtists.IsArtist, tblArtists.TotalItems, 0, 0, tblArtists.FormedDate, tblArtists.DisbandedDate, tblArtists.Biography FROM tblArtists WHERE (" + inStatement + ")";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
		public static string GetCountries(DatabaseTypes database)
		{
			string sql;
			switch (database)
			{
				case DatabaseTypes.SQLServer:
				case DatabaseTypes.MySQL:
				case DatabaseTypes.SQLite:
				case DatabaseTypes.PostgreSQL:
					// DISTINCT removes repeated id and name pairs, and the list is sorted by
					// country name.
					sql = "SELECT DISTINCT Country_id, CountryName FROM tblCountries ORDER BY CountryName";
					break;
				default:
					sql = string.Empty;
					break;
			}
			return sql;
		}
	}
}
