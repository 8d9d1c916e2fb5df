using Helium.Abstractions.Types;

namespace Helium.Business.Interfaces;

/// <summary>
/// RenameFiles and UpdateAlbumPictures run synchronously and block the caller. Only
/// PerformAlbumHandlingAsync returns a task, and the album and picture methods both report back
/// through the id lists they return.
/// </summary>
public interface IRenameFilesBusiness
{
    /// <summary>
    /// Bulk file updates renaming of existing files
    /// </summary>
    /// <param name="files">A list of files to be renamed with their new filenames set</param>
    void RenameFiles(List<RenamedFile> files);

    /// <summary>
    /// This exists to update the albums in a more stepped progression.
    /// </summary>
    /// <param name="files"></param>
    /// <param name="albumViewBusiness">Album DAO to do the album.Id retrieval in.  This way we can be using whatever dao is being passed in and sqllite or postgres</param>
    /// <returns>Some stats to be returned back to wherever this is called.  We need this because we can't touch any dispatchers here.</returns>
    Task<(List<int>, bool)> PerformAlbumHandlingAsync(List<RenamedFile> files, IAlbumViewBusiness albumViewBusiness);

    /// <summary>
    /// This exists because because no matter where I put the DAO updating code it was being blocked by the UI.
    /// The code to update the tags of subsequent tracks after changing a cover can now be ran through ExecuteSqlCommand
    /// without being blocked by the UI.
    /// </summary>
    /// <param name="files"></param>
    List<int> UpdateAlbumPictures(List<RenamedFile> files);
}
