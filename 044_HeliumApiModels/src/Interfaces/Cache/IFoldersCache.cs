/*
 * Caches folder lists: the root folders, and the subfolders under a given path.
 */
using Helium.Api.Models.Entities;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Cache;

public interface IFoldersCache
{
	List<Folder> GetRootFolders();

	List<Folder> GetSubFolders(string path);
}
