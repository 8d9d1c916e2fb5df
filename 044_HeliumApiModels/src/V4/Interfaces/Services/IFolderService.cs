/*
 * Declares folder browsing: a FolderViewModel built from a FolderRequest, and the list of root
 * folders.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.Entities.Request;
using Helium.Api.Models.V4.ViewModels;

namespace Helium.Api.Models.V4.Interfaces.Services;

public interface IFolderService
{
    FolderViewModel GetFolderResponse(FolderRequest request);

    List<Folder> GetRootFolders();
}
