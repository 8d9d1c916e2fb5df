// Stand-in for Inflatable.Lastfm (IF.Lastfm.Core): the objects 039's LastFmScrobbler creates.
using System;

namespace IF.Lastfm.Core.Objects
{
    /// <summary>One play of a track.</summary>
    public class Scrobble
    {
        public Scrobble(string artist, string album, string track, DateTimeOffset timePlayed)
        {
            Artist = artist;
            Album = album;
            Track = track;
            TimePlayed = timePlayed;
        }

        public string Artist { get; }

        public string Album { get; }

        public string Track { get; }

        public DateTimeOffset TimePlayed { get; }
    }

    /// <summary>A signed-in user: name and session token.</summary>
    public class LastUserSession
    {
        public string Username { get; set; }

        public string Token { get; set; }
    }
}
