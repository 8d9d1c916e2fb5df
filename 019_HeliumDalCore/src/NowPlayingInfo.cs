/*
 * Mutable holder of the current track's metadata with only settable properties and no behaviour.
 * IRemoteHub.GotNowPlayingInfo receives it as its only argument.
 */
namespace Helium.Dal.Core;

public class NowPlayingInfo
{
	public string Album { get; set; }
	public float Bpm { get; set; }
	public int DetailId { get; set; }
	public string Filename { get; set; }
	public int Duration { get; set; }
	public string Mood { get; set; }
	public int RecordingYear { get; set; }
	public int ReleaseYear { get; set; }
	public string Situation { get; set; }
	public string Label { get; set; }
	public bool IsSubtrack { get; set; }
	/// <summary>
	/// The initializer gives the same value a bool has by default, so removing it changes nothing.
	/// </summary>
	public bool IsFavourite { get; set; } = false;
	public int ReleaseType { get; set; }
	public int SubtrackIndex { get; set; }
	public string Artist { get; set; }
	public string Genre { get; set; }
	public int Rating { get; set; }
	public string Title { get; set; }
	public bool HasSubtracks { get; set; }
	public int AlbumId { get; set; }
	public int ArtistId { get; set; }
	public int SongOffset { get; set; }
	public int ParentCurrentTrack { get; set; }
}
