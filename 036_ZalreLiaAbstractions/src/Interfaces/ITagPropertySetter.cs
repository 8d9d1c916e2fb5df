/*
 * Format-independent write side of a tag, with one method per field, mirroring ITagPropertyGetter
 * so a value read there can be written here. Most fields take a string. Track and disc numbers,
 * ratings, dates, pictures, release type and quality take library types instead.
 */
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Abstractions.Interfaces
{
    /// <summary>
    /// Write access to the tag fields that every tag format offers.
    /// </summary>
    public interface ITagPropertySetter
    {
        void SetArtist(string artist);
        void SetTitle(string title);
        void SetAlbum(string album);
        void SetComment(string comment);
        /// <summary>
        /// Track and disc each take one ImTrackNumber, whereas the getter splits position and total
        /// into CurrentTrack/TotalTracks and CurrentCd/TotalCds.
        /// </summary>
        void SetTrack(ImTrackNumber track);
        void SetCD(ImTrackNumber cd);
        void SetGenre(string genre);
        void SetISRC(string isrc);
        /// <summary>
        /// Lyrics are one string for the whole text; the analysis queue's lyrics job passes its
        /// string value here unchanged.
        /// </summary>
        void SetLyrics(string lyrics);
        void SetSubtitle(string subtitle);
        void SetAlbumArtist(string albumArtist);
        void SetRemix(string remix);
        void SetArtistSortOrder(string artistSortOrder);
        void SetAlbumSortOrder(string albumSortOrder);
        void SetTitleSortOrder(string titleSortOrder);
        void SetBandOrchestra(string bandOrchestra);
        void SetBiography(string biography);
        /// <summary>
        /// Bpm and Tempo are set as text, so the number format is the caller's choice; the analysis
        /// queue passes rounded invariant digits.
        /// </summary>
        void SetBpm(string bpm);
        void SetComposer(string composer);
        void SetConductor(string conductor);
        void SetCopyright(string copyright);
        void SetEncodedBy(string encodedBy);
        void SetLyricist(string lyricist);
        void SetMood(string mood);
        void SetOriginalFilename(string originalFilename);
        void SetPreference(string preference);
        void SetPublisher(string publisher);
        void SetSituation(string situation);
        void SetStudio(string studio);
        void SetTempo(string tempo);
        void SetOriginalTitle(string originalTitle);
        void SetOriginalArtist(string originalArtist);
        void SetArtistUrl(string artistUrl);
        void SetAudioFileUrl(string audioFileUrl);
        void SetOriginalLyricist(string originalLyricist);
        void SetLanguage(string language);
        void SetPartOfSeries(string partOfSeries);
        void SetSubtracks(string subtracks);
        /// <summary>
        /// No setter matches the getter's single int Rating: ratings are written as the whole set
        /// of POPM frames, the same shape Ratings returns.
        /// </summary>
        void SetRating(IEnumerable<IId3V2POPMFrame> ratings);
        void SetObscure(int obscure);
        void SetReleaseType(ReleaseTypes releaseType);
        void SetQuality(TrackQuality quality);
        void SetAlbumSubtitle(string albumSubtitle);
        void SetMedia(string media);
        void SetSoftwareSettings(string softwareSettings);
        void SetAlbumArtistSortOrder(string albumArtistSortOrder);
        void SetCustomTagField1(string customTagField1);
        void SetCustomTagField2(string customTagField2);
        void SetCustomTagField3(string customTagField3);
        void SetCustomTagField4(string customTagField4);
        void SetCustomTagField5(string customTagField5);
        void SetCustomTagField6(string customTagField6);
        void SetCustomTagField7(string customTagField7);
        void SetCustomTagField8(string customTagField8);
        void SetCustomTagField9(string customTagField9);
        void SetCustomTagField10(string customTagField10);
        /// <summary>
        /// The key is plain text; the analysis queue passes its job's string value without changing
        /// it.
        /// </summary>
        void SetInitialKey(string initialKey);
        void SetAlbumversion(string albumversion);
        void SetContentGroupDescription(string contentGroupDescription);
        void SetCommercialUrl(string commercialUrl);
        void SetRadioStationUrl(string radioStationUrl);
        void SetPublisherUrl(string publisherUrl);
        void SetInvolvedPeoples(string involvedPeoples);
        void SetMusicianCreditsList(string musicianCreditsList);
        void SetOwner(string owner);
        void SetProducedNotice(string producedNotice);
        void SetCatalogNumber(string catalogNumber);
        void SetMultipleArtists(string multipleArtists);
        /// <summary>
        /// Dates take ImDate, the same type the getter's date properties return.
        /// </summary>
        void SetOriginalRecordingDate(ImDate originalRecordingDate);
        void SetRecordingDate(ImDate recordingDate);
        void SetTaggingTime(ImDate taggingTime);
        void SetReleaseDate(ImDate releaseDate);
        void SetPuid(string puid);
        void SetMusicBrainzArtistId(string musicBrainzArtistId);
        void SetMusicBrainzAlbumId(string musicBrainzAlbumId);
        void SetMusicBrainzRecordingId(string musicBrainzRecordingId);
        void SetAcoustIdFingerprint(string acoustIdFingerprint);
        void SetAcoustId(string acoustId);
        void SetAccurateRipId(string accurateRipId);
        /// <summary>
        /// Pictures are replaced by passing a whole list, the same shape the getter's Pictures
        /// returns.
        /// </summary>
        void SetPictures(List<ImPictureFrame> pictures);
    }
}
