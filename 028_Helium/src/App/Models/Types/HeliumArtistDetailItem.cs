namespace Helium.App.Models.Types;

/// <summary>
/// A display model for artist metadata.
/// </summary>
public class HeliumArtistDetailItem
{
	/// <summary>
	/// Retrieves or sets the artist_detail.id
	/// </summary>
	public int Id { get; set; }
	/// <summary>
	/// Retrieves or sets the detail.artist_id
	/// </summary>
	public int ArtistId { get; set; }
	/// <summary>
	/// Retrieves or sets the detail.name
	/// </summary>
	public string? Name { get; set; }
	/// <summary>
	/// Retrieves or sets the detail.sort_name
	/// </summary>
	public string? SortName { get; set; }
	/// <summary>
	/// Retrieves or sets the detail.function
	/// </summary>
	public string? Function { get; set; }

	/// <summary>
	/// Clears the name, sort name and function of the object.
	/// </summary>
	public void Clear()
	{
		// Clear leaves Id and ArtistId untouched, so the item stays tied to the same detail row
		// and artist after being emptied.
		Name = null;
		SortName = null;
		Function = null;
	}
}
