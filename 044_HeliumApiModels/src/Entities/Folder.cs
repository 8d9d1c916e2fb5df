/*
 * Names a folder and holds its path.
 */
namespace Helium.Api.Models.Entities;

public class Folder
{
	public string Name { get; set; }
	public string Path { get; set; }
}
