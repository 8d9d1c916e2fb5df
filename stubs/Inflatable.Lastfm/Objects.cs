// Stand-in for Inflatable.Lastfm (IF.Lastfm.Core): the objects 039's LastFmScrobbler creates.
using System;

namespace IF.Lastfm.Core.Objects
{
    /// <summary>One play of a track.</summary>
    public class Scrobble
    {
        public Scrobble(string artist, string album, string track, DateTimeOffset timePlayed)
        {
        }
    }

    /// <summary>A signed-in user: name and session token.</summary>
    public class LastUserSession
    {
        public string Username { get; set; }

        public string Token { get; set; }
    }
}
