namespace Helium.App.Models.Types;

/// <summary>
/// Row returned by the genre-artists query.
/// </summary>
public class GenreConnectionArtist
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
/// Row returned by the genre-labels query.
/// </summary>
public class GenreConnectionLabel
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

/// <summary>
/// Row returned by the genre-years query.
/// </summary>
public class GenreConnectionYear
{
	/// <summary>
	/// Gets the release year.
	/// </summary>
	public required int Year { get; init; }
	/// <summary>
	/// Gets the track count for this year.
	/// </summary>
	public required int TrackCount { get; init; }
}
