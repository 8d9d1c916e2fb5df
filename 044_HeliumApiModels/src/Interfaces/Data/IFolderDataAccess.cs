/*
 * Reads folders from storage, either the roots or those for a path.
 */
using Helium.Api.Models.Entities;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

public interface IFolderDataAccess
{
	List<Folder> GetFoldersByPath(string path);

	List<Folder> GetRootFolders();
}
