/*
 * Syncs the library with folders or single files. Filters narrow the work, and isInQueue lets the
 * caller say a path is already queued. Both update methods return string lists, and the deleted
 * and affected artists, albums, tracks and subtracks can be read afterwards; cancellation and
 * progress are bound first.
 */
namespace Helium.Dal.Core.Abstractions.Interfaces;

using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Models;

public interface IUpdateLibrary
{
    void BindInterfaces(Helium.Abstractions.Interfaces.ICancellation cancellation, Helium.Abstractions.Interfaces.IProgressUpdater progressUpdater);

    Task<List<AddToDbFolder>> GetSyncFoldersAsync();

    Task<List<string>> PerformUpdate(List<string> paths, List<string> filters, System.Func<string, bool> isInQueue);
    Task<List<string>> PerformUpdateFiles(List<string> files, List<string> filters, System.Func<string, bool> isInQueue);

    HashSet<string> DeletedArtists {get;}

    List<int> DeletedAlbums {get;}

    List<int> DeletedTracks {get;}

    List<int> DeletedSubtracks { get; }

    HashSet<int> AffectedAlbumIds {get;}

    List<int> AffectedTrackIds {get;}

    Task<List<string>> GetRootPathsAsync();

    /// <summary>
    /// Root and child paths are loaded on request.
    /// </summary>
    Task<List<string>> GetChildPathsAsync(string path);
}
