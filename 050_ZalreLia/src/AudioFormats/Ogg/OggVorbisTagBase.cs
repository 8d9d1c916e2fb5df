/*
 * Presents an Ogg Vorbis file's comment fields through the common tag interfaces without holding
 * any parsed field values of its own. Every getter serialises _commentFields into a Vorbis comment
 * block, loads it into a fresh VorbisTag and reads the property from there. Every setter makes the
 * same round trip through Apply, runs the VorbisTag setter, then replaces _commentFields with the
 * tag's frames and rebuilds _ratingsList. Pictures are kept in their own list and never go through
 * VorbisTag. Because nothing is cached, each property read parses all fields again, and a derived
 * class that fills _commentFields directly must call ConvertRatings afterwards.
 */
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.AudioFormats.Ogg
{
    /// <summary>
    /// The Vorbis comment fields and pictures of an Ogg Vorbis file, read and written through the
    /// tag fields. The fields are mapped exactly as VorbisTag maps them: each access passes the
    /// fields through a VorbisTag (as one comment block), so both readers agree on every key.
    /// </summary>
    public abstract class OggVorbisTagBase(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        : ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        /// <summary>
        /// The comment fields in file order; keys are upper case, repeated keys joined with ";".
        /// </summary>
        protected readonly List<VorbisMetaField> _commentFields = [];

        /// <summary>
        /// The pictures (METADATA_BLOCK_PICTURE or COVERART).
        /// </summary>
        protected List<ImPictureFrame> InternalPictures { get; } = [];

        /// <summary>
        /// The ratings (POPM-style, user and value) read from the H2_RATING field.
        /// </summary>
        protected readonly List<Id3V2POPMFrame> _ratingsList = [];

        /// <summary>
        /// The same settings object that BuildTag hands to every VorbisTag, exposed so derived
        /// classes use matching settings.
        /// </summary>
        protected IIMTagSettings TagSettings => iimTagSettings;

        /// <summary>
        /// Rebuilds the ratings from the current fields.
        /// </summary>
        protected void ConvertRatings()
        {
            // Clearing first keeps the list from holding old and new ratings together. Ratings
            // returns this list rather than calling BuildTag, so it stays stale until this runs
            // after any change to _commentFields. Cast throws if the tag yields a rating that is
            // not an Id3V2POPMFrame.
            _ratingsList.Clear();
            _ratingsList.AddRange(BuildTag().Ratings.Cast<Id3V2POPMFrame>());
        }

        /// <summary>
        /// The same mapper that BuildTag passes to each VorbisTag, so custom fields map identically
        /// here and there.
        /// </summary>
        protected ICustomFieldMapper CustomFieldMapper => customFieldMapper;

        /// <summary>
        /// Builds a VorbisTag holding the current fields, read from a comment block so that
        /// ratings and repeated keys are handled as on load.
        /// </summary>
        private VorbisTag BuildTag()
        {
            // A new tag on every call: nothing from one read or write carries over to the next
            // except through _commentFields.
            var tag = new VorbisTag(iimTagSettings, customFieldMapper) { IsFlac = true };
            // leaveOpen is true on the writer, so the memory stream is still usable after the
            // writer's using block ends and has flushed.
            using var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // BinaryWriter writes ints little-endian, matching the Vorbis comment layout: a
                // vendor length of zero, so no vendor text follows, then the field count.
                writer.Write(0);
                writer.Write(_commentFields.Count);
                foreach (var field in _commentFields)
                {
                    // The length is the UTF-8 byte count, not the character count: a field ARTIST
                    // with content "Abé" becomes "ARTIST=Abé", 11 bytes, written as 0B 00 00 00
                    // then those bytes. Write(byte[]) adds no length prefix of its own, unlike
                    // Write(string).
                    var bytes = Encoding.UTF8.GetBytes(field.Key + "=" + field.Content);
                    writer.Write(bytes.Length);
                    writer.Write(bytes);
                }
            }
            // Rewinds to the start, since writing left the position at the end of the block.
            stream.Position = 0;
            tag.LoadFromStream(stream, string.Empty, SeekOrigin.Begin, 0);
            return tag;
        }

        /// <summary>
        /// Runs a setter on a VorbisTag holding the current fields and keeps the fields it leaves.
        /// </summary>
        private void Apply(Action<VorbisTag> setter)
        {
            // The setter runs on a tag loaded from the current fields, so it sees every existing
            // key, including ones it leaves alone.
            var tag = BuildTag();
            setter(tag);
            // Clearing happens only after the setter returns, so if the setter throws,
            // _commentFields is left as it was.
            _commentFields.Clear();
            // The tag's frames become the whole field list: keys the setter removed disappear, and
            // field order follows the tag's Frames rather than the old order.
            foreach (var frame in tag.Frames)
            {
                _commentFields.Add(new VorbisMetaField { Key = frame.Key, Content = frame.Value });
            }
            // Runs last, once the fields are replaced, so Ratings reflects the edit just made,
            // including edits to fields other than the rating.
            ConvertRatings();
        }

        /// <summary>
        /// A new list of new frames on each call, so changing the returned list does not change
        /// _commentFields.
        /// </summary>
        public List<PlainTagFrame> Frames =>
            _commentFields.Select(f => new PlainTagFrame(f.Key, f.Content, false)).ToList();

        /// <summary>
        /// A new list each call: adding or removing entries in it leaves InternalPictures
        /// unchanged.
        /// </summary>
        public List<ImPictureFrame> Pictures => [.. InternalPictures];

        public void SetPictures(List<ImPictureFrame> pictures)
        {
            // The input is copied before the clear, so passing InternalPictures itself keeps its
            // entries instead of emptying them. A null list clears all pictures.
            var copy = pictures == null ? [] : pictures.ToList();
            InternalPictures.Clear();
            InternalPictures.AddRange(copy);
        }
        /// <summary>
        /// Each of these getters builds and parses a fresh VorbisTag, so reading several properties
        /// parses the block once per property, and every value reflects the fields at the moment of
        /// the call.
        /// </summary>
        public string Artist => BuildTag().Artist;
        public string Title => BuildTag().Title;
        public string Album => BuildTag().Album;
        public string Comment => BuildTag().Comment;
        /// <summary>
        /// Numeric values come out of the VorbisTag already parsed; this class does no conversion
        /// of its own.
        /// </summary>
        public int CurrentTrack => BuildTag().CurrentTrack;
        public string Genre => BuildTag().Genre;
        public string ISRC => BuildTag().ISRC;
        public string Lyrics => BuildTag().Lyrics;
        public string Subtitle => BuildTag().Subtitle;
        public string AlbumArtist => BuildTag().AlbumArtist;
        public string Remix => BuildTag().Remix;
        public string ArtistSortOrder => BuildTag().ArtistSortOrder;
        public string AlbumSortOrder => BuildTag().AlbumSortOrder;
        public string TitleSortOrder => BuildTag().TitleSortOrder;
        public string BandOrchestra => BuildTag().BandOrchestra;
        public string Biography => BuildTag().Biography;
        public string Bpm => BuildTag().Bpm;
        public string Composer => BuildTag().Composer;
        public string Conductor => BuildTag().Conductor;
        public string Copyright => BuildTag().Copyright;
        public string EncodedBy => BuildTag().EncodedBy;
        public string Lyricist => BuildTag().Lyricist;
        public string Mood => BuildTag().Mood;
        public string OriginalFilename => BuildTag().OriginalFilename;
        public string Preference => BuildTag().Preference;
        public string Publisher => BuildTag().Publisher;
        public string Situation => BuildTag().Situation;
        public string Studio => BuildTag().Studio;
        public string Tempo => BuildTag().Tempo;
        public string OriginalTitle => BuildTag().OriginalTitle;
        public string OriginalArtist => BuildTag().OriginalArtist;
        public string ArtistUrl => BuildTag().ArtistUrl;
        public string AudioFileUrl => BuildTag().AudioFileUrl;
        public string OriginalLyricist => BuildTag().OriginalLyricist;
        public string Language => BuildTag().Language;
        public string PartOfSeries => BuildTag().PartOfSeries;
        public string Subtracks => BuildTag().Subtracks;
        public int TotalTracks => BuildTag().TotalTracks;
        public int CurrentCd => BuildTag().CurrentCd;
        public int TotalCds => BuildTag().TotalCds;
        /// <summary>
        /// Rating goes through BuildTag, while Ratings just below reads the list kept by
        /// ConvertRatings.
        /// </summary>
        public int Rating => BuildTag().Rating;
        /// <summary>
        /// Returns the live list, not a copy, so it changes whenever Apply or ConvertRatings runs.
        /// </summary>
        public IEnumerable<IId3V2POPMFrame> Ratings => _ratingsList;
        public int Obscure => BuildTag().Obscure;
        public string AlbumSubtitle => BuildTag().AlbumSubtitle;
        public string Media => BuildTag().Media;
        public string SoftwareSettings => BuildTag().SoftwareSettings;
        public string AlbumArtistSortOrder => BuildTag().AlbumArtistSortOrder;
        public string CustomTagField1 => BuildTag().CustomTagField1;
        public string CustomTagField2 => BuildTag().CustomTagField2;
        public string CustomTagField3 => BuildTag().CustomTagField3;
        public string CustomTagField4 => BuildTag().CustomTagField4;
        public string CustomTagField5 => BuildTag().CustomTagField5;
        public string CustomTagField6 => BuildTag().CustomTagField6;
        public string CustomTagField7 => BuildTag().CustomTagField7;
        public string CustomTagField8 => BuildTag().CustomTagField8;
        public string CustomTagField9 => BuildTag().CustomTagField9;
        public string CustomTagField10 => BuildTag().CustomTagField10;
        public string InitialKey => BuildTag().InitialKey;
        public string Albumversion => BuildTag().Albumversion;
        public string ContentGroupDescription => BuildTag().ContentGroupDescription;
        public string CommercialUrl => BuildTag().CommercialUrl;
        public string RadioStationUrl => BuildTag().RadioStationUrl;
        public string PublisherUrl => BuildTag().PublisherUrl;
        public string InvolvedPeoples => BuildTag().InvolvedPeoples;
        public string MusicianCreditsList => BuildTag().MusicianCreditsList;
        public string Owner => BuildTag().Owner;
        public string ProducedNotice => BuildTag().ProducedNotice;
        public string CatalogNumber => BuildTag().CatalogNumber;
        public string MultipleArtists => BuildTag().MultipleArtists;
        public string Puid => BuildTag().Puid;
        public string MusicBrainzArtistId => BuildTag().MusicBrainzArtistId;
        public string MusicBrainzAlbumId => BuildTag().MusicBrainzAlbumId;
        public string MusicBrainzRecordingId => BuildTag().MusicBrainzRecordingId;
        public string AcoustIdFingerprint => BuildTag().AcoustIdFingerprint;
        public string AcoustId => BuildTag().AcoustId;
        public string AccurateRipId => BuildTag().AccurateRipId;
        /// <summary>
        /// Enum and date values likewise come from VorbisTag's own parsing of the current fields.
        /// </summary>
        public ReleaseTypes ReleaseType => BuildTag().ReleaseType;
        public TrackQuality Quality => BuildTag().Quality;
        public ImDate OriginalRecordingDate => BuildTag().OriginalRecordingDate;
        public ImDate RecordingDate => BuildTag().RecordingDate;
        public ImDate TaggingTime => BuildTag().TaggingTime;
        public ImDate ReleaseDate => BuildTag().ReleaseDate;

        /// <summary>
        /// Every setter goes through Apply, so each single change rewrites the whole field list and
        /// rebuilds the ratings.
        /// </summary>
        public void SetArtist(string artist) => Apply(t => t.SetArtist(artist));
        public void SetTitle(string title) => Apply(t => t.SetTitle(title));
        public void SetAlbum(string album) => Apply(t => t.SetAlbum(album));
        public void SetComment(string comment) => Apply(t => t.SetComment(comment));
        /// <summary>
        /// Track and CD take an ImTrackNumber whole, while they read back as separate ints
        /// (CurrentTrack and TotalTracks, CurrentCd and TotalCds).
        /// </summary>
        public void SetTrack(ImTrackNumber track) => Apply(t => t.SetTrack(track));
        public void SetCD(ImTrackNumber cd) => Apply(t => t.SetCD(cd));
        public void SetGenre(string genre) => Apply(t => t.SetGenre(genre));
        public void SetISRC(string isrc) => Apply(t => t.SetISRC(isrc));
        public void SetLyrics(string lyrics) => Apply(t => t.SetLyrics(lyrics));
        public void SetSubtitle(string subtitle) => Apply(t => t.SetSubtitle(subtitle));
        public void SetAlbumArtist(string albumArtist) => Apply(t => t.SetAlbumArtist(albumArtist));
        public void SetRemix(string remix) => Apply(t => t.SetRemix(remix));
        public void SetArtistSortOrder(string artistSortOrder) => Apply(t => t.SetArtistSortOrder(artistSortOrder));
        public void SetAlbumSortOrder(string albumSortOrder) => Apply(t => t.SetAlbumSortOrder(albumSortOrder));
        public void SetTitleSortOrder(string titleSortOrder) => Apply(t => t.SetTitleSortOrder(titleSortOrder));
        public void SetBandOrchestra(string bandOrchestra) => Apply(t => t.SetBandOrchestra(bandOrchestra));
        public void SetBiography(string biography) => Apply(t => t.SetBiography(biography));
        public void SetBpm(string bpm) => Apply(t => t.SetBpm(bpm));
        public void SetComposer(string composer) => Apply(t => t.SetComposer(composer));
        public void SetConductor(string conductor) => Apply(t => t.SetConductor(conductor));
        public void SetCopyright(string copyright) => Apply(t => t.SetCopyright(copyright));
        public void SetEncodedBy(string encodedBy) => Apply(t => t.SetEncodedBy(encodedBy));
        public void SetLyricist(string lyricist) => Apply(t => t.SetLyricist(lyricist));
        public void SetMood(string mood) => Apply(t => t.SetMood(mood));
        public void SetOriginalFilename(string originalFilename) => Apply(t => t.SetOriginalFilename(originalFilename));
        public void SetPreference(string preference) => Apply(t => t.SetPreference(preference));
        public void SetPublisher(string publisher) => Apply(t => t.SetPublisher(publisher));
        public void SetSituation(string situation) => Apply(t => t.SetSituation(situation));
        public void SetStudio(string studio) => Apply(t => t.SetStudio(studio));
        public void SetTempo(string tempo) => Apply(t => t.SetTempo(tempo));
        public void SetOriginalTitle(string originalTitle) => Apply(t => t.SetOriginalTitle(originalTitle));
        public void SetOriginalArtist(string originalArtist) => Apply(t => t.SetOriginalArtist(originalArtist));
        public void SetArtistUrl(string artistUrl) => Apply(t => t.SetArtistUrl(artistUrl));
        public void SetAudioFileUrl(string audioFileUrl) => Apply(t => t.SetAudioFileUrl(audioFileUrl));
        public void SetOriginalLyricist(string originalLyricist) => Apply(t => t.SetOriginalLyricist(originalLyricist));
        public void SetLanguage(string language) => Apply(t => t.SetLanguage(language));
        public void SetPartOfSeries(string partOfSeries) => Apply(t => t.SetPartOfSeries(partOfSeries));
        public void SetSubtracks(string subtracks) => Apply(t => t.SetSubtracks(subtracks));
        /// <summary>
        /// After the rating fields are rewritten, Apply's call to ConvertRatings reloads
        /// _ratingsList from them, so Ratings returns what the VorbisTag stored, not the objects
        /// passed in.
        /// </summary>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings) => Apply(t => t.SetRating(ratings));
        public void SetObscure(int obscure) => Apply(t => t.SetObscure(obscure));
        public void SetReleaseType(ReleaseTypes releaseType) => Apply(t => t.SetReleaseType(releaseType));
        public void SetQuality(TrackQuality quality) => Apply(t => t.SetQuality(quality));
        public void SetAlbumSubtitle(string albumSubtitle) => Apply(t => t.SetAlbumSubtitle(albumSubtitle));
        public void SetMedia(string media) => Apply(t => t.SetMedia(media));
        public void SetSoftwareSettings(string softwareSettings) => Apply(t => t.SetSoftwareSettings(softwareSettings));
        public void SetAlbumArtistSortOrder(string albumArtistSortOrder) => Apply(t => t.SetAlbumArtistSortOrder(albumArtistSortOrder));
        public void SetCustomTagField1(string customTagField1) => Apply(t => t.SetCustomTagField1(customTagField1));
        public void SetCustomTagField2(string customTagField2) => Apply(t => t.SetCustomTagField2(customTagField2));
        public void SetCustomTagField3(string customTagField3) => Apply(t => t.SetCustomTagField3(customTagField3));
        public void SetCustomTagField4(string customTagField4) => Apply(t => t.SetCustomTagField4(customTagField4));
        public void SetCustomTagField5(string customTagField5) => Apply(t => t.SetCustomTagField5(customTagField5));
        public void SetCustomTagField6(string customTagField6) => Apply(t => t.SetCustomTagField6(customTagField6));
        public void SetCustomTagField7(string customTagField7) => Apply(t => t.SetCustomTagField7(customTagField7));
        public void SetCustomTagField8(string customTagField8) => Apply(t => t.SetCustomTagField8(customTagField8));
        public void SetCustomTagField9(string customTagField9) => Apply(t => t.SetCustomTagField9(customTagField9));
        public void SetCustomTagField10(string customTagField10) => Apply(t => t.SetCustomTagField10(customTagField10));
        public void SetInitialKey(string initialKey) => Apply(t => t.SetInitialKey(initialKey));
        public void SetAlbumversion(string albumversion) => Apply(t => t.SetAlbumversion(albumversion));
        public void SetContentGroupDescription(string contentGroupDescription) => Apply(t => t.SetContentGroupDescription(contentGroupDescription));
        public void SetCommercialUrl(string commercialUrl) => Apply(t => t.SetCommercialUrl(commercialUrl));
        public void SetRadioStationUrl(string radioStationUrl) => Apply(t => t.SetRadioStationUrl(radioStationUrl));
        public void SetPublisherUrl(string publisherUrl) => Apply(t => t.SetPublisherUrl(publisherUrl));
        public void SetInvolvedPeoples(string involvedPeoples) => Apply(t => t.SetInvolvedPeoples(involvedPeoples));
        public void SetMusicianCreditsList(string musicianCreditsList) => Apply(t => t.SetMusicianCreditsList(musicianCreditsList));
        public void SetOwner(string owner) => Apply(t => t.SetOwner(owner));
        public void SetProducedNotice(string producedNotice) => Apply(t => t.SetProducedNotice(producedNotice));
        public void SetCatalogNumber(string catalogNumber) => Apply(t => t.SetCatalogNumber(catalogNumber));
        public void SetMultipleArtists(string multipleArtists) => Apply(t => t.SetMultipleArtists(multipleArtists));
        /// <summary>
        /// Dates are written by VorbisTag's own date setters; this class only carries the resulting
        /// fields.
        /// </summary>
        public void SetOriginalRecordingDate(ImDate originalRecordingDate) => Apply(t => t.SetOriginalRecordingDate(originalRecordingDate));
        public void SetRecordingDate(ImDate recordingDate) => Apply(t => t.SetRecordingDate(recordingDate));
        public void SetTaggingTime(ImDate taggingTime) => Apply(t => t.SetTaggingTime(taggingTime));
        public void SetReleaseDate(ImDate releaseDate) => Apply(t => t.SetReleaseDate(releaseDate));
        public void SetPuid(string puid) => Apply(t => t.SetPuid(puid));
        public void SetMusicBrainzArtistId(string musicBrainzArtistId) => Apply(t => t.SetMusicBrainzArtistId(musicBrainzArtistId));
        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId) => Apply(t => t.SetMusicBrainzAlbumId(musicBrainzAlbumId));
        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId) => Apply(t => t.SetMusicBrainzRecordingId(musicBrainzRecordingId));
        public void SetAcoustIdFingerprint(string acoustIdFingerprint) => Apply(t => t.SetAcoustIdFingerprint(acoustIdFingerprint));
        public void SetAcoustId(string acoustId) => Apply(t => t.SetAcoustId(acoustId));
        /// <summary>
        /// None of these setters touches InternalPictures; pictures change only through
        /// SetPictures.
        /// </summary>
        public void SetAccurateRipId(string accurateRipId) => Apply(t => t.SetAccurateRipId(accurateRipId));
    }
}
