/*
 * A library root path with an id and an auto-sync flag.
 */
namespace Helium.Api.Models.Entities;

public class RootPath
{
	public int Id { get; set; }
	public string Path { get; set; }
	public bool AutoSync { get; set; }
}
