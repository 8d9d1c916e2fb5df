/*
 * Format-independent read side of a tag. Text fields come back as strings and counts and ratings
 * as ints. Dates, pictures, release type and quality come back as library types, so callers need
 * not know the tag format underneath. ITagPropertySetter is the matching write side.
 */
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Interfaces
{
    /// <summary>
    /// Read access to the tag fields that every tag format offers.
    /// </summary>
    public interface ITagPropertyGetter
    {
        string Artist { get; }
        string Title { get; }
        string Album { get; }
        string Comment { get; }
        /// <summary>
        /// Track and disc positions and their totals are separate ints here, while the setter
        /// writes each pair as one ImTrackNumber.
        /// </summary>
        int CurrentTrack { get; }
        string Genre { get; }
        string ISRC { get; }
        string Lyrics { get; }
        string Subtitle { get; }
        string AlbumArtist { get; }
        string Remix { get; }
        string ArtistSortOrder { get; }
        string AlbumSortOrder { get; }
        string TitleSortOrder { get; }
        string BandOrchestra { get; }
        string Biography { get; }
        /// <summary>
        /// Bpm is text rather than a number, so callers parse it themselves; the analysis job queue
        /// writes it as whole-number invariant digits.
        /// </summary>
        string Bpm { get; }
        string Composer { get; }
        string Conductor { get; }
        string Copyright { get; }
        string EncodedBy { get; }
        string Lyricist { get; }
        string Mood { get; }
        string OriginalFilename { get; }
        string Preference { get; }
        string Publisher { get; }
        string Situation { get; }
        string Studio { get; }
        string Tempo { get; }
        string OriginalTitle { get; }
        string OriginalArtist { get; }
        string ArtistUrl { get; }
        string AudioFileUrl { get; }
        string OriginalLyricist { get; }
        string Language { get; }
        string PartOfSeries { get; }
        string Subtracks { get; }
        int TotalTracks { get; }
        int CurrentCd { get; }
        int TotalCds { get; }
        /// <summary>
        /// Rating is a single int, while Ratings exposes every popularimeter (POPM) frame as ID3v2
        /// defines them, each carrying its own email, rating and play counter.
        /// </summary>
        int Rating { get; }
        IEnumerable<IId3V2POPMFrame> Ratings { get; }
        int Obscure { get; }
        string AlbumSubtitle { get; }
        string Media { get; }
        string SoftwareSettings { get; }
        string AlbumArtistSortOrder { get; }
        string CustomTagField1 { get; }
        string CustomTagField2 { get; }
        string CustomTagField3 { get; }
        string CustomTagField4 { get; }
        string CustomTagField5 { get; }
        string CustomTagField6 { get; }
        string CustomTagField7 { get; }
        string CustomTagField8 { get; }
        string CustomTagField9 { get; }
        string CustomTagField10 { get; }
        /// <summary>
        /// InitialKey holds the key text that the analysis job queue writes through SetInitialKey.
        /// </summary>
        string InitialKey { get; }
        string Albumversion { get; }
        string ContentGroupDescription { get; }
        string CommercialUrl { get; }
        string RadioStationUrl { get; }
        string PublisherUrl { get; }
        string InvolvedPeoples { get; }
        string MusicianCreditsList { get; }
        string Owner { get; }
        string ProducedNotice { get; }
        string CatalogNumber { get; }
        string MultipleArtists { get; }
        string Puid { get; }
        string MusicBrainzArtistId { get; }
        string MusicBrainzAlbumId { get; }
        string MusicBrainzRecordingId { get; }
        string AcoustIdFingerprint { get; }
        string AcoustId { get; }
        string AccurateRipId { get; }
        ReleaseTypes ReleaseType { get; }
        TrackQuality Quality { get; }
        /// <summary>
        /// Pictures and the four dates return library types that the setter accepts unchanged, so a
        /// value read here can be passed straight to SetPictures or the matching date setter.
        /// </summary>
        List<ImPictureFrame> Pictures { get; }
        ImDate OriginalRecordingDate { get; }
        ImDate RecordingDate { get; }
        ImDate TaggingTime { get; }
        ImDate ReleaseDate { get; }
    }
}
