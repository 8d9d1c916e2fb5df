// Stand-in for Inflatable.Lastfm (IF.Lastfm.Core): the Last.fm client as 039's LastFmScrobbler
// uses it. No network: every request answers with a response that reports it was not sent.
using System.Threading.Tasks;
using IF.Lastfm.Core.Objects;

namespace IF.Lastfm.Core.Api
{
    /// <summary>The outcome of a request.</summary>
    public enum LastResponseStatus
    {
        Unknown,
        Successful,
        RequestFailed
    }

    /// <summary>A Last.fm answer: its status and whether it succeeded.</summary>
    public class LastResponse
    {
        public LastResponseStatus Status { get; set; }

        public bool Success => Status == LastResponseStatus.Successful;

        internal static LastResponse NotSent() => new LastResponse { Status = LastResponseStatus.RequestFailed };
    }

    /// <summary>The client, built from an API key and secret.</summary>
    public class LastfmClient
    {
        public LastfmClient(string apiKey, string apiSecret)
        {
            Auth = new LastAuth();
            Track = new TrackApi();
            Scrobbler = new Scrobbler();
        }

        public LastAuth Auth { get; }

        public TrackApi Track { get; }

        public Scrobbler Scrobbler { get; }
    }

    /// <summary>The user session the client acts for.</summary>
    public class LastAuth
    {
        public LastUserSession UserSession { get; private set; }

        public bool Authenticated => UserSession != null;

        public bool LoadSession(LastUserSession session)
        {
            UserSession = session;
            return true;
        }
    }

    public class TrackApi
    {
        public Task<LastResponse> UpdateNowPlayingAsync(Scrobble scrobble) => Task.FromResult(LastResponse.NotSent());
    }

    public class Scrobbler
    {
        public Task<LastResponse> ScrobbleAsync(Scrobble scrobble) => Task.FromResult(LastResponse.NotSent());
    }
}
