/*
 * Handles database status and maintenance. Most members forward straight to the general data
 * access; the connection test adds theme and licence details, and destructive operations clear the
 * cache afterwards. Housekeeping finds root folders that duplicate, or lie inside, other root
 * folders and deletes them. Deleting a root path first gathers the albums and artists touched by
 * its tracks, then removes the path and its tracks, rebuilds the album and artist summaries, and
 * invalidates the cache.
 */
using System;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.ViewModels;
using ZalreLia.Abstractions.Models;
using System.Collections.Generic;
using System.Linq;
using Helium.Abstractions.Interfaces;
using Helium.Api.Models.Constants;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Interfaces;
using Helium.Api.Models.Interfaces.Cache;
using Helium.Api.Models.Interfaces.Services;
using Helium.Dal.Core.Abstractions.Interfaces;
using System.Threading.Tasks;
using Helium.Abstractions.Types;
using Helium.Api.Models;

namespace Helium.Api.Logic.V4.Services;

public class DatabaseService(
	IGeneralDataAccess databaseRepository, ITrackDataAccess trackRepository,
	IUpdateDetailRepository updateDetailRepository, IArtistUpdaterRepository artistUpdaterRepository,
    ISettingsService settingsService, IImLicenseManager imLicenseManager, IImLog logger, ICacheProvider cacheProvider) : IDatabaseService
{
	#region Fields

	private readonly IGeneralDataAccess _databaseRepository = databaseRepository;
	private readonly ITrackDataAccess _trackRepository = trackRepository;
	private readonly IUpdateDetailRepository _updateDetailRepository = updateDetailRepository;
    private readonly IArtistUpdaterRepository _artistUpdaterRepository = artistUpdaterRepository;
    private readonly ISettingsService _settingsService = settingsService;
	private readonly IImLicenseManager _licenseManager = imLicenseManager;
    private readonly IImLog _logger = logger;
    private readonly ICacheProvider _cacheProvider = cacheProvider;

    #endregion

    #region Public methods

    /// <summary>
    /// The theme setting is read only after a successful connection; otherwise the dark theme key
    /// is used, so a broken connection never reaches the settings service.
    /// </summary>
    public DbStatusViewModel TestConnection()
    {
	    var isConnected = _databaseRepository.TestConnection();
	    var theme = Theme.DarkThemeKey;

	    if (isConnected)
		    theme = _settingsService.GetTheme();

		return new DbStatusViewModel
		{
			IsConnected = isConnected,
			IsPremium = _licenseManager.IsLicensed,
			UseLightTheme = theme == Theme.LightThemeKey
		};
	}

    public string LastErrorMessage => _databaseRepository.LastErrorMessage;

    public DbInfoViewModel GetDbInfo()
	{
		return _databaseRepository.GetDbInfo();
	}

	public IEnumerable<TagUser> GetUsers()
	{
		return _databaseRepository.GetUsers();
	}

	public HashSet<string> GetAllFiles()
	{
		return _databaseRepository.GetAllFiles();
	}

	public void HousekeepRootPaths()
	{
		var superfluousRootPaths = GetSuperfluousRootPaths(_databaseRepository.GetRootPaths());

		foreach (var rootPath in superfluousRootPaths)
			_databaseRepository.DeleteRootPath(rootPath.Id);
	}

	public static IEnumerable<RootPath> GetSuperfluousRootPaths(IEnumerable<RootPath> rootPaths)
	{
		var superfluousRootPaths = new List<RootPath>();

		// The input is materialized once because the nested loops walk it repeatedly, which costs
		// n×(n−1) path comparisons for n roots.
		var allRootPaths = rootPaths as IList<RootPath> ?? rootPaths.ToList();

		foreach (var rootPath in allRootPaths)
		{
			// Entries are told apart by id, so two entries that share an id are never compared
			// with each other.
			var otherPaths = allRootPaths.Where(p => p.Id != rootPath.Id);

			foreach (var otherPath in otherPaths)
			{
				// A path is redundant when it lies inside another path, ignoring case. For
				// example, "C:\Music\Rock" under "C:\Music" is returned, but "C:\Music2" is not.
				// Of paths with the same text, the one with the lowest id is kept.
				var parentPath = otherPath.Path.TrimEnd('\\', '/');
				var isSamePath = string.Equals(rootPath.Path.TrimEnd('\\', '/'), parentPath, StringComparison.InvariantCultureIgnoreCase);
				var isNested = rootPath.Path.StartsWith(parentPath + "\\", StringComparison.InvariantCultureIgnoreCase)
					|| rootPath.Path.StartsWith(parentPath + "/", StringComparison.InvariantCultureIgnoreCase);

				// Both sides are trimmed before the equality test, so with ids 3 and 7 both set to
				// "D:\Music\" and "D:\Music", id 7 is returned.
				if (!isNested && !(isSamePath && rootPath.Id > otherPath.Id))
					continue;

				// A path is added once for every other path that contains it, so the result can
				// hold the same root more than once.
				superfluousRootPaths.Add(rootPath);
			}
		}

		return superfluousRootPaths;
	}

	public async Task DeleteRootPathAsync(int folderId)
	{
		_logger.Debug("BEGIN: DeleteRootPath. FolderId: " + folderId);

		// An unknown id finds nothing and the method returns without deleting or logging anything
		// further.
		var rootPath = _databaseRepository.GetRootPaths().FirstOrDefault(p => p.Id == folderId);

		if (rootPath != null)
		{
			var affectedAlbums = new HashSet<int>();
			// Artist names are deduplicated with the default case-sensitive string comparison.
			var affectedArtists = new HashSet<string>();

			// The tracks are materialized once and reused for the count, the per-track loop and
			// the batch of ids.
			var tracks = _trackRepository.GetByRootPath(rootPath).ToList();

			_logger.Debug($"Found {tracks.Count} tracks to remove.");

			foreach (var track in tracks)
			{
				affectedAlbums.Add(track.AlbumId);

				// Each track's artists are read before the delete call for that same track, so the
				// set reflects the data as it was before removal.
				var artists = await _updateDetailRepository.GetAffectedArtistsAsync(track.Id);

				affectedArtists.UnionWith(artists);

				await _updateDetailRepository.DeleteMultipleArtistsAsync(track.Id);
			}

			// The root path row is deleted first, and its tracks are then removed in a single
			// batch using the ids collected earlier.
			_databaseRepository.DeleteRootPath(folderId);

			_logger.Debug($"Affected albums: {affectedAlbums.Count}.");
			_logger.Debug($"Affected artists: {affectedArtists.Count}.");

			// Remove tracks
			var trackIds = tracks.Select(t => t.Id).ToList();

			await _updateDetailRepository.RemoveTracksInBatchAsync(trackIds);
		
			// Update summaries
			await _updateDetailRepository.UpdateAffectedAlbumsAsync(affectedAlbums.ToArray());
			// Artist summaries are refreshed by name for every artist gathered from the removed
			// tracks.
			await _artistUpdaterRepository.UpdateArtistSummaryByArtistNameFromAdd(ArtistSummaryUpdateModes.Single, affectedArtists.ToList(), false);

            // Invalidate caches
            _cacheProvider.Invalidate(null);

            _logger.Debug("END: DeleteRootPath.");
		}
	}

	public void UpdateRootPath(RootPath rootPath)
	{
		_databaseRepository.UpdateRootPath(rootPath);
	}

	public void CleanDatabase()
	{
		_databaseRepository.CleanDatabase();

        // Invalidate caches
        _cacheProvider.Invalidate(null);
    }

	public IEnumerable<int> GetYears()
	{
		return _databaseRepository.GetYears();
	}

	public void EnsureSyncJournalTable()
	{
		_databaseRepository.EnsureSyncJournalTable();
	}

	#endregion
}
