namespace BrateRix.Abstractions.Entities.Enums
{
    /// <summary>
    /// Keys for external id dictionaries such as PluginTrackPayload.ExternalIds. The explicit
    /// numbers should stay fixed, because renumbering changes what existing int values map to.
    /// </summary>
    public enum PluginExternalIds
    {
        /// <summary>
        /// The Album releated ID to MusicBrainz
        /// </summary>
        MusicBrainzAlbumId = 0,
        /// <summary>
        /// The acoust id. Should be discontinued sometime soon.
        /// </summary>
        AcoustId = 1,
        /// <summary>
        /// The artist id referring to MusicBrainz
        /// </summary>
        MusicBrainzArtistId = 2,
        /// <summary>
        /// PUID (don't know what this is)
        /// </summary>
        Puid = 3,
        /// <summary>
        /// MusicBrainz Track Id
        /// </summary>
        MusicBrainzTrackId = 4,
        /// <summary>
        /// Accurate Rip id or key.
        /// </summary>
        AccurateRipId = 5,
        /// <summary>
        /// Id releated to Discogs (Discogs.com)
        /// </summary>
        DiscogsArtistId = 6,
        /// <summary>
        /// Id releated to Discogs and Release (album) entity.
        /// </summary>
        DiscogsReleaseId = 7,
        /// <summary>
        /// Id releated to Disc Id in MusicBrainz
        /// </summary>
        MusicBrainzDiscId = 8,

        /// <summary>
        /// Discogs id for an artist on a track, apart from DiscogsArtistId.
        /// </summary>
        DiscogsArtistTrackId = 9,

        /// <summary>
        /// Discogs id for a track within a release, apart from DiscogsReleaseId.
        /// </summary>
        DiscogsReleaseTrackId = 10,

        /// <summary>
        /// Tells the ResolveMultipleArtist to force download artist information from online.
        /// </summary>
        DownloadedArtist = 11
    }
}
