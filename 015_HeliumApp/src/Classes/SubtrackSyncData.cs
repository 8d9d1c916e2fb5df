namespace Helium.App.Classes;

/// <summary>
/// Where a subtrack lies in its parent file, in seconds from the file's start: the player seeks to StartOffset
/// and sets its end sync at EndOffset (0: the file's end).
/// </summary>
public class SubtrackSyncData
{
	public int TrackNumber { get; init; }

	public int StartOffset { get; init; }

	public int EndOffset { get; init; }
}
