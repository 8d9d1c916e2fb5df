/*
 * Reads and stores a user's smart playlists and playlist folders through an injected repository.
 * Each query text comes from SmartPlaylistDataAccessSql, and every call except GetFolder binds the
 * current user's id as @userid so rows are scoped to that user. The listing methods are iterators,
 * so no connection is opened until the caller enumerates, and the reader and connection are
 * released when enumeration ends or is abandoned. Add writes a row and then reads its id back with
 * a second statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Types;
using Helium.Api.Dal.Core.V4.sql;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.V4.Interfaces.Data;
using Helium.Dal.Core.Abstractions.Interfaces;
using Streamer.Models.Api;

namespace Helium.Api.Dal.Core.V4
{
	/// <inheritdoc/>
	public class SmartPlaylistDataAccess : ISmartPlaylistDataAccess, Models.Interfaces.Data.ISmartPlaylistDataAccess
	{
		/// <summary>
		/// Repository that supplies connections, runs the SQL and converts column values.
		/// </summary>
		private readonly IRepositoryBase _dataAccess;
		private readonly IHeliumUser _heliumUser;

		/// <summary>
		/// Constructor to initialize a DAL that retrieves and manages smart playlist data from the repository base, for the specified user.
		/// </summary>
		public SmartPlaylistDataAccess(IRepositoryBase repositoryBase, IHeliumUser heliumUser)
		{
			_dataAccess = repositoryBase;
			_heliumUser = heliumUser;
		}

		/// <inheritdoc/>
		public IEnumerable<SmartPlaylist> GetByFolder(int? folderId = null)
		{
			// A null folder selects a separate SQL variant through the true flag, and the
			// parameter is sent as DBNull; for folderId 5 the flag is false and @folderid is 5.
			var query = SmartPlaylistDataAccessSql.GetByFolder(folderId == null);
			var dbParameters = new List<DatabaseParameter>
			{
				new DatabaseParameter("@folderid", folderId == null ? DBNull.Value : (object)folderId.Value),
				new DatabaseParameter("@userid", _heliumUser.Id),
			};

			// The returned sequence is lazy, so the query runs only when the caller enumerates it.
			return GetSmartPlaylists(query, dbParameters);
		}

		/// <inheritdoc/>
		public int Add(string name, string definition)
		{
			var dbParameters = new List<DatabaseParameter>
			{
				new DatabaseParameter("@name", name),
				new DatabaseParameter("@definition", definition),
				new DatabaseParameter("@userid", _heliumUser.Id),
			};

			// The new playlist is stored with an empty comment and no folder.
			_dataAccess.ExecuteNonQuery("INSERT INTO tblSmps(Name, Comment, Definition, folder_id, User_ID) VALUES (@name, '', @definition, NULL, @userid)", dbParameters);

			// The id is recovered as the largest SMP_ID among this user's rows with the given
			// name; the same parameter list is reused, so the @definition entry is passed along
			// even though this query does not use it.
			return Convert.ToInt32(_dataAccess.ExecuteScalarWithParams("SELECT MAX(SMP_ID) FROM tblSmps WHERE Name = @name AND User_ID = @userid", dbParameters));
		}

		/// <inheritdoc/>
		public IEnumerable<PlaylistFolder> GetFoldersByParent(int? parentId = null)
		{
			var query = SmartPlaylistDataAccessSql.GetFoldersByParent(parentId == null);
			var dbParameters = new List<DatabaseParameter>
			{
				new DatabaseParameter("@folderid", parentId == null ? DBNull.Value : (object)parentId.Value),
				new DatabaseParameter("@userid", _heliumUser.Id),
			};

			// Because this method is an iterator, the connection is opened only on the first
			// MoveNext, and folders are yielded one by one while the reader stays open.
			using (IConnection conn = _dataAccess.GetConnection())
			{
				var reader = _dataAccess.ExecuteReaderWithParams(query, conn, dbParameters);
				if (reader != null)
				{
					try
					{
						while (reader.Read())
						{
							yield return new PlaylistFolder
							{
								Id = _dataAccess.GetDbInteger(reader, 0),
								Name = _dataAccess.GetDbString(reader, 1),
								ParentId = _dataAccess.GetDbIntegerOrNull(reader, 2),
							};
						}
					}
					finally
					{
						// Runs when enumeration finishes or the enumerator is disposed early,
						// closing the reader before the connection is disposed.
						reader.Close();
					}
				}
			}
		}

		public PlaylistFolder GetFolder(int folderId)
		{
			var query = SmartPlaylistDataAccessSql.GetFolder();
			var dbParameters = new List<DatabaseParameter>
			{
				new DatabaseParameter("@folderid", folderId),
			};

			using (IConnection conn = _dataAccess.GetConnection())
			{
				var reader = _dataAccess.ExecuteReaderWithParams(query, conn, dbParameters);
				if (reader != null)
				{
					try
					{
						if (reader.Read())
						{
							return new PlaylistFolder
							{
								Id = _dataAccess.GetDbInteger(reader, 0),
								Name = _dataAccess.GetDbString(reader, 1),
								ParentId = _dataAccess.GetDbIntegerOrNull(reader, 2),
							};
						}
					}
					finally
					{
						reader.Close();
					}
				}

				return null;
			}
		}

		/// <inheritdoc/>
		public IEnumerable<SmartPlaylist> GetAll()
		{
			var query = SmartPlaylistDataAccessSql.GetAll();
			var dbParameters = new List<DatabaseParameter>
			{
				new DatabaseParameter("@userid", _heliumUser.Id),
			};

			return GetSmartPlaylists(query, dbParameters);
		}

		/// <inheritdoc/>
		public SmartPlaylist Get(int id)
		{
			var query = SmartPlaylistDataAccessSql.GetSingleSmp();
			var dbParameters = new List<DatabaseParameter>
			{
				new DatabaseParameter("@smpid", id),
				new DatabaseParameter("@userid", _heliumUser.Id),
			};

			var results = GetSmartPlaylists(query, dbParameters);
			// FirstOrDefault stops after the first row and disposes the enumerator, which closes
			// the reader and connection; null is returned when no row matches.
			return results?.FirstOrDefault();
		}

		/// <summary>
		/// Columns are found by name, so any query passed here must return SMP_ID and Name; their
		/// position does not matter.
		/// </summary>
		private IEnumerable<SmartPlaylist> GetSmartPlaylists(string query, List<DatabaseParameter> dbParameters)
		{
			using (IConnection conn = _dataAccess.GetConnection())
			{
				var reader = _dataAccess.ExecuteReaderWithParams(query, conn, dbParameters);
				if (reader != null)
				{
					try
					{
						while (reader.Read())
						{
							int idOrdinal = reader.GetOrdinal("SMP_ID");
							int nameOrdinal = reader.GetOrdinal("Name");

							var nextSmartPlaylist = new SmartPlaylist
							{
								Id = reader.GetInt32(idOrdinal),
							};

							// A NULL or empty name becomes "[Unnamed Playlist]"; any other name is
							// passed through unchanged.
							if (reader.IsDBNull(nameOrdinal) || reader.GetString(nameOrdinal) == string.Empty)
								nextSmartPlaylist.Name = "[Unnamed Playlist]";
							else
								nextSmartPlaylist.Name = reader.GetString(nameOrdinal);

							yield return nextSmartPlaylist;
						}
					}
					finally
					{
						reader.Close();
					}
				}
			}
		}
	}
}
