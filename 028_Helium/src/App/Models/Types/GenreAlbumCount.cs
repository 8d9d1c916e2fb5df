namespace Helium.App.Models.Types;

/// <summary>
/// Represents genre count information.
/// </summary>
public class GenreAlbumCount : IInsightsBarItem
{
	/// <summary>
	/// The genre name.
	/// </summary>
	public required string Genre { get; set; }

	/// <summary>
	/// The album count.
	/// </summary>
	public int Count { get; set; }

	/// <summary>
	/// The bar width.
	/// </summary>
	public double BarWidth { get; set; }

	/// <summary>
	/// The remainder width.
	/// </summary>
	public double RemainderWidth => 1.0 - BarWidth;

	/// <summary>
	/// The primary label (the genre name from Genre).
	/// </summary>
	public string Label => Genre;

	/// <summary>
	/// The secondary subtitle (none).
	/// </summary>
	public string? Subtitle => null;
}
