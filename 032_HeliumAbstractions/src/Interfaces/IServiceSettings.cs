namespace Helium.Abstractions.Interfaces
{
    public interface IServiceSettings
    {
        /// <summary>
        /// Last.fm session and user are only relevant when UseLastFm is set.
        /// </summary>
        bool UseLastFm { get; set; }
        string LastFmSession { get; set; }
        string LastFmUser { get; set; }
        /// <summary>
        /// The Last.fm API account (key and secret) the desktop signs its calls with.
        /// </summary>
        string LastFmApiKey { get; set; }
        string LastFmApiSecret { get; set; }
        /// <summary>
        /// ListenBrainz token and the user name it was validated for; only relevant when UseListenBrainz is set.
        /// </summary>
        bool UseListenBrainz { get; set; }
        string ListenBrainzToken { get; set; }
        string ListenBrainzUser { get; set; }
        /// <summary>
        /// Reads the settings again (after the active user has changed).
        /// </summary>
        void LoadSettings();
        void SaveSettings();
        /// <summary>
        /// Signs the user out of the service: its login is emptied, turned off and saved.
        /// </summary>
        void ClearLastFm();
        void ClearListenBrainz();
    }
}
