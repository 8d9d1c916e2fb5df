/*
 * Creates a named playlist or folder, shared or not, optionally inside a folder.
 */
namespace Helium.Api.Models.Entities.Request;

public class NewPlaylistOrFolderRequest
{
	public string Name { get; set; }
	public bool Shared { get; set; }
	public int? FolderId { get; set; }
}
