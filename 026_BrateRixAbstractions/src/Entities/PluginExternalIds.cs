/*
 * Lists kinds of external music-service identifiers, such as MusicBrainz, Discogs and AccurateRip
 * IDs.
 */
namespace BrateRix.Abstractions.Entities
{
    /// <summary>
    /// Members get implicit values from zero in declared order, so reordering or inserting members
    /// changes their numbers.
    /// </summary>
    public enum PluginExternalIds
    {
        MusicBrainzAlbumId,
        AcoustId,
        MusicBrainzArtistId,
        Puid,
        MusicBrainzTrackId,
        AccurateRipId,
        DiscogsArtistId,
        DiscogsReleaseId,
        MusicBrainzDiscId
    }
}
