/*
 * Runs a database clean-up pass as a fixed sequence of repository repair steps, each awaited
 * before the next starts, with option flags turning groups of steps on. Progress reporting is
 * given to the repository by setting its Progress property before any step runs. Optimize wraps
 * the sequence so that the track view's track mappings are invalidated even when a step throws.
 * OptimizeAlbums runs only the orphaned-album removal on its own, without that invalidation.
 */
using Helium.App.Dal.Interfaces;
using Helium.App.Dal.Repositories;
using Helium.App.Models;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using Helium.Dal.Core.Progress;
using System;
using System.Threading.Tasks;
using Helium.Abstractions.Models;

namespace Helium.Business
{
  public class OptimizeDatabaseBusiness : IOptimizeDatabaseBusiness
  {
    private IOptimizeDatabaseRepository optimizeDatabaseRepository;

    private ITrackViewBusiness trackViewBusiness;
    private GeneralBusiness generalBusiness;

    public OptimizeDatabaseBusiness(IHeliumTracksCache tracksCache, IOptimizeDatabaseRepository optimizeDatabaseRepository, ITrackViewBusiness trackViewBusiness, GeneralBusiness generalBusiness)
    {
      this.optimizeDatabaseRepository = optimizeDatabaseRepository;
      this.trackViewBusiness = trackViewBusiness;
      this.generalBusiness = generalBusiness;
      // Stored for the label repair steps, which receive it as their track source.
      HeliumTracksCache = tracksCache;
    }

    private IHeliumTracksCache HeliumTracksCache { get; set; }

    public async Task OptimizeAlbums()
    {
      await optimizeDatabaseRepository.RemoveOrphanedAlbums();
    }

    public async Task Optimize(OptimizeDatabaseOptions options, IProgress<OptimizeDatabaseProgress> progress)
    {
      try
      {
        await OptimizeCore(options, progress);
      }
      finally
      {
        // Runs after success and after an exception; the exception still reaches the caller once
        // this returns.
        trackViewBusiness.InvalidateTrackMappings();
      }
    }

    private async Task OptimizeCore(OptimizeDatabaseOptions options, IProgress<OptimizeDatabaseProgress> progress)
    {
      // Set before the first step so every later repository call can report through it.
      optimizeDatabaseRepository.Progress = progress;

      // Task.Run executes this on the thread pool; because it is awaited, it finishes before any
      // repair step starts.
      await Task.Run(generalBusiness.FixPostgreIterator);

      // These four steps run on every call regardless of options; last-played data and artist
      // linking use only the active user's id.
      await optimizeDatabaseRepository.SyncLastPlayed(HeliumGlobal.Instance.ActiveUserId);
      await optimizeDatabaseRepository.RemoveDuplicateGenres();
      await optimizeDatabaseRepository.UpdateParentCurrentTrack();
      await optimizeDatabaseRepository.RemoveIncorrectMultipleArtists();

      if (options.OptimizeLinkArtistsAndTracks)
      {
        await optimizeDatabaseRepository.ConnectTracksWithNoArtists(HeliumGlobal.Instance.ActiveUserId);
      }

      if (options.OptimizeAlbumsSyncRecYear)
      {
        await optimizeDatabaseRepository.SyncAlbumRecYearToRelYear();
      }

      if (options.RepairLabels)
      {
        // Duplicate labels are removed before both unlinked-label repairs, which get the tracks
        // cache.
        await optimizeDatabaseRepository.RemoveDuplicateLabels();
        await optimizeDatabaseRepository.RepairUnlinkedLabels(HeliumTracksCache);
        await optimizeDatabaseRepository.RepairUnlinkedLabelsFromLabelTable(HeliumTracksCache);
      }

      if (options.RemoveArtistsWithoutTracks)
      {
        await optimizeDatabaseRepository.UpdateArtistTotalTracksCount();
        await optimizeDatabaseRepository.RemoveArtistsWithoutTracks();
      }

      if (options.RepairRatings)
      {
        // Detail ratings are repaired for every user in a first loop, and only then artist and
        // album ratings per user in a second loop, so all detail repairs end before any artist or
        // album repair begins. Duplicate artist and album ratings are then removed once, not per
        // user.
        foreach (var user in HeliumGlobal.Instance.UserManager.Users)
        {
          await optimizeDatabaseRepository.RepairDetailRatings(user.UserId);
        }

        foreach (var user in HeliumGlobal.Instance.UserManager.Users)
        {
          await optimizeDatabaseRepository.RepairArtistRatings(user.UserId);
          await optimizeDatabaseRepository.RepairAlbumRatings(user.UserId);

        }
        await optimizeDatabaseRepository.RemoveDuplicateArtistRatings();
        await optimizeDatabaseRepository.RemoveDuplicateAlbumRatings();
      }

      if (options.RemoveOrphanedItems)
      {
        // Orphan removal runs in the order ratings, artists, album ratings, volumes and finally
        // albums.
        await optimizeDatabaseRepository.RemoveOrphanedRatings();
        await optimizeDatabaseRepository.RemoveOrphanedArtists();
        await optimizeDatabaseRepository.RemoveOrphanedAlbumRatings();
        await optimizeDatabaseRepository.RemoveOrphanedVolumes();
        await optimizeDatabaseRepository.RemoveOrphanedAlbums();
      }

      if (options.OptimizeAlbumItems)
      {
        await optimizeDatabaseRepository.RepairAlbumAddedDate();
        await optimizeDatabaseRepository.RecalcAlbumItemTypes();
      }

      if (options.OptimizeDatabase)
      {
        // The general optimize step comes after all enabled repairs and removals; only the
        // missing-artist-picture step can follow it.
        await optimizeDatabaseRepository.OptimizeDatabase();
      }

      if (options.OptimizeOptionMissingArtistPictures)
      {
        await optimizeDatabaseRepository.OptimizeOptionMissingArtistPictures(HeliumGlobal.Instance);
      }

    }

  }
}
