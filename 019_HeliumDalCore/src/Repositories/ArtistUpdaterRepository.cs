/*
 * Keeps the artists table in step with track details and per-user ratings. UpdateArtistTable
 * inserts each name from NewArtists with IsNew=1, reads those rows back, links each to its detail
 * rows, clears the flag and then runs UpdateArtistSummaryByArtistNameFromAdd. The summary step
 * reads per-artist totals over details rated by the current user, recomputes sort order, item
 * count and rating, and removes affected artists that no longer have rows. It then writes the
 * updates on a background task and adds rating rows for every user. _artistPictures is set by
 * UpdateArtistTable and read by the summary step, and _artistRatingList is filled by
 * PopulateArtistRatings; without that call, every artist counts as new. UpdatedArtistIds and
 * DeletedArtists expose what the last run touched.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Helium.Abstractions;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Dal;
using Helium.Abstractions.Types;
using Helium.Dal.Core.Repositories.Base;
using Helium.Dal.Core.Helpers;
using ZalreLia.Abstractions.Interfaces;
using IConnection = Helium.Dal.Core.Abstractions.Interfaces.IConnection;
namespace Helium.Dal.Core.Repositories
{
	public class ArtistUpdaterRepository : RepositoryBase, IArtistUpdaterRepository, Helium.Dal.Core.Abstractions.Interfaces.IArtistUpdaterRepository
	{
		private readonly IPictureCacheHelper _pictureCacheHelper;
		/// <summary>
		/// Supplies AffectedArtistsList, NewArtists, NewArtistSortOrders and Biographies, which
		/// drive every update below.
		/// </summary>
		private readonly Helium.Dal.Core.Abstractions.Interfaces.IArtistDatabaseHelpers _artistDatabaseHelpers;
		private readonly IUserManager _userManager;
		private readonly IGeneralSettings _generalSettings;
		private readonly ICurrentUser _currentUser;
		private readonly Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers _databaseHelpers;
		/// <summary>
		/// Once this many artists are affected, the summary query drops its IN clause and reads
		/// every artist. For example, 499 names use IN, while 500 use the full scan.
		/// </summary>
		private const int MaxArtistsCount = 500;
		/// <summary>
		/// Maps an artist name to a picture path. It is set by UpdateArtistTable, and while it is
		/// null the summary step assigns no pictures.
		/// </summary>
		private Dictionary<string, string> _artistPictures;
		/// <summary>
		/// Writes only when ExtendedLogging is on, so the numbered "Art" markers trace progress
		/// through the summary update.
		/// </summary>
		private void AddToLog(string message)
		{
			if (_generalSettings.ExtendedLogging)
				Log.Info(message);
		}

		/// <summary>
		///     Get DB artist id
		/// </summary>
		/// <param name="artist">Artist name</param>
		/// <returns>DB id</returns>
		private int GetArtistIdByName(string artist)
		{
			// Returns the first matching id, 0 for a NULL id, or -1 when no row has that name.
			var sql = string.Format("SELECT Artist_ID FROM tblArtists WHERE ArtistName={0}", _databaseHelpers.QuotedArg(artist));
			var r = ExecuteReader(sql);
			var res = -1;
			while (r.Read())
			{
				res = GetDbInteger(r, 0, 0);
				break;
			}
			r.Close();
			return res;
		}

		/// <summary>
		///     Get the in string for artist summary update
		/// </summary>
		/// <returns>String containing the artist ids</returns>
		private string GetAffectedInString(List<string> specificArtists = null)
		{
			// make a list of artists vs db ids
			var artistIdList = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
			using (var rArtistIdList = ExecuteReader("SELECT artist_id, ArtistName FROM tblArtists"))
			{
				while (rArtistIdList.Read())
				{
					var id = GetDbInteger(rArtistIdList, 0, 0);
					var name = GetDbString(rArtistIdList, 1, "");

					// The dictionary ignores case, so a second name that differs only by case
					// throws on Add and is skipped, and the first id read wins.
					try
					{
						artistIdList.Add(name, id);
					}
					catch (Exception)
					{
					}
				}
			}
			// make list
			var ids = new List<int>();
			if (specificArtists != null)
			{
				foreach (var artist in specificArtists)
				{
					// Only the explicit list maps "ñ" to "n" before lookup; the
					// AffectedArtistsList path looks names up unchanged.
					var a = artist.Replace("ñ", "n");

					int id;
					if (artistIdList.TryGetValue(a, out id))
					{
						ids.Add(id);
					}
				}
			}
			else
			{
				foreach (var artist in _artistDatabaseHelpers.AffectedArtistsList)
				{
					int id;
					if (artistIdList.TryGetValue(artist, out id))
					{
						ids.Add(id);
					}
				}
			}
			return string.Join(",", ids);
		}

		/// <summary>
		/// Cleared at the start of each summary run, then filled with every id an UPDATE was
		/// attempted for, including ones that failed.
		/// </summary>
		public HashSet<int> UpdatedArtistIds { get; } = new HashSet<int>();
		/// <summary>
		/// Holds tblArtistRating rows in memory. It is loaded by PopulateArtistRatings and appended
		/// when ratings are inserted, and it decides which artists count as new.
		/// </summary>
		private readonly List<RatingHelper> _artistRatingList = new List<RatingHelper>();
		public ArtistUpdaterRepository(IConnection connection,IImLog log, IPictureCacheHelper pictureCacheHelper, Helium.Dal.Core.Abstractions.Interfaces.IArtistDatabaseHelpers artistDatabaseHelpers, IUserManager userManager, IGeneralSettings generalSettings, ICurrentUser currentUser, Helium.Dal.Core.Abstractions.Interfaces.IDatabaseHelpers databaseHelpers, IExtendedLogging extendedLogging) : base(connection, log, extendedLogging)
		{
			_pictureCacheHelper = pictureCacheHelper;
			_artistDatabaseHelpers = artistDatabaseHelpers;
			_userManager = userManager;
			_generalSettings = generalSettings;
			_currentUser = currentUser;
			_databaseHelpers = databaseHelpers;
		}

		/// <summary>
		/// Cleared only by UpdateArtistTable, so calling the summary method directly adds to
		/// whatever names are already here.
		/// </summary>
		private readonly HashSet<string> _deletedArtists = new HashSet<string>();
		public HashSet<string> DeletedArtists => _deletedArtists;

		/// <summary>
		///     Test if item is in a case-insensitive list
		/// </summary>
		/// <param name="name">name to test</param>
		/// <param name="list">list</param>
		/// <returns>true if found</returns>
		private bool ItemExistsInList(string name, IEnumerable<string> list)
		{
			var res = list.FirstOrDefault(x => x.Equals(name, StringComparison.InvariantCultureIgnoreCase));
			return res != null;
		}

		/// <summary>
		///     Update the artist summary based on all the artists modified. Undetermined mostly.
		/// </summary>
		/// <param name="updateMode"></param>
		/// <param name="specificArtists"></param>
		/// <param name="forceAvoidIn"></param>
		public async Task UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes updateMode, List<string> specificArtists = null, bool forceAvoidIn = false)
		{
			UpdatedArtistIds.Clear();
			if (updateMode == ArtistSummaryUpdateModes.Default)
			{
				if (_artistDatabaseHelpers.AffectedArtistsList.Count == 0)
					return;
			}
			var pictures = new Dictionary<int, string>();
			var affectedArtistsList = _artistDatabaseHelpers.AffectedArtistsList;
			if (updateMode == ArtistSummaryUpdateModes.Single)
			{
				affectedArtistsList.Clear();
				if (specificArtists != null) affectedArtistsList.AddRange(specificArtists);
			}
			AddToLog("Art 1");
			// rescan everything
			var changedArtistNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);


			var usingInStatement = false;
			// These six lists move together: each matching row adds one entry to each, so index i
			// describes the same artist in all of them.
			var newArtistNames = new List<string>();
			var newArtistSortOrders = new List<string>();
			var newTotalItems = new List<int>();
			var artistIdList = new List<int>();
			var ratingList = new List<int>();
			var newRatingList = new List<bool>();
			AddToLog("Art 2: " + forceAvoidIn);
			// build sql that gets summary tags
			var sql = string.Empty;
			var inString = string.Empty;
			AddToLog("Art 2.1: " + affectedArtistsList.Count);
			// Uses the IN form unless forceAvoidIn is set or too many artists are affected. Single
			// mode passes its list so the "ñ" mapping applies.
			if (forceAvoidIn == false && affectedArtistsList.Count < MaxArtistsCount)
			{
				AddToLog("Art 2.2");
				if (updateMode == ArtistSummaryUpdateModes.Single)
					inString = GetAffectedInString(affectedArtistsList);
				else
					inString = GetAffectedInString();
				// Columns are 0 id, 1 name, 2 stored sort order, 3 a constant 0, 4 max detail sort
				// order, 5 min totalartists, 6 detail count, 7 average rating, 8 max totalartists
				// and 9 picture path. The inner join on tblRating keeps only details with a rating
				// row for the current user.
				sql = string.Format(
					"SELECT tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, 0, " +
					"Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, " +
					"Min(tblDetail.totalartists) AS MinOftotalartists, Count(tblDetail.Detail_ID) AS CountOfDetail_ID, " +
					"Avg(tblRating.Rating) AS AvgOfRating, Max(tblDetail.totalartists) AS MinOftotalartists1, " +
					"tblArtists.ArtistPicturePath FROM (tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON " +
					"tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) " +
					"INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
					"WHERE (tblRating.User_ID = {0}) AND (tblArtists.Artist_ID IN ({1})) " +
					"GROUP BY tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath"
					, _currentUser.UserId, inString);
				usingInStatement = true;
			}
			else
			{
				AddToLog("Art 2.3");
				sql =
					string.Format(
					"SELECT tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, 0, " +
					"Max(tblDetail.artistsortorder) AS MaxOfartistsortorder, Min(tblDetail.totalartists) AS MinOftotalartists, Count(tblDetail.Detail_ID) AS CountOfDetail_ID, " +
					"Avg(tblRating.Rating) AS AvgOfRating, Max(tblDetail.totalartists) AS MinOftotalartists1, tblArtists.ArtistPicturePath " +
					"FROM (tblDetail INNER JOIN (tblArtists INNER JOIN tblArtist_x_Detail ON tblArtists.Artist_ID = tblArtist_x_Detail.Artist_ID) ON tblDetail.Detail_ID = tblArtist_x_Detail.Detail_ID) " +
					"INNER JOIN tblRating ON tblDetail.Detail_ID = tblRating.Detail_ID " +
					"WHERE (tblRating.User_ID = {0}) " +
					"GROUP BY tblArtists.Artist_ID, tblArtists.ArtistName, tblArtists.ArtistSortorder, tblArtists.ArtistPicturePath",_currentUser.UserId);
			}

			// An empty IN list means no affected name exists in the table, so the method returns
			// before any update or deletion.
			if (usingInStatement && string.IsNullOrEmpty(inString)) return;
			AddToLog("sql: " + sql);
			var changedPictures = new HashSet<int>();
			using (var con = GetConnection)
			{
				using (var reader = ExecuteReader(sql, con))
				{
					while (reader.Read())
					{
						var artistId = GetDbInteger(reader, 0, 0);
						var artistName = GetDbString(reader, 1, "");
						changedArtistNames.Add(artistName);
						// In full-scan mode, rows for artists outside the affected list are only
						// recorded in changedArtistNames and are not updated.
						if (ItemExistsInList(artistName, affectedArtistsList))
						{
							var artistSortOrder = GetDbString(reader, 2, "");
							var maxSortOrder = GetDbString(reader, 4, "");
							var minTotalArtists = GetDbInteger(reader, 5, 0);
							var countDetailId = GetDbInteger(reader, 6, 0);
							var avgRating = GetDbInteger(reader, 7, 0);
							var minTotalArtists1 = GetDbInteger(reader, 8, 0);
							var picturePath = GetDbString(reader, 9, "");
							// A picture is taken from _artistPictures only when the stored path is
							// empty. Such artists are marked in changedPictures so their cache
							// image is rebuilt later.
							if (_artistPictures != null)
							{
								if (string.IsNullOrEmpty(picturePath))
									if (!pictures.ContainsKey(artistId) && _artistPictures.ContainsKey(artistName))
									{
										pictures.Add(artistId, _artistPictures[artistName]);
										changedPictures.Add(artistId);
									}
							}

							avgRating = HeliumHelpers.GetAlbumRating(avgRating);

							var totalItems = countDetailId;
							AddToLog("ArtiItem: " + minTotalArtists + " 2:" + minTotalArtists1 + " 3:" + totalItems);
							// When min and max totalartists are both above 1, the sort order is
							// the artist name. When both equal 1, it is the details' max sort
							// order. Any mix, such as min 1 and max 2, or a 0, leaves it empty.
							// With AvoidSortOrderUpdate set, every artist gets
							// StoredArtistSortOrder instead.
							if (!_generalSettings.AvoidSortOrderUpdate)
							{
								if (minTotalArtists > 1 && minTotalArtists1 > 1)
								{
									artistSortOrder = artistName;
								}
								else
								{
									if (minTotalArtists == 1 && minTotalArtists1 == 1)
									{
										if (artistSortOrder != maxSortOrder) artistSortOrder = maxSortOrder;
									}
									else
									{
										artistSortOrder = string.Empty;
									}
								}
							}
							else
							{
								artistSortOrder = _generalSettings.StoredArtistSortOrder;
							}
							if (string.IsNullOrEmpty(artistSortOrder))
							{
								// probably multi files but no artist set
							}
							var newArtistName = _databaseHelpers.FixedString(artistName, 255);
							var newArtistSortMode = _databaseHelpers.FixedString(artistSortOrder, 255);
							newArtistNames.Add(newArtistName);
							newArtistSortOrders.Add(newArtistSortMode);
							newTotalItems.Add(totalItems);
							artistIdList.Add(artistId);
							ratingList.Add(avgRating);

							// An artist counts as new when the cache holds no rating row for it
							// under any user; such artists get rating rows inserted after the
							// updates.
							var art = _artistRatingList.FirstOrDefault(x => x.ArtistId == artistId);
							var isNewArtist = art == null;
							if (isNewArtist)
								newRatingList.Add(true);
							else
								newRatingList.Add(false);
						}
					}
				}
			}
			AddToLog("Art4");
			// delete artists that are either not in tracks or albums
			if (usingInStatement)
			{
				AddToLog("Using IN Statement");
				// Iterates over a snapshot of the affected names.
				var artistIterList = affectedArtistsList.ToArray();
				foreach (var artistName in artistIterList)
				{
					// iterate changed artist names
					if (!changedArtistNames.Contains(artistName))
					{
						var artistId = GetArtistIdByName(artistName);
						// we have a name that has no artist records. This means its either in an artist relation or album artist
						sql = string.Format("SELECT Count(ArtistRelation_ID) from tblArtistRelations where Artist_ID = {0} OR RelatedArtist_ID = {0}", artistId);
						// Providers return Count as int or long. Any other type leaves
						// hasRelations false.
						var res = ExecuteScalar(sql);
						var hasRelations = false;
						if (res is int)
							hasRelations = (int)res > 0;
						else if (res is long) // ok yeah this is likely
							hasRelations = (long)res > 0;
						var isAlbumArtist = false;
						sql = string.Format("SELECT Album_ID from tblAlbums WHERE AlbumArtist = {0}", _databaseHelpers.QuotedArg(artistName));
						using (var reader = ExecuteReader(sql))
						{
							while (reader.Read())
							{
								isAlbumArtist = true;
								break;
							}
						}
						// An artist with neither relations nor albums is deleted and reported in
						// DeletedArtists. Otherwise the row stays, with TotalItems set to 0.
						if (!hasRelations && !isAlbumArtist)
						{
							_deletedArtists.Add(artistName);
							sql = string.Format("DELETE FROM tblArtists WHERE ArtistName={0}", _databaseHelpers.QuotedArg(artistName));
							ExecuteNonQuery(sql);
						}
						else
						{
							sql = string.Format("UPDATE tblArtists SET TotalItems = 0 WHERE Artist_Id = {0}", artistId);
							ExecuteNonQuery(sql);
						}
					}
				}
			}
		

			// update records
			await Task.Run(() =>
			{
				// Progress is reported only when the whole percent changes. With 250 artists, i=0
				// reports 0 and i=3 reports 1, since 1.2 truncates to 1. Cancellation is checked
				// only at those points, and only when a ProgressUpdater exists.
				var lastPercentGiven = -1;
				AddToLog("Art 4.1: " + artistIdList.Count);
				for (var i = 0; i < artistIdList.Count; i++)
				{
					var percent = (double)i/artistIdList.Count;
					var percentWhole = (int) Math.Truncate(percent*100);
					if (lastPercentGiven != percentWhole)
					{
						lastPercentGiven = percentWhole;
						if (ProgressUpdater != null)
						{
							ProgressUpdater.UpdateUiMultipleSteps(i, artistIdList.Count, 8);
							Cancellation.GetCancellationToken.ThrowIfCancellationRequested();
						}
					}



					var artistId = artistIdList[i];
					var hasPicture = pictures.ContainsKey(artistId);
					var bioPart = string.Empty;
					// The biography is looked up by the name after FixedString has processed it,
					// cut to 16383 characters, and written along with HasBiography=1.
					if (_artistDatabaseHelpers.Biographies.ContainsKey(newArtistNames[i]))
					{
						var bio = _artistDatabaseHelpers.Biographies[newArtistNames[i]];
						if (bio.Length > 16383) bio = bio.Substring(0, 16383); // max biography size
						bioPart = string.Format(", Biography={0}, HasBiography=1 ", _databaseHelpers.QuotedArg(bio));
					}
					if (hasPicture)
					{
						var artist = artistIdList[i];
						var picture = pictures[artist];
						// A null entry in pictures still produces an update, but without
						// ArtistPicturePath.
						if (picture != null)
						{
							var p = _databaseHelpers.QuotedStr(picture);

							// On MySQL, the path has its backslashes adjusted before quoting.
							if (Connection.DatabaseType == DatabaseTypes.MySQL)
								p = _databaseHelpers.QuotedStr(_databaseHelpers.FixBackslashForMySql(pictures[artistIdList[i]], false));
							sql = string.Format(
								"UPDATE tblArtists SET ArtistName={0}, ArtistSortorder={1}, TotalItems={2}, ArtistPicturePath={3}{4} WHERE Artist_ID={5}",
								_databaseHelpers.QuotedArg(newArtistNames[i]), _databaseHelpers.QuotedArg(newArtistSortOrders[i]), newTotalItems[i],
								p,bioPart, artistId);
						}
						else
						{
							sql = string.Format("UPDATE tblArtists SET ArtistName={0}, ArtistSortorder={1}, TotalItems={2}{3} WHERE Artist_ID={4}",
								_databaseHelpers.QuotedArg(newArtistNames[i]), _databaseHelpers.QuotedArg(newArtistSortOrders[i]), newTotalItems[i],bioPart, artistId);
						}
					}
					else
						sql = string.Format(
							"UPDATE tblArtists SET ArtistName={0}, ArtistSortorder={1}, TotalItems={2}{3} WHERE Artist_ID={4}",
							_databaseHelpers.QuotedArg(newArtistNames[i]), _databaseHelpers.QuotedArg(newArtistSortOrders[i]), newTotalItems[i],
							bioPart, artistId);

					AddToLog("UpdateArtistId: " + artistId);
					UpdatedArtistIds.Add(artistId);

					AddToLog("updating art summary: " + sql);
					// A failed update is logged and the loop moves on to the picture and rating
					// steps for the same artist.
					try
					{
						ExecuteNonQuery(sql);
					}
					catch (Exception ex)
					{
						Log.Error("Updating artist error: " + sql + " msg:" + ex.Message);
					}
					// update picture
					if (changedPictures.Contains(artistId))
					{
						var src = string.Empty;
						if (hasPicture)
							src = pictures[artistId];
						var target = _pictureCacheHelper.CacheArtistPictureFilename(artistId);
						AddToLog("Cache picture: " + target);
						try
						{
							_pictureCacheHelper.CreateImageCache(src, target, "no-artist.jpg", ImageCacheTypes.Artist);
						}
						catch (Exception ex)
						{
							Log.Error("picture: " + ex.Message);
						}
					}


					// Updates only the current user's rating row; an artist with no row for this
					// user is left unchanged here.
					sql = string.Format("UPDATE tblArtistRating SET Rating={0} WHERE User_Id={1} AND Artist_ID={2}", ratingList[i],
							_currentUser.UserId, artistId);
					try
					{
						ExecuteNonQuery(sql);
						AddToLog("Update rating");

					}
					catch
					{
						Log.Error("Unable to update rating: " + sql);
					}

				}
			});

			AddToLog("Art5: " + newRatingList.Count);
			// For new artists, each user gets a row holding the rating computed from the current
			// user's ratings: an INSERT when the cache has no row for that user, or else an
			// UPDATE. Inserted rows are added to the cache so later runs see them.
			for (var i = 0; i < newRatingList.Count; i++)
			{
				if (newRatingList[i])
				{
					foreach (var user in _userManager.Users)
					{
						var art = _artistRatingList.FirstOrDefault(x => x.ArtistId == artistIdList[i] && x.UserId == user.UserId);
						if (art == null)
						{
							sql = string.Format("INSERT INTO tblArtistRating (Artist_Id,User_id,Rating) VALUES ({0}, {1}, {2})",
								artistIdList[i], user.UserId, ratingList[i]);
							try
							{
								ExecuteNonQuery(sql);
								_artistRatingList.Add(new RatingHelper { ArtistId = artistIdList[i], UserId = user.UserId, Rating = ratingList[i] });
							}
							catch
							{
								Log.Error("Unable to create rating: " + sql);
							}
						}
						else
						{
							sql = string.Format("UPDATE tblArtistRating SET Rating={0} WHERE User_Id={1} AND Artist_ID={2}", ratingList[i],
								user.UserId, artistIdList[i]);
							ExecuteNonQuery(sql);
						}
					}
				}
			}
			AddToLog("Art 6");
		}

		/// <summary>
		///     Populate the artistRatingsList with artist ratings
		/// </summary>
		public async Task PopulateArtistRatings()
		{
			await Task.Run(() =>
			{
				_artistRatingList.Clear();
				using (var threadConnection = GetConnection)
				{
					using (var r = ExecuteReader("SELECT Artist_id, user_id, rating FROM tblArtistRating ", threadConnection))
					{
						while (r.Read())
						{
							_artistRatingList.Add(new RatingHelper
							{
								ArtistId = _databaseHelpers.GetDbInt(r, 0),
								UserId = _databaseHelpers.GetDbInt(r, 1),
								Rating = _databaseHelpers.GetDbInt(r, 2)
							});
						}
					}
				}
			});
		}

		/// <summary>
		/// Holds one row of tblArtistRating.
		/// </summary>
		internal class RatingHelper
		{
			public int ArtistId { get; set; }
			public int UserId { get; set; }
			public int Rating { get; set; }
		}

		/// <summary>
		///     Updated the artists table, adding and removing records. Could do with looking at.
		/// </summary>
		/// <param name="artistPictures">Artist pictures</param>
		/// <param name="forceAvoidIn"></param>
		public async Task UpdateArtistTable(Dictionary<string, string> artistPictures, bool forceAvoidIn = false)
		{
			_deletedArtists.Clear();

			if (ProgressUpdater != null)
			{

				ProgressUpdater.UpdateUiMultipleSteps(1, 1, 7);
			}

			// Stored so the summary step can fill in missing picture paths.
			_artistPictures = artistPictures;
			var iterator = 0;
			// With no Cancellation object, the token is None and the per-insert check is skipped.
			var ct = Cancellation?.GetCancellationToken ?? CancellationToken.None;
			Log.Debug("Creating artists: " + _artistDatabaseHelpers.NewArtists.Count);
			// Iterates a copy of NewArtists.
			var newItems = new List<string>(_artistDatabaseHelpers.NewArtists);
			foreach (var artist in newItems)
			{
				if (_generalSettings.ExtendedLogging) Log.Debug("Create artist: " + artist);

				try
				{
					// NewArtistSortOrders is indexed in step with NewArtists. The counter advances
					// even when an insert fails, so the two lists stay aligned.
					var sql = string.Format("INSERT INTO tblArtists (ArtistName, ArtistSortorder, IsNew) VALUES ({0},{1},1)",
						_databaseHelpers.QuotedArg(artist), _databaseHelpers.QuotedArg(_artistDatabaseHelpers.NewArtistSortOrders[iterator]));
					ExecuteNonQuery(sql);
					if (ct!= CancellationToken.None)
					ct.ThrowIfCancellationRequested();
				}
				catch
				{
				}
				iterator++;
			}
			Log.Debug("Get ids");
			// bind to IDs
			var sql2 = "SELECT Artist_ID, ArtistName FROM tblArtists WHERE IsNew=1";
			var newIdList = new Dictionary<int, string>();
			using (var reader = ExecuteReader(sql2))
			{
				while (reader.Read())
				{
					newIdList.Add(GetDbInteger(reader, 0, 0), GetDbString(reader, 1, ""));
				}
			}
			Log.Debug("Bind to tblArtist_x_detail");
			foreach (var id in newIdList.Keys.ToList())
			{
				// Cancelling here leaves IsNew set, so the next run binds these artists again.
				if (ct.IsCancellationRequested)
					ct.ThrowIfCancellationRequested();
				var artist = newIdList[id];

				// On MySQL the match is binary (utf8mb4_bin, the connection's character set), so artists
				// that differ only by case or accent are bound separately.
				ExecuteNonQuery(Sql.ArtistUpdaterSqlRepository.UpdateArtistXDetail(Connection.DatabaseType),
					new List<DatabaseParameter> { new DatabaseParameter("@artistid", id), new DatabaseParameter("@artist", artist) });
			}

			Log.Debug("Clear new");
			// clear new
			sql2 = "UPDATE tblArtists SET IsNew = NULL";
			ExecuteNonQuery(sql2);
			Log.Debug("Created artists");

			await UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes.Default, null, forceAvoidIn);
		}
	}
}
