namespace Helium.App.Classes;

/// <summary>
/// What the player does when another track is asked for while a file with subtracks is loaded.
/// </summary>
public enum SubtrackChangeResult
{
	/// <summary>Another file: load it as usual.</summary>
	LoadNewFile,

	/// <summary>A subtrack of the loaded file: seek to its offset in the playing stream.</summary>
	SeekWithinFile
}
