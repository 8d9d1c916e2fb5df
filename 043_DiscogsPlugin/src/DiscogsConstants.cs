/*
 * Holds the fixed strings the plugin uses to reach the Discogs web API: search, release and label
 * URL templates, OAuth endpoints and credentials, the user agent sent with requests, and the type
 * names found in responses.
 */
namespace DiscogsPlugin
{
    public static class DiscogsConstants
    {
        /// <summary>
        /// The {0} and {1} markers are positional slots for string.Format, and the templates escape
        /// nothing, so values must already be safe to place in a query string.
        /// </summary>
        public const string DISCOGS_SEARCH_ALBUMS_URL = "https://api.discogs.com/database/search?type=release&artist={0}&release_title={1}";
        public const string DISCOGS_SEARCH_ARTISTS_URL = "https://api.discogs.com/database/search?type=artist&q={0}";
        public const string DISCOGS_SEARCH_TRACKS_URL_BY_REL = "https://api.discogs.com/database/search?type=release&artist={0}&title={1}";
        /// <summary>
        /// The plus sign between the two slots reads as a space in a query string, so both values
        /// end up in one free-text search.
        /// </summary>
        public const string DISCOGS_SEARCH_TRACKS_URL_INEXACT = "https://api.discogs.com/database/search?q={0}+{1}";
        public const string DISCOGS_SEARCH_TRACKS_URL = "https://api.discogs.com/database/search?title={0}-{1}&type=release";
        public const string DISCOGS_SEARCH_LABELS_URL = "https://api.discogs.com/database/search?type=label&q={0}";
        public const string DISCOGS_RELEASE_URL = "https://api.discogs.com/releases/{0}";
        public const string DISCOGS_LABEL_URL = "https://api.discogs.com/labels/{0}";
        public const string USER_AGENT = "HeliumMusicManager/11 +http://www.tagging-app.example";
        public const string OAUTH_CONSUMER_KEY = "<OAUTH_CONSUMER_KEY>";
        public const string OAUTH_CONSUMER_SECRET = "<OAUTH_CONSUMER_SECRET>";
        public const string OAUTH_ACCESS_TOKEN = "<OAUTH_ACCESS_TOKEN>";
        public const string OAUTH_ACCESS_TOKEN_SECRET = "<OAUTH_ACCESS_TOKEN_SECRET>";
        public const string OAUTH_REQUEST_TOKEN_URL = "https://api.discogs.com/oauth/request_token";
        public const string OAUTH_AUTHORIZE_URL = "https://api.discogs.com/oauth/authorize";
        public const string OAUTH_ACCESS_TOKEN_URL = "https://api.discogs.com/oauth/access_token";
        public const string OAUTH_IDENTITY_URL = "https://api.discogs.com/oauth/identity";
        public const string API_KEY = "<API_KEY>";
        /// <summary>
        /// These are image type values as the API reports them; TrackService lowercases the type
        /// before comparing it with "primary", so response casing does not matter.
        /// </summary>
        public const string DISCOGS_PRIMARY = "primary";
        public const string DISCOGS_SECONDARY = "secondary";
        public const string DISCOGS_RELEASE_ARTIST = "artist";
        public const string DISCOGS_RELEASE_ALBUM = "release";
    }
}
