namespace Helium.Downloading.Discogs;

/// <summary>
/// A release credit kept for a track: the role to show, the name and the Discogs artist id.
/// </summary>
public class ExtraArtist
{
    public ExtraArtist(string role, string name, string discogsId)
    {
        Role = role;
        Name = name;
        DiscogsId = discogsId;
    }

    public string Role { get; }
    public string Name { get; }
    public string DiscogsId { get; }
}
