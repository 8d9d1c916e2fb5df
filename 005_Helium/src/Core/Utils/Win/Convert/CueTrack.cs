namespace Helium.Core.Utils.Win.Convert;

/// <summary>
/// Cue track record.
/// </summary>
/// <param name="Title"><see cref="string"/> that represents the title.</param>
/// <param name="Artist"><see cref="string"/> that represents the artist.</param>
/// <param name="SongOffset"><see cref="int"/> that represents the offset.</param>
/// <param name="Frames"><see cref="int"/> that represents total frames.</param>
public record CueTrack(string Title, string Artist, int SongOffset, int Frames);
