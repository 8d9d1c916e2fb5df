using Helium.Api.Models.Entities;
using System.Collections.Generic;

namespace Helium.Api.Models.Interfaces.Data;

/// <summary>
/// Read-only access to smart playlists and their folders.
/// </summary>
public interface ISmartPlaylistDataAccess
{
	IEnumerable<SmartPlaylist> GetByFolder(int? folderId = null);

	IEnumerable<PlaylistFolder> GetFoldersByParent(int? parentId = null);

	PlaylistFolder GetFolder(int folderId);

	IEnumerable<SmartPlaylist> GetAll();

	SmartPlaylist Get(int id);

	/// <summary>
	/// Stores a new smart playlist of the current user (Definition holds the JSON of its
	/// SmartPlaylistContainer) and returns its id.
	/// </summary>
	int Add(string name, string definition);
}
