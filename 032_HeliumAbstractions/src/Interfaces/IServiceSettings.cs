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
        void SaveSettings();
    }
}
