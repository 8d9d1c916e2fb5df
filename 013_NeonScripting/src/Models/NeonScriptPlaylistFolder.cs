/*
 * Playlist folder holding an id, a nullable name and its parent folder's id.
 */
namespace NeonScripting.Models;

public class NeonScriptPlaylistFolder
{
    public int FolderId { get; set; }
    public string? FolderName { get; set; } = null!;
    public int ParentFolderId { get; set; }
}
