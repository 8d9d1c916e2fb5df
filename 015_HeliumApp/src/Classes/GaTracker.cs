/*
 * Reports screen views and events to two services at once: each call submits the screen's name as
 * feature usage to the default Exceptionless client, then sends it through a Garlic analytics
 * session. One tracker is created lazily through Instance and holds a single AnalyticsSession
 * built from the fixed domain and code, so all hits share that session. Both hit methods first
 * turn the GaScreenNames value into its fixed string and use that string for the feature name, the
 * page path and the page title.
 */
using Exceptionless;
using Garlic;

namespace Helium.App.Classes
{
    public class GaTracker
    {
        const string domain = "http://www.musicapp.example";
        const string gaCode = "UA-XXXXXXX-X";
        /// <summary>
        /// Created once in the private constructor and reused for every page view and event
        /// request.
        /// </summary>
        AnalyticsSession session;
        private static GaTracker instance;

        /// <summary>
        /// Maps each screen to the fixed string used as feature name, page path and title; the
        /// strings are what the services receive, so changing one splits that screen's history
        /// under two names.
        /// </summary>
        private string getScreenName(GaScreenNames screen)
        {
            switch (screen)
            {
                case GaScreenNames.Albums:
                    return "ALBUMS";

                case GaScreenNames.AlbumDetails:
                    return "ALBUM_DETAILS";

                case GaScreenNames.Artists:
                    return "ARTISTS";

                case GaScreenNames.ArtistDetails:
                    return "ARTIST_DETAILS";

                case GaScreenNames.Labels:
                    return "LABELS";

                case GaScreenNames.LabelDetails:
                    return "LABEL_DETAILS";

                case GaScreenNames.Tracks:
                    return "TRACKS";

                case GaScreenNames.PlayQueue:
                    return "PLAY_QUEUE";

                case GaScreenNames.SimilarArtists:
                    return "SIMILAR_ARTISTS";

                case GaScreenNames.FileProperties:
                    return "FILE_PROPERTIES";

                case GaScreenNames.AddFiles:
                    return "ADD_FILES";

                case GaScreenNames.UpdateLibrary:
                    return "UPDATE_LIBRARY";

                case GaScreenNames.ImportHelium11Database:
                    return "IMPORT_HELIUM_11_DATABASE";

                case GaScreenNames.AdvancedTagEditor:
                    return "ADVANCED_TAG_EDITOR";

                case GaScreenNames.Playlists:
                    return "PLAYLISTS";

                case GaScreenNames.Statistics:
                    return "STATISTICS";

                case GaScreenNames.PlayedThisDay:
                    return "PLAYED_THIS_DAY";

                case GaScreenNames.SimilarAlbums:
                    return "SIMILAR_ALBUMS";

                case GaScreenNames.MusicExplorer:
                    return "MUSIC EXPLORER";

                case GaScreenNames.TrackDetails:
					return "TRACK_DETAILS";

                case GaScreenNames.Genres:
                    return "GENRES";

                case GaScreenNames.Years:
                    return "YEARS";

                case GaScreenNames.TopStatistics:
                    return "TOPSTATISTICS";

				case GaScreenNames.TagEditor:
					return "TAGEDITOR";

				case GaScreenNames.MyComputer:
					return "MYCOMPUTER";

                // Unmapped screens yield an empty name, so the hit still goes out with an empty
                // feature name and the page path "/".
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Private so that the only way to get a tracker is through Instance.
        /// </summary>
        private GaTracker()
        {
            this.session = new AnalyticsSession(domain, gaCode);
        }

        /// <summary>
        /// Builds the tracker on first read and returns that same object on every later read.
        /// </summary>
        public static GaTracker Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GaTracker();
                }
                return instance;
            }
        }

        /// <summary>
        /// For GaScreenNames.Albums this submits feature "ALBUMS" and sends a page view with path
        /// "/ALBUMS" and title "ALBUMS".
        /// </summary>
        public void ScreenHit(GaScreenNames screenName)
        {
            ExceptionlessClient.Default.SubmitFeatureUsage(getScreenName(screenName));
            IAnalyticsPageViewRequest x = session.CreatePageViewRequest("/" + getScreenName(screenName), getScreenName(screenName));
            x.Send();
        }

        /// <summary>
        /// Builds the same page view request as ScreenHit, but calls SendEvent on it, so the event
        /// is tied to that screen's path and title; value is passed on as a string.
        /// </summary>
        public void EventHit(GaScreenNames screenName, string category, string action, string label, string value)
        {
            ExceptionlessClient.Default.SubmitFeatureUsage(getScreenName(screenName));
            IAnalyticsPageViewRequest x = session.CreatePageViewRequest("/" + getScreenName(screenName), getScreenName(screenName));
            x.SendEvent(category, action, label, value);
        }
    }
}
