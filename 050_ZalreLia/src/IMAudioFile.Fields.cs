/*
 * Exposes each tag field of the audio file as a getter and a setter. Getters pass a lambda that
 * selects one property from a tag to the helpers Text, Number, NumberEx and Date, which choose the
 * tag the lambda runs on; Ratings and Pictures take other routes, through PrimaryGetter and
 * PictureList. Every setter calls EnsureCache and then the matching setter on Id3V2Tag, so edits
 * land in that one tag whatever the file's format. New setters keep the same order, EnsureCache
 * first.
 */
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia
{
    /// <summary>
    /// The tag fields: read from the tag that rules for the file's format (see IMTagFieldHelper),
    /// or from the ID3v2 cache once edits have started; written to the ID3v2 cache.
    /// </summary>
    public partial class IMAudioFile
    {
        /// <summary>
        /// The lambda names only the property; which tag it is evaluated against is left to Text,
        /// so adding a field needs the property on the tag interface and one line here.
        /// </summary>
        public string Artist => Text(t => t.Artist);
        public string Title => Text(t => t.Title);
        public string Album => Text(t => t.Album);
        public string Comment => Text(t => t.Comment);
        /// <summary>
        /// Whole-number fields go through Number; CurrentTrack and TotalTracks are read separately
        /// even though SetTrack writes them together.
        /// </summary>
        public int CurrentTrack => Number(t => t.CurrentTrack);
        public string Genre => Text(t => t.Genre);
        public string ISRC => Text(t => t.ISRC);
        public string Lyrics => Text(t => t.Lyrics);
        public string Subtitle => Text(t => t.Subtitle);
        public string AlbumArtist => Text(t => t.AlbumArtist);
        public string Remix => Text(t => t.Remix);
        public string ArtistSortOrder => Text(t => t.ArtistSortOrder);
        public string AlbumSortOrder => Text(t => t.AlbumSortOrder);
        public string TitleSortOrder => Text(t => t.TitleSortOrder);
        public string BandOrchestra => Text(t => t.BandOrchestra);
        public string Biography => Text(t => t.Biography);
        public string Bpm => Text(t => t.Bpm);
        public string Composer => Text(t => t.Composer);
        public string Conductor => Text(t => t.Conductor);
        public string Copyright => Text(t => t.Copyright);
        public string EncodedBy => Text(t => t.EncodedBy);
        public string Lyricist => Text(t => t.Lyricist);
        public string Mood => Text(t => t.Mood);
        public string OriginalFilename => Text(t => t.OriginalFilename);
        public string Preference => Text(t => t.Preference);
        public string Publisher => Text(t => t.Publisher);
        public string Situation => Text(t => t.Situation);
        public string Studio => Text(t => t.Studio);
        public string Tempo => Text(t => t.Tempo);
        public string OriginalTitle => Text(t => t.OriginalTitle);
        public string OriginalArtist => Text(t => t.OriginalArtist);
        public string ArtistUrl => Text(t => t.ArtistUrl);
        public string AudioFileUrl => Text(t => t.AudioFileUrl);
        public string OriginalLyricist => Text(t => t.OriginalLyricist);
        public string Language => Text(t => t.Language);
        public string PartOfSeries => Text(t => t.PartOfSeries);
        public string Subtracks => Text(t => t.Subtracks);
        /// <summary>
        /// TotalTracks, CurrentCd and TotalCds share the Number path with CurrentTrack, each read
        /// as its own int.
        /// </summary>
        public int TotalTracks => Number(t => t.TotalTracks);
        public int CurrentCd => Number(t => t.CurrentCd);
        public int TotalCds => Number(t => t.TotalCds);
        /// <summary>
        /// Rating is a single int read through Number, while Ratings on the next line returns the
        /// collection form.
        /// </summary>
        public int Rating => Number(t => t.Rating);
        /// <summary>
        /// Read directly from PrimaryGetter, not through the Text or Number helpers, so it follows
        /// whatever PrimaryGetter returns rather than the choice those helpers make.
        /// </summary>
        public IEnumerable<IId3V2POPMFrame> Ratings => PrimaryGetter.Ratings;
        /// <summary>
        /// Uses NumberEx, the helper ReleaseType and Quality also use, not Number like the other
        /// ints.
        /// </summary>
        public int Obscure => NumberEx(t => t.Obscure);
        public string AlbumSubtitle => Text(t => t.AlbumSubtitle);
        public string Media => Text(t => t.Media);
        public string SoftwareSettings => Text(t => t.SoftwareSettings);
        public string AlbumArtistSortOrder => Text(t => t.AlbumArtistSortOrder);
        public string CustomTagField1 => Text(t => t.CustomTagField1);
        public string CustomTagField2 => Text(t => t.CustomTagField2);
        public string CustomTagField3 => Text(t => t.CustomTagField3);
        public string CustomTagField4 => Text(t => t.CustomTagField4);
        public string CustomTagField5 => Text(t => t.CustomTagField5);
        public string CustomTagField6 => Text(t => t.CustomTagField6);
        public string CustomTagField7 => Text(t => t.CustomTagField7);
        public string CustomTagField8 => Text(t => t.CustomTagField8);
        public string CustomTagField9 => Text(t => t.CustomTagField9);
        public string CustomTagField10 => Text(t => t.CustomTagField10);
        public string InitialKey => Text(t => t.InitialKey);
        public string Albumversion => Text(t => t.Albumversion);
        public string ContentGroupDescription => Text(t => t.ContentGroupDescription);
        public string CommercialUrl => Text(t => t.CommercialUrl);
        public string RadioStationUrl => Text(t => t.RadioStationUrl);
        public string PublisherUrl => Text(t => t.PublisherUrl);
        public string InvolvedPeoples => Text(t => t.InvolvedPeoples);
        public string MusicianCreditsList => Text(t => t.MusicianCreditsList);
        public string Owner => Text(t => t.Owner);
        public string ProducedNotice => Text(t => t.ProducedNotice);
        public string CatalogNumber => Text(t => t.CatalogNumber);
        public string MultipleArtists => Text(t => t.MultipleArtists);
        public string Puid => Text(t => t.Puid);
        public string MusicBrainzArtistId => Text(t => t.MusicBrainzArtistId);
        public string MusicBrainzAlbumId => Text(t => t.MusicBrainzAlbumId);
        public string MusicBrainzRecordingId => Text(t => t.MusicBrainzRecordingId);
        public string AcoustIdFingerprint => Text(t => t.AcoustIdFingerprint);
        public string AcoustId => Text(t => t.AcoustId);
        public string AccurateRipId => Text(t => t.AccurateRipId);
        /// <summary>
        /// Math.Max turns any negative result into 0, so -1 from NumberEx gives (ReleaseTypes)0.
        /// Values of zero or more are cast unchecked: 3 gives (ReleaseTypes)3 whether or not that
        /// value has a name.
        /// </summary>
        public ReleaseTypes ReleaseType => (ReleaseTypes)Math.Max(0, NumberEx(t => (int)t.ReleaseType));
        /// <summary>
        /// Same clamp as ReleaseType: a negative quality reads as (TrackQuality)0.
        /// </summary>
        public TrackQuality Quality => (TrackQuality)Math.Max(0, NumberEx(t => (int)t.Quality));
        /// <summary>
        /// Built by PictureList on each read, a method call rather than a lambda passed to a
        /// helper.
        /// </summary>
        public List<ImPictureFrame> Pictures => PictureList();
        /// <summary>
        /// The four date fields use Date, the helper for ImDate values, so they are not parsed from
        /// text here.
        /// </summary>
        public ImDate OriginalRecordingDate => Date(t => t.OriginalRecordingDate);
        public ImDate RecordingDate => Date(t => t.RecordingDate);
        public ImDate TaggingTime => Date(t => t.TaggingTime);
        public ImDate ReleaseDate => Date(t => t.ReleaseDate);

        /// <summary>
        /// EnsureCache runs before every write, so Id3V2Tag is prepared before the value is stored;
        /// a setter that skipped it would write into a tag that had not been readied.
        /// </summary>
        public void SetArtist(string artist)
        {
            EnsureCache();
            Id3V2Tag.SetArtist(artist);
        }

        public void SetTitle(string title)
        {
            EnsureCache();
            Id3V2Tag.SetTitle(title);
        }

        public void SetAlbum(string album)
        {
            EnsureCache();
            Id3V2Tag.SetAlbum(album);
        }

        public void SetComment(string comment)
        {
            EnsureCache();
            Id3V2Tag.SetComment(comment);
        }

        /// <summary>
        /// Takes the track number and total as one ImTrackNumber, while reading back uses
        /// CurrentTrack and TotalTracks.
        /// </summary>
        public void SetTrack(ImTrackNumber track)
        {
            EnsureCache();
            Id3V2Tag.SetTrack(track);
        }

        /// <summary>
        /// Like SetTrack, one ImTrackNumber in; CurrentCd and TotalCds read it back as two ints.
        /// </summary>
        public void SetCD(ImTrackNumber cd)
        {
            EnsureCache();
            Id3V2Tag.SetCD(cd);
        }

        public void SetGenre(string genre)
        {
            EnsureCache();
            Id3V2Tag.SetGenre(genre);
        }

        public void SetISRC(string isrc)
        {
            EnsureCache();
            Id3V2Tag.SetISRC(isrc);
        }

        public void SetLyrics(string lyrics)
        {
            EnsureCache();
            Id3V2Tag.SetLyrics(lyrics);
        }

        public void SetSubtitle(string subtitle)
        {
            EnsureCache();
            Id3V2Tag.SetSubtitle(subtitle);
        }

        public void SetAlbumArtist(string albumArtist)
        {
            EnsureCache();
            Id3V2Tag.SetAlbumArtist(albumArtist);
        }

        public void SetRemix(string remix)
        {
            EnsureCache();
            Id3V2Tag.SetRemix(remix);
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            EnsureCache();
            Id3V2Tag.SetArtistSortOrder(artistSortOrder);
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            EnsureCache();
            Id3V2Tag.SetAlbumSortOrder(albumSortOrder);
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            EnsureCache();
            Id3V2Tag.SetTitleSortOrder(titleSortOrder);
        }

        public void SetBandOrchestra(string bandOrchestra)
        {
            EnsureCache();
            Id3V2Tag.SetBandOrchestra(bandOrchestra);
        }

        public void SetBiography(string biography)
        {
            EnsureCache();
            Id3V2Tag.SetBiography(biography);
        }

        /// <summary>
        /// Bpm is a string on both sides, so the value is passed on without any numeric check here.
        /// </summary>
        public void SetBpm(string bpm)
        {
            EnsureCache();
            Id3V2Tag.SetBpm(bpm);
        }

        public void SetComposer(string composer)
        {
            EnsureCache();
            Id3V2Tag.SetComposer(composer);
        }

        public void SetConductor(string conductor)
        {
            EnsureCache();
            Id3V2Tag.SetConductor(conductor);
        }

        public void SetCopyright(string copyright)
        {
            EnsureCache();
            Id3V2Tag.SetCopyright(copyright);
        }

        public void SetEncodedBy(string encodedBy)
        {
            EnsureCache();
            Id3V2Tag.SetEncodedBy(encodedBy);
        }

        public void SetLyricist(string lyricist)
        {
            EnsureCache();
            Id3V2Tag.SetLyricist(lyricist);
        }

        public void SetMood(string mood)
        {
            EnsureCache();
            Id3V2Tag.SetMood(mood);
        }

        public void SetOriginalFilename(string originalFilename)
        {
            EnsureCache();
            Id3V2Tag.SetOriginalFilename(originalFilename);
        }

        public void SetPreference(string preference)
        {
            EnsureCache();
            Id3V2Tag.SetPreference(preference);
        }

        public void SetPublisher(string publisher)
        {
            EnsureCache();
            Id3V2Tag.SetPublisher(publisher);
        }

        public void SetSituation(string situation)
        {
            EnsureCache();
            Id3V2Tag.SetSituation(situation);
        }

        public void SetStudio(string studio)
        {
            EnsureCache();
            Id3V2Tag.SetStudio(studio);
        }

        public void SetTempo(string tempo)
        {
            EnsureCache();
            Id3V2Tag.SetTempo(tempo);
        }

        public void SetOriginalTitle(string originalTitle)
        {
            EnsureCache();
            Id3V2Tag.SetOriginalTitle(originalTitle);
        }

        public void SetOriginalArtist(string originalArtist)
        {
            EnsureCache();
            Id3V2Tag.SetOriginalArtist(originalArtist);
        }

        public void SetArtistUrl(string artistUrl)
        {
            EnsureCache();
            Id3V2Tag.SetArtistUrl(artistUrl);
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            EnsureCache();
            Id3V2Tag.SetAudioFileUrl(audioFileUrl);
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            EnsureCache();
            Id3V2Tag.SetOriginalLyricist(originalLyricist);
        }

        public void SetLanguage(string language)
        {
            EnsureCache();
            Id3V2Tag.SetLanguage(language);
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            EnsureCache();
            Id3V2Tag.SetPartOfSeries(partOfSeries);
        }

        public void SetSubtracks(string subtracks)
        {
            EnsureCache();
            Id3V2Tag.SetSubtracks(subtracks);
        }

        /// <summary>
        /// The collection is passed on as given; reading back through Ratings goes to PrimaryGetter
        /// rather than to Id3V2Tag directly.
        /// </summary>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            EnsureCache();
            Id3V2Tag.SetRating(ratings);
        }

        /// <summary>
        /// Written as an int here and read back through NumberEx.
        /// </summary>
        public void SetObscure(int obscure)
        {
            EnsureCache();
            Id3V2Tag.SetObscure(obscure);
        }

        /// <summary>
        /// The enum is stored as given; only the getter clamps a negative value to 0, so a negative
        /// cast value written here reads back as (ReleaseTypes)0.
        /// </summary>
        public void SetReleaseType(ReleaseTypes releaseType)
        {
            EnsureCache();
            Id3V2Tag.SetReleaseType(releaseType);
        }

        /// <summary>
        /// Same as SetReleaseType: stored unchanged here, clamped to 0 only when read if negative.
        /// </summary>
        public void SetQuality(TrackQuality quality)
        {
            EnsureCache();
            Id3V2Tag.SetQuality(quality);
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
            EnsureCache();
            Id3V2Tag.SetAlbumSubtitle(albumSubtitle);
        }

        public void SetMedia(string media)
        {
            EnsureCache();
            Id3V2Tag.SetMedia(media);
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            EnsureCache();
            Id3V2Tag.SetSoftwareSettings(softwareSettings);
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            EnsureCache();
            Id3V2Tag.SetAlbumArtistSortOrder(albumArtistSortOrder);
        }

        /// <summary>
        /// The ten custom fields follow the same pattern; each lands on its own setter of Id3V2Tag.
        /// </summary>
        public void SetCustomTagField1(string customTagField1)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField1(customTagField1);
        }

        public void SetCustomTagField2(string customTagField2)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField2(customTagField2);
        }

        public void SetCustomTagField3(string customTagField3)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField3(customTagField3);
        }

        public void SetCustomTagField4(string customTagField4)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField4(customTagField4);
        }

        public void SetCustomTagField5(string customTagField5)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField5(customTagField5);
        }

        public void SetCustomTagField6(string customTagField6)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField6(customTagField6);
        }

        public void SetCustomTagField7(string customTagField7)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField7(customTagField7);
        }

        public void SetCustomTagField8(string customTagField8)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField8(customTagField8);
        }

        public void SetCustomTagField9(string customTagField9)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField9(customTagField9);
        }

        public void SetCustomTagField10(string customTagField10)
        {
            EnsureCache();
            Id3V2Tag.SetCustomTagField10(customTagField10);
        }

        public void SetInitialKey(string initialKey)
        {
            EnsureCache();
            Id3V2Tag.SetInitialKey(initialKey);
        }

        public void SetAlbumversion(string albumversion)
        {
            EnsureCache();
            Id3V2Tag.SetAlbumversion(albumversion);
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            EnsureCache();
            Id3V2Tag.SetContentGroupDescription(contentGroupDescription);
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            EnsureCache();
            Id3V2Tag.SetCommercialUrl(commercialUrl);
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            EnsureCache();
            Id3V2Tag.SetRadioStationUrl(radioStationUrl);
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            EnsureCache();
            Id3V2Tag.SetPublisherUrl(publisherUrl);
        }

        public void SetInvolvedPeoples(string involvedPeoples)
        {
            EnsureCache();
            Id3V2Tag.SetInvolvedPeoples(involvedPeoples);
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            EnsureCache();
            Id3V2Tag.SetMusicianCreditsList(musicianCreditsList);
        }

        public void SetOwner(string owner)
        {
            EnsureCache();
            Id3V2Tag.SetOwner(owner);
        }

        public void SetProducedNotice(string producedNotice)
        {
            EnsureCache();
            Id3V2Tag.SetProducedNotice(producedNotice);
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            EnsureCache();
            Id3V2Tag.SetCatalogNumber(catalogNumber);
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            EnsureCache();
            Id3V2Tag.SetMultipleArtists(multipleArtists);
        }

        /// <summary>
        /// Dates are passed through as ImDate values, with no conversion in this class; reads come
        /// back through the Date helper.
        /// </summary>
        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
            EnsureCache();
            Id3V2Tag.SetOriginalRecordingDate(originalRecordingDate);
        }

        public void SetRecordingDate(ImDate recordingDate)
        {
            EnsureCache();
            Id3V2Tag.SetRecordingDate(recordingDate);
        }

        public void SetTaggingTime(ImDate taggingTime)
        {
            EnsureCache();
            Id3V2Tag.SetTaggingTime(taggingTime);
        }

        public void SetReleaseDate(ImDate releaseDate)
        {
            EnsureCache();
            Id3V2Tag.SetReleaseDate(releaseDate);
        }

        /// <summary>
        /// The identifier fields are plain strings, passed on without any format check here.
        /// </summary>
        public void SetPuid(string puid)
        {
            EnsureCache();
            Id3V2Tag.SetPuid(puid);
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            EnsureCache();
            Id3V2Tag.SetMusicBrainzArtistId(musicBrainzArtistId);
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            EnsureCache();
            Id3V2Tag.SetMusicBrainzAlbumId(musicBrainzAlbumId);
        }

        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            EnsureCache();
            Id3V2Tag.SetMusicBrainzRecordingId(musicBrainzRecordingId);
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            EnsureCache();
            Id3V2Tag.SetAcoustIdFingerprint(acoustIdFingerprint);
        }

        public void SetAcoustId(string acoustId)
        {
            EnsureCache();
            Id3V2Tag.SetAcoustId(acoustId);
        }

        public void SetAccurateRipId(string accurateRipId)
        {
            EnsureCache();
            Id3V2Tag.SetAccurateRipId(accurateRipId);
        }

        /// <summary>
        /// Pictures follow the same EnsureCache-then-write order, while reading them back goes
        /// through PictureList.
        /// </summary>
        public void SetPictures(List<ImPictureFrame> pictures)
        {
            EnsureCache();
            Id3V2Tag.SetPictures(pictures);
        }

    }
}
