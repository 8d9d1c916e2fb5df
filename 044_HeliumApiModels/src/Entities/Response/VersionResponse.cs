/*
 * Answers a version check: update flag, current version, display text, download link, and latest
 * news text with its link.
 */
namespace Helium.Api.Models.Entities.Response;

public class VersionResponse
{
	public bool HasUpdate { get; set; }
	public string CurrentVersion { get; set; }
	public string VersionDisplay { get; set; }
	public string DownloadUrl { get; set; }
	public string LatestNewsText { get; set; }
	public string NewsUrl { get; set; }
}
