/*
 * Declares read-only access to smart playlists and their folders. Null folder and parent ids are
 * accepted and are the defaults.
 */
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;

namespace Helium.Api.Models.V4.Interfaces.Data;

public interface ISmartPlaylistDataAccess
{
    IEnumerable<SmartPlaylist> GetByFolder(int? folderId = null);

    IEnumerable<PlaylistFolder> GetFoldersByParent(int? parentId = null);

    PlaylistFolder GetFolder(int folderId);

    IEnumerable<SmartPlaylist> GetAll();

    SmartPlaylist Get(int id);
}
