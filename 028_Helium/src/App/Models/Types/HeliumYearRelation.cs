namespace Helium.App.Models.Types;

/// <summary>
/// Row returned by the year-artists query.
/// </summary>
public class YearConnectionArtist
{
	/// <summary>
	/// Gets the artist ID.
	/// </summary>
	public required int ArtistId { get; init; }
	/// <summary>
	/// Gets the artist name.
	/// </summary>
	public required string ArtistName { get; init; }
	/// <summary>
	/// Gets the track count for this artist.
	/// </summary>
	public required int TrackCount { get; init; }
}

/// <summary>
/// Row returned by the year-genres query.
/// </summary>
public class YearConnectionGenre
{
	/// <summary>
	/// Gets the genre ID.
	/// </summary>
	public required int GenreId { get; init; }
	/// <summary>
	/// Gets the genre name.
	/// </summary>
	public required string GenreName { get; init; }
	/// <summary>
	/// Gets the track count for this genre.
	/// </summary>
	public required int TrackCount { get; init; }
}

/// <summary>
/// Row returned by the year-labels query.
/// </summary>
public class YearConnectionLabel
{
	/// <summary>
	/// Gets the label ID.
	/// </summary>
	public required int LabelId { get; init; }
	/// <summary>
	/// Gets the label name.
	/// </summary>
	public required string LabelName { get; init; }
	/// <summary>
	/// Gets the track count for this label.
	/// </summary>
	public required int TrackCount { get; init; }
}
