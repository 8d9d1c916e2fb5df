/*
 * Holds the fixed strings a Discogs client works from: composite format templates for search and
 * resource requests against the Discogs API, a user agent string, OAuth credentials and endpoints,
 * and the values that tell primary from secondary and artist from release. Callers fill each {0}
 * and {1} with string.Format.
 */
namespace DiscogsPlugin
{
    public static class DiscogsConstants
    {
        /// <summary>
        /// string.Format inserts arguments verbatim, so callers must URL-encode artist and title
        /// first, or an ampersand or space would break the query string.
        /// </summary>
        public const string DISCOGS_SEARCH_ALBUMS_URL = "https://api.discogs.com/database/search?type=release&artist={0}&release_title={1}";
        public const string DISCOGS_SEARCH_ARTISTS_URL = "https://api.discogs.com/database/search?type=artist&q={0}";
        public const string DISCOGS_SEARCH_BARCODE_URL = "https://api.discogs.com/database/search?type=barcode&q={0}";
        public const string DISCOGS_SEARCH_CATNO_URL = "https://api.discogs.com/database/search?type=catno&q={0}";
        public const string DISCOGS_SEARCH_TRACKS_URL_BY_REL = "https://api.discogs.com/database/search?type=release&artist={0}&title={1}";
        /// <summary>
        /// The plus sign between {0} and {1} reads as a space in a query string, so both values
        /// become one free-text query rather than separate fields.
        /// </summary>
        public const string DISCOGS_SEARCH_TRACKS_URL_INEXACT = "https://api.discogs.com/database/search?q={0}+{1}";
        public const string DISCOGS_SEARCH_TRACKS_URL = "https://api.discogs.com/database/search?title={0}-{1}&type=release";
        public const string DISCOGS_SEARCH_LABELS_URL = "https://api.discogs.com/database/search?type=label&q={0}";
        /// <summary>
        /// {0} here is an id placed in the path, not a query parameter.
        /// </summary>
        public const string DISCOGS_RELEASE_URL = "https://api.discogs.com/releases/{0}";
        public const string DISCOGS_LABEL_URL = "https://api.discogs.com/labels/{0}";
        /// <summary>
        /// Discogs expects requests to carry a User-Agent header naming the client.
        /// </summary>
        public const string USER_AGENT = "HeliumMusicManager/11";
        public const string OAUTH_CONSUMER_KEY = "YOUR_CONSUMER_KEY";
        public const string OAUTH_CONSUMER_SECRET = "YOUR_CONSUMER_SECRET";
        public const string OAUTH_ACCESS_TOKEN = "YOUR_ACCESS_TOKEN";
        public const string OAUTH_ACCESS_TOKEN_SECRET = "YOUR_ACCESS_TOKEN_SECRET";
        /// <summary>
        /// The OAuth endpoints use https, as do the search and resource templates.
        /// </summary>
        public const string OAUTH_REQUEST_TOKEN_URL = "https://api.discogs.com/oauth/request_token";
        public const string OAUTH_AUTHORIZE_URL = "https://api.discogs.com/oauth/authorize";
        public const string OAUTH_ACCESS_TOKEN_URL = "https://api.discogs.com/oauth/access_token";
        public const string OAUTH_IDENTITY_URL = "https://api.discogs.com/oauth/identity";
        public const string API_KEY = "YOUR_API_KEY";
        public const string DISCOGS_PRIMARY = "primary";
        public const string DISCOGS_SECONDARY = "secondary";
        public const string DISCOGS_RELEASE_ARTIST = "artist";
        public const string DISCOGS_RELEASE_ALBUM = "release";
    }
}
