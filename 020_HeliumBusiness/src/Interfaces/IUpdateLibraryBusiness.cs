/*
 * Declares the library update contract: sync folders and root or child paths are listed, then
 * paths or files are updated under filters. Results are returned as string lists, with affected
 * album ids, affected track ids and a deleted-file count exposed afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;

namespace Helium.Business.Interfaces
{
    public interface IUpdateLibraryBusiness
    {
        /// <summary>
        /// Sets both collaborators in one call; they are also exposed below as settable properties.
        /// </summary>
        void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater);

        ICancellation Cancellation { get; set; }
        IProgressUpdater ProgressUpdater { get; set; }
        
        List<AddToDbFolder> GetSyncFolders();
        Task<List<AddToDbFolder>> GetSyncFoldersAsync();

        /// <summary>The update with no play-queue check (the update library window's form).</summary>
        Task<List<string>> PerformUpdate(List<string> paths, List<string> filters);

        /// <summary>
        /// Like the two-argument overload but also takes a predicate that tests a string against
        /// the play queue.
        /// </summary>
        Task<List<string>> PerformUpdate(List<string> paths, List<string> filters, System.Func<string, bool> isInQueue);
        Task<List<string>> PerformUpdateFiles(List<string> files, List<string> filters, System.Func<string, bool> isInQueue);
        /// <summary>
        /// Album ids are held in a HashSet, which cannot store duplicates, while track ids use a
        /// List, which can.
        /// </summary>
        HashSet<int> AffectedAlbumIds { get; }
        List<int> AffectedTrackIds { get; }
        int DeletedFiles { get; }

        Task<List<string>> GetRootPathsAsync();
        Task<List<string>> GetChildPathsAsync(string path);
    }
}
