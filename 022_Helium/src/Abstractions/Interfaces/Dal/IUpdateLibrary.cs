/*
 * Contract for syncing the library with the file system. Once cancellation and progress are bound,
 * an update runs over folder paths or single files with filters and a caller-supplied queue check.
 * Afterwards the deleted and affected albums, tracks, subtracks and artists can be read. It also
 * records renames, refreshes album picture paths and summaries for them, and lists sync folders,
 * root paths and child paths.
 */
using Helium.Abstractions.Models;
using Helium.Abstractions.Types;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Helium.Abstractions.Interfaces.Dal
{
    public interface IUpdateLibrary
    {
        void BindInterfaces(ICancellation cancellation, IProgressUpdater progressUpdater);
        List<AddToDbFolder> GetSyncFolders();
        /// <summary>
        /// isInQueue is a predicate on a string that the caller supplies, and both update variants
        /// return a list of strings.
        /// </summary>
        Task<List<string>> PerformUpdate(List<string> paths, List<string> filters, Func<string, bool> isInQueue);
        Task<List<string>> PerformUpdateFiles(List<string> files, List<string> filters, Func<string, bool> isInQueue);
        HashSet<string> DeletedArtists { get; }

        List<int> DeletedAlbums { get; }
        List<int> DeletedTracks { get; }
        List<int> DeletedSubtracks { get; }
        HashSet<int> AffectedAlbumIds { get; }
        List<int> AffectedTrackIds { get; }
        void RenameFiles(IEnumerable<RenamedFile> files);
        void UpdateAlbumPicturePathsAfterRename(IEnumerable<RenamedFile> files, IEnumerable<string> affectedAlbumPicPaths, IEnumerable<string> affectedAlbumPaths, List<int> albumIds);
        void UpdateAlbumSummaryForRenamedFiles(IEnumerable<RenamedFile> files, HashSet<int> affectedAlbums);
        List<string> GetRootPaths { get; }
        List<string> GetChildPaths(string path);
    }
}
