using System.Collections.Generic;

namespace Helium.App.Types;

/// <summary>
/// A track in the Spotify import: a playlist track (Id = its position) or a library candidate (Id = its detail
/// id), with its length in seconds, its length difference to the source (Diff) and its match score.
/// </summary>
public class SpotifyTrack
{
    public SpotifyTrack(string artist, string title, int duration, int id, List<string>? artists, int diff, int score)
    {
        Artist = artist;
        Title = title;
        Duration = duration;
        Id = id;
        Artists = artists;
        Diff = diff;
        Score = score;
    }

    public string Artist { get; }
    public string Title { get; }
    public int Duration { get; }
    public int Id { get; }
    public List<string>? Artists { get; }
    public int Diff { get; }
    public int Score { get; }
}

/// <summary>
/// One row of the import lists; an unmatched row has Id -1 and Match false.
/// </summary>
public class SpotifyDisplayTrack
{
    public string Artist { get; set; }
    public string Title { get; set; }
    public int Duration { get; set; }
    public int Id { get; set; }
    public int Diff { get; set; }
    public int Index { get; set; }
    public int Score { get; set; }
    public bool Match { get; set; }
}

/// <summary>
/// One row of the export lists: a library track or the Spotify track found for it (Id = Spotify id).
/// </summary>
public class SpotifyMatch
{
    public string Album { get; set; }
    public string Artist { get; set; }
    public string Title { get; set; }
    public int Duration { get; set; }
    public string Id { get; set; }
    public int Index { get; set; }
    public bool Partial { get; set; }
    public bool HasMatch { get; set; }
}

/// <summary>
/// A playlist of the signed-in Spotify user.
/// </summary>
public class SpotifyPlaylist
{
    public SpotifyPlaylist(string name, string id)
    {
        Name = name;
        Id = id;
    }

    public string Name { get; }
    public string Id { get; }
}

/// <summary>
/// One result of a Spotify track search.
/// </summary>
public class SpotifySearchMatch
{
    public string Id { get; set; }
    public string Artist { get; set; }
    public string Title { get; set; }
    public int Duration { get; set; }
    public string Album { get; set; }
}
