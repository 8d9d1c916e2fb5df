/*
 * Declares folder lookups, either under a given path or at the root.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface IFolderDataAccess
{
    List<Folder> GetFoldersByPath(string path);

    List<Folder> GetRootFolders();
}
