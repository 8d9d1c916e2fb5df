/*
 * Reports whether artist info was found, with biography, country and name lists.
 */
namespace Helium.Api.Models.Entities.Request;

public class ArtistInfoDownloadPreviewResult
{
	public bool Found { get; init; }
	public string Biography { get; init; }
	public string Country { get; init; }

	/// <summary>
	/// Each name list starts empty, so readers need no null check when nothing was set.
	/// </summary>
	public List<string> GroupMembers { get; init; } = new();
	public List<string> MemberOf { get; init; } = new();
	public List<string> Akas { get; init; } = new();
	public List<string> SimilarArtists { get; init; } = new();
}
