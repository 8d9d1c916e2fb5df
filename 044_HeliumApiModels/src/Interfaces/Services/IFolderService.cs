using Helium.Api.Models.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.ViewModels;

namespace Helium.Api.Models.Interfaces.Services;

/// <summary>
/// Browses folders on disk below the configured root folders.
/// </summary>
public interface IFolderService
{
    FolderViewModel GetFolderResponse(FolderRequest request);
    List<Folder> GetRootFolders();

    /// <summary>
    /// The subfolders of a path (the folder list of GetFolderResponse).
    /// </summary>
    List<Folder> GetFoldersByPath(string path);
}
