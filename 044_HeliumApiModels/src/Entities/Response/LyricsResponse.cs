/*
 * Returns lyrics text, empty by default, and whether it is time-coded.
 */
namespace Helium.Api.Models.Entities.Response;

public class LyricsResponse
{
	public bool IsTimeCoded { get; init; }
	public string Lyrics { get; init; } = string.Empty;
}
