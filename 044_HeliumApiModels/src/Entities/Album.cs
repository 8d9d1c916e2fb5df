/*
 * Describes one album: title, subtitle, album artist, picture path, favourite flag, rating,
 * release year and type, added date, label and its tracks.
 */
using Helium.Api.Models.Types;

namespace Helium.Api.Models.Entities;

public class Album
{
	public int Id { get; set; }
	public string Title { get; set; }
	public string Subtitle { get; set; }
	public string AlbumArtist { get; set; }
	public string AlbumPicturePath { get; set; }
	public bool IsFavourite { get; set; }
	/// <summary>
	/// Stored as a byte, so a rating outside 0 to 255 cannot be held.
	/// </summary>
	public byte Rating { get; set; }
	public int ReleaseYear { get; set; }
	public DateTime AddedDate { get; set; }
	public ReleaseType ReleaseType { get; set; }
	public IEnumerable<Track> Tracks { get; set; }
	public int TotalItems { get; set; }
	public int Index { get; set; }
	public string AlbumLabel { get; set; }
	public int ItemType { get; set; }
}
