// Stand-in for Inflatable.Lastfm (IF.Lastfm.Core): the Last.fm client as 039's LastFmScrobbler
// and the desktop's scrobbler and Last.fm options page use it. No network: every request answers with a response that reports it was not sent.
using System.Net.Http;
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
        public LastfmClient(string apiKey, string apiSecret, HttpClient httpClient = null)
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

        /// <summary>Would sign in with the user's name and password; not sent, so no session is made.</summary>
        public Task<LastResponse> GetSessionTokenAsync(string username, string password) => Task.FromResult(LastResponse.NotSent());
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
