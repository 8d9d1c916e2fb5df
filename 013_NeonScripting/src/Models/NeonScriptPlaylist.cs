/*
 * Playlist summary: id, nullable name, containing folder id and count.
 */
namespace NeonScripting.Models;

public class NeonScriptPlaylist
{
    public int PlaylistId { get; set; }
    public string? Name { get; set; } = null!;
    public int FolderId { get; set; }
    public int Count { get; set; }
}
