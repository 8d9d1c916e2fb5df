/*
 * Identifies an album collection by numeric id and name.
 */
namespace NeonScripting.Models;

public class NeonScriptAlbumCollection
{
    public int CollectionId { get; set; }
    public string CollectionName { get; set; } = string.Empty;
}
