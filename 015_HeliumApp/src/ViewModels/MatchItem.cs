using Helium.App.Types;

namespace Helium.App.ViewModels;

/// <summary>One Spotify track of the import and the library track matched to it (null: none).</summary>
public class MatchItem
{
    public SpotifyTrack SourceTrack { get; set; }
    public SpotifyTrack MatchTrack { get; set; }
}
