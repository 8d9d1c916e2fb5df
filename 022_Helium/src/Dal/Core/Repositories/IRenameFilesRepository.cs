/*
 * Renames files and brings album data and picture paths into line with the new names. Album lookup
 * and caching come through caller delegates.
 */
namespace Helium.Dal.Core.Repositories;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;

public interface IRenameFilesRepository
{
        void RenameFiles(IEnumerable<RenamedFile> files);
        /// <summary>
        /// Returns the affected ids together with a flag saying whether a subfolder rename is
        /// possible.
        /// </summary>
        Task<(List<int> Ids, bool SubfolderRenamePossible)> PerformAlbumHandlingAsync(List<AddFileItem> fileItems, List<int> albumIds, Func<int, INeonAlbum> getAlbumFunc, System.Action<int> cacheAlbumAction);
        void UpdateAlbumPicturePathsAfterRename(IEnumerable<RenamedFile> files, IEnumerable<string> affectedAlbumPicPaths, IEnumerable<string> affectedAlbumPaths, List<int> albumIds);
}
