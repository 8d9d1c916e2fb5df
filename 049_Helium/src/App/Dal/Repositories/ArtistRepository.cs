/*
 * Reads artist rows from the database and turns them into HeliumArtist objects. Each list query
 * first reloads an in-memory map from country id to name. It then takes SQL from
 * ArtistSqlRepository for the connection's database type, runs it through the base class reader,
 * and maps each row with GetArtistFromReaderAsync. The country map is instance state shared by
 * every call, so it must be loaded before rows are mapped, or Country comes out empty.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Types;
using Helium.App.Dal;
using Helium.App.Dal.Repositories.Sql;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Dal.Core;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.Dal.Core.Repositories.Base;
using Helium.App.Dal.Interfaces;
using Helium.Core.Utils;
using Helium.Abstractions.Types;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;


namespace Helium.App.Dal.Repositories
{
	public class ArtistRepository : RepositoryBase, IArtistRepository
	{
		private IPictureCache _pictureCache;
		/// <summary>
		/// Maps country id to country name. GetCountriesAsync rebuilds it and
		/// GetArtistFromReaderAsync reads it to fill Country.
		/// </summary>
		private readonly Dictionary<int, string> _countries;

        public ArtistRepository(IConnection connection, IImLog log, IExtendedLogging extendedLogging, IPictureCache pictureCache,
			IConnectionProps connectionProps, IFromGenerator fromGenerator) :
			base(connection, log, extendedLogging, connectionProps, fromGenerator)
		{
			_pictureCache = pictureCache;
			_countries = new Dictionary<int, string>();
		}

	public async Task<List<HeliumArtist>> GetArtistsAsync(string arg)
	{
		Log.Debug("GetArtists");

		// Use a HashSet to track IDs we've already processed to prevent duplicates
		var addedIds = new HashSet<int>();

		// Runs before any row is mapped so that Country can be resolved from the fresh map.
		await GetCountriesAsync();

		string query = string.IsNullOrEmpty(arg)
			? ArtistSqlRepository.CacheArtistsNoWhere(Connection.DatabaseType)
			: ArtistSqlRepository.CacheArtists(Connection.DatabaseType, arg);

		var parameters = new List<DatabaseParameter>
		{
			new DatabaseParameter("@userid", HeliumGlobal.Instance.ActiveUserId, 0, false)
		};

		var res = new List<HeliumArtist>();
		using (var con = GetConnection)
		{
			await using var reader = await ExecuteReaderAsync(query, con, parameters, null);
			while (await reader.ReadAsync())
			{
				var artist = await GetArtistFromReaderAsync(reader).ConfigureAwait(false);

				// Only add if the HashSet successfully added the ID (i.e., it wasn't already there)
				if (addedIds.Add(artist.ArtistId))
				{
					res.Add(artist);
				}
			}
			return res;
		}
	}


		/// <summary>
		/// Unlike GetArtistsAsync, this passes no parameters and keeps duplicate ids. Any exception
		/// is logged and swallowed, so the caller gets the rows read before the failure, possibly
		/// an empty list.
		/// </summary>
		public async Task<List<HeliumArtist>> GetAlbumArtistsAsync(string arg)
		{
			Log.Debug("GetAlbumArtists");
			await GetCountriesAsync();
			var query = ArtistSqlRepository.CacheAlbumArtists(Connection.DatabaseType, arg);
			var res = new List<HeliumArtist>();
			try
			{
				using (var con = GetConnection)
				{
					await using var reader = await ExecuteReaderAsync(query, con, null);
					while (await reader.ReadAsync())
					{
						var x = await GetArtistFromReaderAsync(reader);
						res.Add(x);
					}
				}
			}
			catch(Exception e)
			{
				Log.Warning($"GetAlbumArtists {arg} failed. {e.Message}\n\n{e.StackTrace}");
			}

			return res;
		}

		

		/// <summary>
		/// Returns the first matching row, or null when nothing matches. The filter limits rows to
		/// the active user's rating and the given id. The country map is not reloaded here, so it
		/// holds whatever an earlier call loaded; if none ran, Country is empty.
		/// </summary>
		public async Task<HeliumArtist> GetSpecificArtistNoDetailAsync(int artistId)
		{
		    HeliumArtist res = null;
			var filter = $"tblArtistRating.User_id = {HeliumGlobal.Instance.ActiveUserId} AND tblArtists.Artist_id={artistId}";
			var query = ArtistSqlRepository.CacheArtists(Connection.DatabaseType, filter);
			using (var con = GetConnection)
			{
				await using var reader = await ExecuteReaderAsync(query, con, null);
				while (await reader.ReadAsync())
				{
					res = await GetArtistFromReaderAsync(reader);
					break;
				}
				return res;
			}
		}

		/// <summary>
		/// Reads columns by position 0 to 15, so every query feeding this method must return them
		/// in exactly this order. Missing integers come back as -1 and missing strings through
		/// GetDbStringAsync.
		/// </summary>
		public async Task<HeliumArtist> GetArtistFromReaderAsync(DbDataReader reader)
		{
			var res = new HeliumArtist
			{
				ArtistId = await DbHelpers.GetDbIntAsync(reader, 0, -1).ConfigureAwait(false),
			};
			int cindex = await DbHelpers.GetDbIntAsync(reader, 1, -1).ConfigureAwait(false);
			res.CountryId = cindex;
			string country = string.Empty;
			// An unknown or missing id, including -1, leaves Country as an empty string.
			if (_countries.TryGetValue(cindex, out string c))
			{
				country = c;
			}
			res.Country = country;
			res.ArtistName = await DbHelpers.GetDbStringAsync(reader, 2).ConfigureAwait(false);
			res.ArtistSortOrder = await DbHelpers.GetDbStringAsync(reader, 3).ConfigureAwait(false);
			res.ArtistPicturePath = await DbHelpers.GetDbStringAsync(reader, 4).ConfigureAwait(false);
			res.Formed = await DbHelpers.GetDbIntAsync(reader, 5, -1).ConfigureAwait(false);
			res.Disbanded = await DbHelpers.GetDbIntAsync(reader, 6, -1).ConfigureAwait(false);
			res.ArtistUrl = await DbHelpers.GetDbStringAsync(reader, 7).ConfigureAwait(false);
			res.BornName = await DbHelpers.GetDbStringAsync(reader, 8).ConfigureAwait(false);
			// The flag is true only when the column is exactly 1; -1 or 0 give false.
			res.IsArtist = await DbHelpers.GetDbIntAsync(reader, 9, -1).ConfigureAwait(false) == 1;
			res.TotalItems = await DbHelpers.GetDbIntAsync(reader, 10, -1).ConfigureAwait(false);
			res.Rating = (byte)await DbHelpers.GetDbIntAsync(reader, 11, -1).ConfigureAwait(false);
			res.IsFavourite = await DbHelpers.GetDbIntAsync(reader, 12, -1).ConfigureAwait(false) == 1;
			res.FormedDate = await DbHelpers.GetDbStringAsync(reader, 13).ConfigureAwait(false);
			res.DisbandedDate = await DbHelpers.GetDbStringAsync(reader, 14).ConfigureAwait(false);
			res.Biography = await DbHelpers.GetDbStringAsync(reader, 15).ConfigureAwait(false);
			// An artist with a stored picture path gets a cache filename keyed by its id; any
			// other artist gets the default artist image.
			res.ArtistImage = !string.IsNullOrEmpty(res.ArtistPicturePath) 
				? _pictureCache.GetPictureCacheFilename(res.ArtistId, ImageCacheType.Artist) 
				: _pictureCache.GetDefaultImagePath(ImageCacheType.Artist);
			// An empty sort key falls back to the name, so every artist has a key to sort by.
			if (string.IsNullOrEmpty(res.ArtistSortOrder))
			{
				res.ArtistSortOrder = res.ArtistName;
			}
			return res;
		}

		/// <summary>
		/// Clearing first stops entries from a previous load surviving. A repeated id keeps its
		/// first name. On failure the map stays partial or empty, and lookups then yield empty
		/// names.
		/// </summary>
		private async Task GetCountriesAsync()
		{
			_countries.Clear();
			try
			{
				var query = ArtistSqlRepository.GetCountries(Connection.DatabaseType);
				using(var con = GetConnection)
				{
					await using var reader = await ExecuteReaderAsync(query, con, null);
					while (await reader.ReadAsync())
					{
						var id = await DbHelpers.GetDbIntAsync(reader, 0, -1);
						if (!_countries.ContainsKey(id))
						{
							_countries.Add(id, await DbHelpers.GetDbStringAsync(reader,1));
						}
					}
				}
			}
			catch(Exception e)
			{
				Log.Warning("Cont not read countries: " + e.Message);
			}
		}
	}
}
