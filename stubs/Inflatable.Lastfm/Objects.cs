// Stand-in for Inflatable.Lastfm (IF.Lastfm.Core): the objects 039's LastFmScrobbler and the
// desktop's scrobbler create.
using System;

namespace IF.Lastfm.Core.Objects
{
    /// <summary>One play of a track.</summary>
    public class Scrobble
    {
        public Scrobble(string artist, string album, string track, DateTimeOffset timePlayed)
        {
            Track = track;
        }

        public string Track { get; }

        public TimeSpan? Duration { get; set; }
    }

    /// <summary>A signed-in user: name and session token.</summary>
    public class LastUserSession
    {
        public string Username { get; set; }

        public string Token { get; set; }
    }
}
