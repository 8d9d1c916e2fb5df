/*
 * Holds the three display lines that describe the current radio stream.
 */
namespace Helium.App.Classes.BassHelpers;

public class StreamInfo
{
	public string? Line1 { get; set; }
	public string? Line2 { get; set; }
	public string? Line3 { get; set; }
}
