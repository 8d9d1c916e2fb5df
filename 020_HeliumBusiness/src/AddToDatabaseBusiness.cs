/*
 * Runs an add of folders, files and pictures through the data layer and reports the outcome.
 * Callers set the three path lists plus the progress and cancellation hooks, then call
 * AddFilesToDatabase. It binds those hooks, waits for the add to finish with no volume assigned,
 * evicts updated artists from ArtistCache, and records success in OkAdd.
 */
using System;
using Helium.Business.Interfaces;
using System.Collections.Generic;
using Helium.Abstractions.Interfaces;
using Helium.Dal.Core.Abstractions.Interfaces;
using Helium.App.Interfaces;

namespace Helium.Business
{
    public class AddToDatabaseBusiness : IAddToDbBusiness
    {
       private IAddToDb _dal;
       private ILog _log;

       public IEnumerable<string> RootFoldersToAdd { get; set; }
       public IEnumerable<string> FilesToAdd { get; set; }
       public IEnumerable<string> FoundPictures { get; set; }

       public IProgressUpdater ProgressUpdater { get; set; }
       public ICancellation Cancellation { get; set; }

       public bool OkAdd { get; private set; }

       // The desktop add assigns no volume (a volume id <= 0 leaves the tracks unassigned).
       private const int NO_VOLUME = -1;

       public AddToDatabaseBusiness(IAddToDb dal, ILog log)
       {
          _log = log;
          _dal = dal;
          _log.SetClassName("AddToDatabaseBusiness");
       }

       public void CancelAdd ()
       {
          // Blocks the caller until the data layer's cancel completes.
          _dal.CancelAddAsync().Wait();
       }

       public Task CancelAddAsync() => _dal.CancelAddAsync();

       public string ErrorLogFilename => _dal.ErrorLogFilename;

       public bool AddFilesToDatabase (Action<string> pathChangedAction, out int numberOfFilesAdded)
       {
          // Binding must come before the add so this run reports progress and path changes and
          // honours cancellation.
          _dal.BindInterfaces(Cancellation, ProgressUpdater, pathChangedAction);

          var results = _dal.AddFilesToDatabase(RootFoldersToAdd, FilesToAdd, FoundPictures, NO_VOLUME).Result;

          // Evicting each updated artist makes later lookups reload it; ids not cached are
          // skipped.
          foreach (var updatedArtistId in results.UpdatedArtistIds)
          {
             if (ArtistCache.Artists.ContainsKey(updatedArtistId))
                ArtistCache.Artists.Remove(updatedArtistId);
          }

          numberOfFilesAdded = results.FilesAdded;
          OkAdd = results.OkResult;
          return results.OkResult;
       }
    }
}
