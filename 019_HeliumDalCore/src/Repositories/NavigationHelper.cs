/*
 * Checks whether an artist, album, track or label id exists. Each method formats the integer id
 * into a SELECT on its own connection and returns true as soon as one row is read, or false when
 * there are none. The three constructors only pass their arguments to the matching RepositoryBase
 * constructor.
 */
using System.Data.Common;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
namespace Helium.Dal.Core.Repositories
{
	public class NavigationHelper : RepositoryBase, INavigationHelper
	{
		public NavigationHelper(IConnection connection,  IExtendedLogging extendedLogging) : base(connection, extendedLogging)
		{
		}

		public NavigationHelper(IConnection connection, IImLog log, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
		{
		}

		public NavigationHelper(IConnection connection, ICancellation cancellation, IProgressUpdater progressUpdater, IImLog log, IExtendedLogging extendedLogging) : base(connection, cancellation, progressUpdater, log, extendedLogging)
		{
		}

		/// <summary>
		/// Any returned row means the id exists; reading stops at the first one, and the using
		/// blocks close the reader and connection on both return paths.
		/// </summary>
		public bool ArtistExists(int artistId)
		{
			using (var threadConnection = GetConnection)
			{
				const string sql = "SELECT artist_id FROM tblArtists WHERE artist_id={0}";
				var selectSql = string.Format(sql, artistId);
				using (var r = ExecuteReader(selectSql, threadConnection))
				{
					while (r.Read())
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool AlbumExists(int albumId)
		{
			using (var threadConnection = GetConnection)
			{
				const string sql = "SELECT album_id FROM tblAlbums WHERE album_id={0}";
				var selectSql = string.Format(sql, albumId);
				using (var r = ExecuteReader(selectSql, threadConnection))
				{
					while (r.Read())
					{
						return true;
					}
				}
			}
			return false;
		}
		public bool TrackExists(int trackId)
		{
			using (var threadConnection = GetConnection)
			{
				const string sql = "SELECT detail_id FROM tblDetail WHERE detail_id={0}";
				var selectSql = string.Format(sql, trackId);
				using (var r = ExecuteReader(selectSql, threadConnection))
				{
					while (r.Read())
					{
						return true;
					}
				}
			}
			return false;
		}
		public bool LabelExists(int labelId)
		{
			using (var threadConnection = GetConnection)
			{
				const string sql = "SELECT label_id FROM tblLabels WHERE label_id={0}";
				var selectSql = string.Format(sql, labelId);
				using (var r = ExecuteReader(selectSql, threadConnection))
				{
					while (r.Read())
					{
						return true;
					}
				}
			}
			return false;
		}
	}
}
