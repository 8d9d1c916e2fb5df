using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.Wma;
using ZalreLia.Helpers;
using ZalreLia.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TagLib.Asf;

namespace ZalreLia.TagFormats.Wma;

/// <summary>
/// Instances keep state between calls: a getter sees only what the last LoadFromStream or Set call
/// left in Descriptors, and Clear empties it again.
/// </summary>
public class WmaTagNet : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary, IAudioFile
{
    #region Private Fields
    /// <summary>
    /// Settings given at construction. They may be null: SaveTag checks for that before reading the
    /// read-only override, while SetTrack and SetCD pass them to ContentAsString as they are.
    /// </summary>
    private IIMTagSettings _iimTagSettings;
    #endregion

    #region Constructor
    public WmaTagNet(IIMTagSettings iimTagSettings)
    {
        _iimTagSettings = iimTagSettings;
        // Both lists start empty, so getters return empty strings or their -1 defaults before any
        // load instead of failing on a null list.
        InternalPictures = new List<ImPictureFrame>();
        Descriptors = new List<ContentDescriptor>();
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// Pictures are kept apart from Descriptors. Pictures returns this very list and SetPictures
    /// swaps in the caller's list, so edits through either reference change what SaveTag writes.
    /// </summary>
    private List<ImPictureFrame> InternalPictures { get; set; }
    /// <summary>
    /// Name/value store behind almost every getter and setter. It holds entries in enumeration
    /// order, then the entries appended during load, then those appended by setters.
    /// </summary>
    private List<TagLib.Asf.ContentDescriptor> Descriptors { get; set; }
    #endregion

    #region Public Methods
    /// <summary>
    /// Reads the tags and audio properties of the file at filename through TagLib#. Every earlier
    /// descriptor and picture is dropped first, so a second call reflects the file's state rather
    /// than merging with what was held before.
    /// </summary>
    public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
    {
        Descriptors.Clear();
        InternalPictures.Clear();
        // Exists is reset here and set true only as the final step, so if TagLib# throws part-way
        // through, Exists stays false.
        Exists = false;
        // ToFileTime gives the last write time as a Windows file time, which counts 100-nanosecond
        // intervals since 1601 UTC.
        Filetime = System.IO.File.GetLastWriteTime(filename).ToFileTime();
        FileSize = new FileInfo(filename).Length;
        using TagLib.File file = TagLib.File.Create(filename);
        // The cast expects TagLib# to return its ASF tag for this file; any other tag type throws
        // InvalidCastException here.
        TagLib.Asf.Tag tag = (TagLib.Asf.Tag)file.Tag;
        using (IEnumerator<ContentDescriptor> descriptorEnumerator = tag.GetEnumerator())
        {
            // Null descriptors from the enumerator are skipped, so later lookups can read x.Name
            // without a null check.
            while (descriptorEnumerator.MoveNext())
            {
                ContentDescriptor descriptor = descriptorEnumerator.Current;
                if (descriptor != null)
                    Descriptors.Add(descriptor);
            }
        }
        // The content-description fields are appended after the enumerated descriptors, under the
        // names the getters use. Because GetTextFrame returns the first match, an enumerated
        // descriptor with one of these names would be read instead of the appended one.
        Descriptors.Add(new ContentDescriptor("Title", tag.Title));
        // Performers are joined with commas, so ["A", "B"] becomes "A,B". With no performers, no
        // Author entry is added and Artist reads empty.
        if (tag.Performers.Length != 0)
            Descriptors.Add(new ContentDescriptor("Author", String.Join(",", tag.Performers)));
        // A null or empty comment adds no Description entry, so Comment then reads as an empty
        // string.
        if (!String.IsNullOrEmpty(tag.Comment))
            Descriptors.Add(new ContentDescriptor("Description", tag.Comment));
        Descriptors.Add(new ContentDescriptor("Copyright", tag.Copyright));
        // Each picture type is narrowed to a byte and cast to ImPictureTypes, which keeps its
        // numeric code.
        foreach (var picture in tag.Pictures)
        {
            ImPictureFrame pic = new()
            {
                Data = picture.Data.Data,
                Description = picture.Description,
                MIMEType = picture.MimeType,
                PictureType = (ImPictureTypes)(byte)picture.Type
            };
            InternalPictures.Add(pic);
        }
        var properties = file.Properties;
        // Several codecs have their descriptions joined by commas, and a codec with a null
        // description adds an empty piece. No codecs at all gives "Unknown codec".
        Version = properties.Codecs.Any() ? String.Join(",", properties.Codecs.Select(c => c?.Description)) : "Unknown codec";
        // This lookup uses the default case-sensitive string Equals, unlike the helpers below. The
        // value is read through ToBool, and a missing descriptor means false.
        var isVariableBitrate = Descriptors.FirstOrDefault(x => x.Name.Equals("IsVBR"));
        IsVbr = isVariableBitrate != null && isVariableBitrate.ToBool();
        // AudioChannels is narrowed to a byte.
        Channels = (byte)properties.AudioChannels;
        BitsPerSample = properties.BitsPerSample;
        Bitrate = properties.AudioBitrate;
        // Duration is truncated to whole seconds, so 215.9 s becomes 215.
        Duration = (long)properties.Duration.TotalSeconds;
        SampleRate = properties.AudioSampleRate;
        ProfileName = file.Properties.Description;
        Filetype = "WMA";
        Filename = filename;
        // IsValid is the inverse of TagLib#'s PossiblyCorrupt flag.
        IsValid = !file.PossiblyCorrupt;
        Exists = true;
    }

    /// <summary>
    /// Empties the in-memory tag and marks it absent. Audio properties, file size and file name
    /// keep their last values.
    /// </summary>
    public void Clear()
    {
        Exists = false;
        Descriptors.Clear();
        InternalPictures.Clear();
    }
    public void SaveTag(string filename, ITagPropertyGetter getter)
    {
        // A read-only file is written only if the settings allow overriding the attribute and the
        // removal succeeds. Otherwise IOException is thrown before the file is read or changed.
        bool fileIsReadOnly = ImTagHelpers.FileIsReadOnly(filename);
        bool removedReadOnly = false;
        if (fileIsReadOnly)
        {
            if (_iimTagSettings is not null && _iimTagSettings.OverrideReadOnlyAttributeOnSave)
                removedReadOnly = ImTagHelpers.RemoveReadOnlyAttribute(filename);

            if (!removedReadOnly)
                throw new IOException("File is read only");
        }
        // Reloads this instance from the file, replacing descriptors, pictures and audio
        // properties, so the descriptors written below start from the file's current contents.
        LoadFromStream(null, filename);
        using TagLib.File file = TagLib.File.Create(filename);
        TagLib.Asf.Tag tag = (TagLib.Asf.Tag)file.Tag;
        // The tag is emptied before writing, so any field not written back below is removed from
        // the file.
        tag.Clear();
        // Runs after the reload and before the descriptor loop. Whatever Descriptors holds when
        // the loop starts is what gets written, so any changes this call makes to the instance
        // reach the file.
        ImTagHelpers.SetTagFieldsFromGetter(getter, this);
        // These four names are written through the tag properties below, taking their values from
        // the getter. The descriptor loop skips them so they are not written a second time as
        // descriptors.
        List<string> frameIds = ["Title", "Copyright", "Description", "Author"];
        tag.Title = getter.Title;
        tag.Copyright = getter.Copyright;
        tag.Comment = getter.Comment;
        // The artist goes in as a single performer, so a comma-joined string read at load time is
        // stored as one value.
        tag.Performers = [getter.Artist];

        // Each remaining descriptor is written as a string through SetDescriptorString, whatever
        // type it had. Names that WmaHelpers.ValidWriteFrame rejects are left out.
        foreach (ContentDescriptor descriptor in Descriptors)
        {
            if (!WmaHelpers.ValidWriteFrame(descriptor.Name))
                continue;

            if (frameIds.Contains(descriptor.Name))
                continue;

            tag.SetDescriptorString(descriptor.ToString(), descriptor.Name);
        }

        // With no pictures, the tag gets an empty array, so the saved file carries no pictures.
        if (InternalPictures.Count > 0)
        {
            List<AsfPictureMapper> pictures = [];
            foreach (var pic in InternalPictures)
            {
                // Each picture is copied into an AsfPictureMapper, with its bytes wrapped in a
                // TagLib ByteVector.
                AsfPictureMapper picture = new()
                {
                    Data = new TagLib.ByteVector(pic.Data),
                    Description = pic.Description,
                    MimeType = pic.MIMEType,
                    Type = pic.PictureType
                };
                pictures.Add(picture);
            }
            tag.Pictures = [.. pictures];
        }
        else
        {
            tag.Pictures = [];
        }
        // Nothing reaches the file's contents until this call, so an exception before it leaves
        // the tag on disk as it was.
        file.Save();
    }

    /// <summary>
    /// Writing to a stream is not supported; only SaveTag writes.
    /// </summary>
    public void SaveToStream(Stream stream)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Never assigned in this class, so it always reads 0.
    /// </summary>
    public long OffsetInStream { get; }
    public byte Channels { get; private set; }
    /// <summary>
    /// The public setter lets callers mark the tag present or absent directly, besides
    /// LoadFromStream and Clear.
    /// </summary>
    public bool Exists { get; set; }
    public int BitsPerSample { get; private set; }
    public long FileSize { get; private set; }
    public int Bitrate { get; private set; }
    public long Duration { get; private set; }
    public int SampleRate { get; private set; }
    public string ProfileName { get; private set; }
    /// <summary>
    /// Windows file time set by LoadFromStream.
    /// </summary>
    public long Filetime { get; private set; }
    public string Filetype { get; private set; }
    public string Filename { get; private set; }
    public bool IsValid { get; private set; }


    /// <summary>
    /// The three-argument load reached through IAudioFile throws. Callers must use the public
    /// four-argument LoadFromStream, which reads by file name.
    /// </summary>
    void IAudioFile.LoadFromStream(Stream stream, string filename, int offset)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Bitrate comes from TagLib# at load time, so recalculating it through IAudioFile throws.
    /// </summary>
    void IAudioFile.RecalculateBitrate(int id3V2Size, int apeSize, int id3V1Size)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region Musical Tag Information
    public string Name { get => "WMA"; }
    public string Version { get; private set; }
    public bool IsVbr { get; private set; }
    /// <summary>
    /// Always -1.
    /// </summary>
    public long Size => -1;
    #endregion

    #region Frame Helpers

    /// <summary>
    /// Returns the first descriptor whose name matches under current-culture, case-insensitive
    /// comparison, as text through ToString. Returns an empty string when no descriptor matches.
    /// </summary>
    private string GetTextFrame(string name)
    {
        // Where is lazy, so each FirstOrDefault call below runs the search over the list again.
        var matching = Descriptors.Where(x => x.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
        if (matching.FirstOrDefault() is not null)
            return matching.FirstOrDefault().ToString();
        return String.Empty;
    }
    /// <summary>
    /// Works like GetTextFrame but reads the value through ToWord. A missing name gives -1, which
    /// callers either map to another value or cast.
    /// </summary>
    private int GetIntFrame(string name)
    {
        var matching = Descriptors.Where(x => x.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase));
        if (matching.FirstOrDefault() is not null)
            return matching.FirstOrDefault().ToWord();
        return -1;
    }
    /// <summary>
    /// A missing or empty value gives -1 for both Current and Total. Otherwise
    /// ImTrackNumber.Populate parses the text.
    /// </summary>
    private ImTrackNumber GetTrackField(string key)
    {
        string val = GetTextFrame(key);
        if (String.IsNullOrEmpty(val))
            return new ImTrackNumber() { Current = -1, Total = -1 };
        ImTrackNumber date = new();
        date.Populate(val);
        return date;
    }
    /// <summary>
    /// There is no empty check here: the text, which is empty when the descriptor is missing, goes
    /// straight to ImDate.Populate.
    /// </summary>
    private ImDate GetImDate(string key)
    {
        string val = GetTextFrame(key);
        ImDate date = new();
        date.Populate(val);
        return date;
    }
    /// <summary>
    /// Replace-or-add. A case-insensitive match is removed and a new descriptor with the key as
    /// given is appended at the end, so an updated entry moves to the end of Frames and of the
    /// order SaveTag writes.
    /// </summary>
    private void AddTextField(string key, string data)
    {
        var matching = Descriptors.Where(x => x.Name.Equals(key, StringComparison.CurrentCultureIgnoreCase));
        if (matching.FirstOrDefault() is null)
            Descriptors.Add(new ContentDescriptor(key, data));
        else
        {
            Descriptors.Remove(matching.First());
            Descriptors.Add(new ContentDescriptor(key, data));
        }
    }
    /// <summary>
    /// Stores an integer as text formatted by int.ToString.
    /// </summary>
    private void AddIntegerField(string key, int data)
    {
        AddTextField(key, data.ToString());
    }
    #endregion
    #region Setters and Getters

    #region Main Artist
    /// <summary>
    /// Reads "Author", which LoadFromStream builds from the comma-joined performers.
    /// </summary>
    public string Artist
    {
        get => GetTextFrame("Author");
    }
    #endregion

    #region Track Title
    /// <summary>
    /// Reads the "Title" entry that LoadFromStream appends from the tag's Title property.
    /// </summary>
    public string Title
    {
        get => GetTextFrame("Title");
    }
    #endregion

    #region WM/AlbumTitle
    public string Album
    {
        get => GetTextFrame("WM/AlbumTitle");
    }
    #endregion

    #region Comments
    /// <summary>
    /// Reads "Description", which LoadFromStream adds only when the tag comment was non-empty.
    /// </summary>
    public string Comment
    {
        get => GetTextFrame("Description");
    }
    #endregion

    #region Genre
    public string Genre
    {
        get => GetTextFrame("WM/Genre");
    }
    #endregion

    #region ISRC
    public string ISRC
    {
        get => GetTextFrame("WM/ISRC");
    }
    #endregion

    #region WM/Lyrics
    public string Lyrics
    {
        get => GetTextFrame("WM/Lyrics");
    }
    #endregion

    #region WM/SubTitle
    public string Subtitle
    {
        get => GetTextFrame("WM/SubTitle");
    }
    #endregion

    #region WM/AlbumArtist
    public string AlbumArtist
    {
        get => GetTextFrame("WM/AlbumArtist");
    }
    #endregion

    #region WM/ModifiedBy
    public string Remix
    {
        get => GetTextFrame("WM/ModifiedBy");
    }
    #endregion

    #region WM/ArtistSortOrder
    public string ArtistSortOrder
    {
        get => GetTextFrame("WM/ArtistSortOrder");
    }
    #endregion

    #region WM/AlbumSortOrder
    public string AlbumSortOrder
    {
        get => GetTextFrame("WM/AlbumSortOrder");
    }
    #endregion

    #region WM/TitleSortOrder
    public string TitleSortOrder
    {
        get => GetTextFrame("WM/TitleSortOrder");
    }
    #endregion

    #region Band/Orchestra
    public string BandOrchestra
    {
        get => GetTextFrame("H2/BandOrchestra");
    }
    #endregion

    #region H2/Biography
    public string Biography
    {
        get => GetTextFrame("H2/Biography");
    }
    #endregion

    #region WM/BeatsPerMinute
    /// <summary>
    /// The value is kept as raw text; no numeric parsing happens here.
    /// </summary>
    public string Bpm
    {
        get => GetTextFrame("WM/BeatsPerMinute");
    }
    #endregion

    #region WM/Composer
    public string Composer
    {
        get => GetTextFrame("WM/Composer");
    }
    #endregion

    #region WM/Conductor
    public string Conductor
    {
        get => GetTextFrame("WM/Conductor");
    }
    #endregion

    #region Copyright
    public string Copyright
    {
        get => GetTextFrame("Copyright");
    }
    #endregion

    #region WM/EncodedBy
    public string EncodedBy
    {
        get => GetTextFrame("WM/EncodedBy");
    }
    #endregion

    #region WM/Writer
    public string Lyricist
    {
        get => GetTextFrame("WM/Writer");
    }
    #endregion

    #region WM/Mood
    public string Mood
    {
        get => GetTextFrame("WM/Mood");
    }
    #endregion

    #region WM/OriginalFilename
    public string OriginalFilename
    {
        get => GetTextFrame("WM/OriginalFilename");
    }
    #endregion

    #region H2/Preference
    public string Preference
    {
        get => GetTextFrame("H2/Preference");
    }
    #endregion

    #region WM/Publisher
    public string Publisher
    {
        get => GetTextFrame("WM/Publisher");
    }
    #endregion

    #region H2/Situation
    public string Situation
    {
        get => GetTextFrame("H2/Situation");
    }
    #endregion

    #region H2/Studio

    public string Studio
    {
        get => GetTextFrame("H2/Studio");
    }
    #endregion

    #region H2/Tempo
    public string Tempo
    {
        get => GetTextFrame("H2/Tempo");
    }
    #endregion

    #region WM/OriginalAlbumTitle
    public string OriginalTitle
    {
        get => GetTextFrame("WM/OriginalAlbumTitle");
    }
    #endregion

    #region WM/OriginalArtist
    public string OriginalArtist
    {
        get => GetTextFrame("WM/OriginalArtist");
    }

    #endregion

    #region WM/AuthorURL

    public string ArtistUrl
    {
        get => GetTextFrame("WM/AuthorURL");
    }
    #endregion

    #region WM/AudioFileURL
    public string AudioFileUrl
    {
        get => GetTextFrame("WM/AudioFileURL");
    }
    #endregion

    #region WM/OriginalLyricist
    public string OriginalLyricist
    {
        get => GetTextFrame("WM/OriginalLyricist");
    }
    #endregion

    #region WM/Language
    public string Language
    {
        get => GetTextFrame("WM/Language");
    }
    #endregion

    #region H2/PartOfSeries

    public string PartOfSeries
    {
        get => GetTextFrame("H2/PartOfSeries");
    }
    #endregion

    #region H2/Subtracks

    public string Subtracks
    {
        get => GetTextFrame("H2/Subtracks");
    }
    #endregion

    #region WM/TrackNumber
    /// <summary>
    /// Each of these four properties parses the descriptor again on every read. A missing value
    /// gives -1.
    /// </summary>
    public int CurrentTrack
    {
        get => GetTrackField("WM/TrackNumber").Current;
    }

    public int TotalTracks
    {
        get => GetTrackField("WM/TrackNumber").Total;
    }
    #endregion

    #region WM/PartOfSet
    public int CurrentCd
    {
        get => GetTrackField("WM/PartOfSet").Current;
    }

    public int TotalCds
    {
        get => GetTrackField("WM/PartOfSet").Total;
    }
    #endregion

    #region Rating
    public int Rating
    {
        get
        {
            // A missing or non-numeric H2/Rating leaves result at 0, so it falls back the same way
            // as an explicit 0 or a negative value.
            int.TryParse(GetTextFrame("H2/Rating"), out int result);
            if (result <= 0)
            {
                // WM/SharedUserRating values 1, 25, 50, 75 and 99 map to 51, 102, 153, 204 and
                // 255; for example, 75 gives 204. A missing descriptor reads -1 and, like any
                // other unlisted value, gives 0.
                result = GetIntFrame("WM/SharedUserRating");
                return result switch
                {
                    1 => 51,
                    25 => 102,
                    50 => 153,
                    75 => 204,
                    99 => 255,
                    _ => 0,
                };
            }
            // A positive H2/Rating is returned unchanged, so "200" gives 200.
            return result;
        }
    }
    public IEnumerable<IId3V2POPMFrame> Ratings
    {
        // Always null. The rating is exposed only through the single Rating value.
        get => null;
    }
    #endregion

    #region H2/Obscure

    /// <summary>
    /// A missing descriptor gives -1.
    /// </summary>
    public int Obscure
    {
        get => GetIntFrame("H2/Obscure");
    }
    #endregion

    #region H2/Temperature

    public float Temperature
    {
        get
        {
            // Parsing uses the invariant culture, so "21.50" reads the same under any locale.
            // Missing or unparseable text gives 0.
            if (float.TryParse(GetTextFrame("H2/Temperature"), NumberStyles.Float, CultureInfo.InvariantCulture, out float res))
                return res;
            return 0;
        }
    }
    #endregion

    #region H2/ReleaseType

    public ReleaseTypes ReleaseType
    {
        // The int is narrowed to a byte before the enum cast. A missing descriptor gives -1, which
        // becomes 255, and a stored 300 would become 44.
        get => (ReleaseTypes)(byte)GetIntFrame("H2/ReleaseType");
    }
    #endregion

    #region H2/Quality

    public TrackQuality Quality
    {
        // Uses the same narrowing as ReleaseType, so the -1 from a missing descriptor arrives as
        // 255.
        get => (TrackQuality)(byte)GetIntFrame("H2/Quality");
    }
    #endregion

    #region WM/SetSubTitle

    public string AlbumSubtitle
    {
        get => GetTextFrame("WM/SetSubTitle");
    }
    #endregion

    #region WM/Media

    public string Media
    {
        get => GetTextFrame("WM/Media");
    }
    #endregion

    #region WM/EncodingSettings

    public string SoftwareSettings
    {
        get => GetTextFrame("WM/EncodingSettings");
    }
    #endregion

    #region H2/AlbumArtistSo

    public string AlbumArtistSortOrder
    {
        get => GetTextFrame("H2/AlbumArtistSo");
    }
    #endregion

    #region H2/Custom1

    public string CustomTagField1
    {
        get => GetTextFrame("H2/Custom1");
    }
    #endregion

    #region H2/Custom2

    public string CustomTagField2
    {
        get => GetTextFrame("H2/Custom2");
    }
    #endregion

    #region H2/Custom3

    public string CustomTagField3
    {
        get => GetTextFrame("H2/Custom3");
    }
    #endregion

    #region H2/Custom4

    public string CustomTagField4
    {
        get => GetTextFrame("H2/Custom4");
    }
    #endregion

    #region H2/Custom5

    public string CustomTagField5
    {
        get => GetTextFrame("H2/Custom5");
    }
    #endregion

    #region H2/Custom6

    public string CustomTagField6
    {
        get => GetTextFrame("H2/Custom6");
    }
    #endregion

    #region H2/Custom7

    public string CustomTagField7
    {
        get => GetTextFrame("H2/Custom7");
    }
    #endregion

    #region H2/Custom8

    public string CustomTagField8
    {
        get => GetTextFrame("H2/Custom8");
    }
    #endregion

    #region H2/Custom9

    public string CustomTagField9
    {
        get => GetTextFrame("H2/Custom9");
    }
    #endregion

    #region H2/Custom10
    public string CustomTagField10
    {
        get => GetTextFrame("H2/Custom10");
    }
    #endregion

    #region WM/InitialKey

    public string InitialKey
    {
        get => GetTextFrame("WM/InitialKey");
    }
    #endregion

    #region H2/AlbumVersion

    public string Albumversion
    {
        get => GetTextFrame("H2/AlbumVersion");
    }
    #endregion

    #region WM/ContentGroupDescription

    public string ContentGroupDescription
    {
        get => GetTextFrame("WM/ContentGroupDescription");
    }
    #endregion

    #region CopyrightURL

    public string CommercialUrl
    {
        get => GetTextFrame("CopyrightURL");
    }
    #endregion

    #region H2/RadioStationURL

    public string RadioStationUrl
    {
        get => GetTextFrame("H2/RadioStationURL");
    }
    #endregion

    #region H2/PublisherURL

    public string PublisherUrl
    {
        get => GetTextFrame("H2/PublisherURL");
    }
    #endregion

    #region H2/IPL

    public string InvolvedPeoples
    {
        get => GetTextFrame("H2/IPL");
    }
    #endregion

    #region H2/MCL

    public string MusicianCreditsList
    {
        get => GetTextFrame("H2/MCL");
    }
    #endregion

    #region H2/FileOwner

    public string Owner
    {
        get => GetTextFrame("H2/FileOwner");
    }
    #endregion

    #region H2/ProducedNotice

    public string ProducedNotice
    {
        get => GetTextFrame("H2/ProducedNotice");
    }
    #endregion

    #region H2/Catalog

    public string CatalogNumber
    {
        get => GetTextFrame("H2/Catalog");
    }
    #endregion

    #region H2/MultipleArtists

    public string MultipleArtists
    {
        get => GetTextFrame("H2/MultipleArtists");
    }
    #endregion

    #region WM/OriginalReleaseYear
    /// <summary>
    /// The four date getters parse through ImDate.Populate, and the four date setters format
    /// through ImTagHelpers.GetDateTimeStringForSave.
    /// </summary>
    public ImDate OriginalRecordingDate
    {
        get => GetImDate("WM/OriginalReleaseYear");
    }
    #endregion

    #region H2/RecordingYear

    public ImDate RecordingDate
    {
        get => GetImDate("H2/RecordingYear");
    }
    #endregion

    #region H2/TaggingTime

    public ImDate TaggingTime
    {
        get => GetImDate("H2/TaggingTime");
    }
    #endregion

    #region H2/ReleaseYear

    public ImDate ReleaseDate
    {
        get => GetImDate("H2/ReleaseYear");
    }
    #endregion

    #region MusicIP/PUID
    public string Puid
    {
        get => GetTextFrame("MusicIP/PUID");
    }
    #endregion

    #region MusicBrainzArtistId
    public string MusicBrainzArtistId
    {
        get => GetTextFrame("MusicBrainz/Artist Id");
    }
    #endregion

    #region MusicBrainzAlbumId
    public string MusicBrainzAlbumId
    {
        get => GetTextFrame("MusicBrainz/Album Id");
    }
    #endregion

    #region MusicBrainzTrackId
    public string MusicBrainzRecordingId
    {
        get => GetTextFrame("MusicBrainz/Track Id");
    }
    #endregion

    #region AcoustIdFingerprint
    public string AcoustIdFingerprint
    {
        get => GetTextFrame("Acoustid/Fingerprint");
    }
    #endregion

    #region AcoustId
    public string AcoustId
    {
        get => GetTextFrame("Acoustid/Id");
    }
    #endregion

    #region AccurateRipDiscId
    public string AccurateRipId
    {
        get => GetTextFrame("AccurateRipDiscID");
    }
    #endregion

    #region Other

    #region WM/Picture
    /// <summary>
    /// Returns the live list rather than a copy, so pictures a caller adds or removes are what
    /// SaveTag writes.
    /// </summary>
    public List<ImPictureFrame> Pictures
    {
        get => InternalPictures;
    }
    #endregion

    #region Discogs/Release Id
    public string DiscogsReleaseId
    {
        get => GetTextFrame("Discogs/Release Id");
    }
    #endregion

    #region Discogs/Artist Id
    public string DiscogsArtistId
    {
        get => GetTextFrame("Discogs/Artist Id");
    }
    #endregion

    #region CD Subtitle
    public string CdSubtitle
    {
        get => GetTextFrame("CD Subtitle");
    }
    #endregion

    #endregion

    /// <summary>
    /// The Set methods change only the in-memory descriptors; the file changes only through
    /// SaveTag.
    /// </summary>
    public void SetArtist(string artist)
    {
        // Stored under "Author", the name that Artist reads.
        AddTextField("Author", artist);
    }

    public void SetTitle(string title)
    {
        AddTextField("Title", title);
    }

    public void SetAlbum(string album)
    {
        AddTextField("WM/AlbumTitle", album);
    }

    public void SetComment(string comment)
    {
        AddTextField("Description", comment);
    }

    public void SetGenre(string genre)
    {
        AddTextField("WM/Genre", genre);
    }

    public void SetISRC(string isrc)
    {
        AddTextField("WM/ISRC", isrc);
    }

    public void SetLyrics(string lyrics)
    {
        AddTextField("WM/Lyrics", lyrics);
    }

    public void SetSubtitle(string subtitle)
    {
        AddTextField("WM/SubTitle", subtitle);
    }

    public void SetAlbumArtist(string albumArtist)
    {
        AddTextField("WM/AlbumArtist", albumArtist);
    }

    public void SetRemix(string remix)
    {
        AddTextField("WM/ModifiedBy", remix);
    }

    public void SetArtistSortOrder(string artistSortOrder)
    {
        AddTextField("WM/ArtistSortOrder", artistSortOrder);
    }

    public void SetAlbumSortOrder(string albumSortOrder)
    {
        AddTextField("WM/AlbumSortOrder", albumSortOrder);
    }

    public void SetTitleSortOrder(string titleSortOrder)
    {
        AddTextField("WM/TitleSortOrder", titleSortOrder);
    }

    public void SetBandOrchestra(string bandOrchestra)
    {
        AddTextField("H2/BandOrchestra", bandOrchestra);
    }

    public void SetBiography(string biography)
    {
        AddTextField("H2/Biography", biography);
    }

    public void SetBpm(string bpm)
    {
        AddTextField("WM/BeatsPerMinute", bpm);
    }

    public void SetComposer(string composer)
    {
        AddTextField("WM/Composer", composer);
    }

    public void SetConductor(string conductor)
    {
        AddTextField("WM/Conductor", conductor);
    }

    public void SetCopyright(string copyright)
    {
        AddTextField("Copyright", copyright);
    }

    public void SetEncodedBy(string encodedBy)
    {
        AddTextField("WM/EncodedBy", encodedBy);
    }

    public void SetLyricist(string lyricist)
    {
        AddTextField("WM/Writer", lyricist);
    }

    public void SetMood(string mood)
    {
        AddTextField("WM/Mood", mood);
    }

    public void SetOriginalFilename(string originalFilename)
    {
        AddTextField("WM/OriginalFilename", originalFilename);
    }

    public void SetPreference(string preference)
    {
        AddTextField("H2/Preference", preference);
    }

    public void SetPublisher(string publisher)
    {
        AddTextField("WM/Publisher", publisher);
    }

    public void SetSituation(string situation)
    {
        AddTextField("H2/Situation", situation);
    }

    public void SetStudio(string studio)
    {
        AddTextField("H2/Studio", studio);
    }

    public void SetTempo(string tempo)
    {
        AddTextField("H2/Tempo", tempo);
    }

    public void SetOriginalTitle(string originalTitle)
    {
        AddTextField("WM/OriginalAlbumTitle", originalTitle);
    }

    public void SetOriginalArtist(string originalArtist)
    {
        AddTextField("WM/OriginalArtist", originalArtist);
    }

    public void SetArtistUrl(string artistUrl)
    {
        AddTextField("WM/AuthorURL", artistUrl);
    }

    public void SetAudioFileUrl(string audioFileUrl)
    {
        AddTextField("WM/AudioFileURL", audioFileUrl);
    }

    public void SetOriginalLyricist(string originalLyricist)
    {
        AddTextField("WM/OriginalLyricist", originalLyricist);
    }

    public void SetLanguage(string language)
    {
        AddTextField("WM/Language", language);
    }

    public void SetPartOfSeries(string partOfSeries)
    {
        AddTextField("H2/PartOfSeries", partOfSeries);
    }

    public void SetSubtracks(string subtracks)
    {
        AddTextField("H2/Subtracks", subtracks);
    }

    /// <summary>
    /// The track text comes from ImTrackNumber.ContentAsString with the stored settings, which may
    /// be null.
    /// </summary>
    public void SetTrack(ImTrackNumber track)
    {
        AddTextField("WM/TrackNumber", track.ContentAsString(_iimTagSettings));
    }

    /// <summary>
    /// Uses the same formatting as SetTrack, stored under "WM/PartOfSet", which CurrentCd and
    /// TotalCds parse back.
    /// </summary>
    public void SetCD(ImTrackNumber cd)
    {
        AddTextField("WM/PartOfSet", cd.ContentAsString(_iimTagSettings));
    }

    /// <summary>
    /// Only the first frame's rating is kept. An empty sequence stores 0, which makes the Rating
    /// getter fall back to WM/SharedUserRating.
    /// </summary>
    public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
    {
        AddIntegerField("H2/Rating", ratings.Any() ? ratings.First().Rating : 0);
    }

    public void SetObscure(int obscure)
    {
        AddIntegerField("H2/Obscure", obscure);
    }

    /// <summary>
    /// Formats with two decimals in the invariant culture, so 21.5 becomes "21.50". This matches
    /// the invariant parse in Temperature.
    /// </summary>
    public void SetTemperature(float temperature)
    {
        AddTextField("H2/Temperature", temperature.ToString("F2", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Stored as the enum's integer value; reading it back narrows that value to a byte.
    /// </summary>
    public void SetReleaseType(ReleaseTypes releaseType)
    {
        AddIntegerField("H2/ReleaseType", (int)releaseType);
    }

    public void SetQuality(TrackQuality quality)
    {
        AddIntegerField("H2/Quality", (int)quality);
    }

    public void SetAlbumSubtitle(string albumSubtitle)
    {
        AddTextField("WM/SetSubTitle", albumSubtitle);
    }

    public void SetMedia(string media)
    {
        AddTextField("WM/Media", media);
    }

    public void SetSoftwareSettings(string softwareSettings)
    {
        AddTextField("WM/EncodingSettings", softwareSettings);
    }

    public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
    {
        AddTextField("H2/AlbumArtistSo", albumArtistSortOrder);
    }

    public void SetCustomTagField1(string customTagField1)
    {
        AddTextField("H2/Custom1", customTagField1);
    }

    public void SetCustomTagField2(string customTagField2)
    {
        AddTextField("H2/Custom2", customTagField2);
    }

    public void SetCustomTagField3(string customTagField3)
    {
        AddTextField("H2/Custom3", customTagField3);
    }

    public void SetCustomTagField4(string customTagField4)
    {
        AddTextField("H2/Custom4", customTagField4);
    }

    public void SetCustomTagField5(string customTagField5)
    {
        AddTextField("H2/Custom5", customTagField5);
    }

    public void SetCustomTagField6(string customTagField6)
    {
        AddTextField("H2/Custom6", customTagField6);
    }

    public void SetCustomTagField7(string customTagField7)
    {
        AddTextField("H2/Custom7", customTagField7);
    }

    public void SetCustomTagField8(string customTagField8)
    {
        AddTextField("H2/Custom8", customTagField8);
    }

    public void SetCustomTagField9(string customTagField9)
    {
        AddTextField("H2/Custom9", customTagField9);
    }

    public void SetCustomTagField10(string customTagField10)
    {
        AddTextField("H2/Custom10", customTagField10);
    }

    public void SetInitialKey(string initialKey)
    {
        AddTextField("WM/InitialKey", initialKey);
    }

    public void SetAlbumversion(string albumversion)
    {
        AddTextField("H2/AlbumVersion", albumversion);
    }

    public void SetContentGroupDescription(string contentGroupDescription)
    {
        AddTextField("WM/ContentGroupDescription", contentGroupDescription);
    }

    public void SetCommercialUrl(string commercialUrl)
    {
        AddTextField("CopyrightURL", commercialUrl);
    }

    public void SetRadioStationUrl(string radioStationUrl)
    {
        AddTextField("H2/RadioStationURL", radioStationUrl);
    }

    public void SetPublisherUrl(string publisherUrl)
    {
        AddTextField("H2/PublisherURL", publisherUrl);
    }

    public void SetInvolvedPeoples(string involvedPeoples)
    {
        AddTextField("H2/IPL", involvedPeoples);
    }

    public void SetMusicianCreditsList(string musicianCreditsList)
    {
        AddTextField("H2/MCL", musicianCreditsList);
    }

    public void SetOwner(string owner)
    {
        AddTextField("H2/FileOwner", owner);
    }

    public void SetProducedNotice(string producedNotice)
    {
        AddTextField("H2/ProducedNotice", producedNotice);
    }

    public void SetCatalogNumber(string catalogNumber)
    {
        AddTextField("H2/Catalog", catalogNumber);
    }

    public void SetMultipleArtists(string multipleArtists)
    {
        AddTextField("H2/MultipleArtists", multipleArtists);
    }

    /// <summary>
    /// Dates are formatted by ImTagHelpers.GetDateTimeStringForSave before they are stored.
    /// </summary>
    public void SetOriginalRecordingDate(ImDate originalRecordingDate)
    {
        AddTextField("WM/OriginalReleaseYear", ImTagHelpers.GetDateTimeStringForSave(originalRecordingDate));
    }

    public void SetRecordingDate(ImDate recordingDate)
    {
        AddTextField("H2/RecordingYear", ImTagHelpers.GetDateTimeStringForSave(recordingDate));
    }

    public void SetTaggingTime(ImDate taggingTime)
    {
        AddTextField("H2/TaggingTime", ImTagHelpers.GetDateTimeStringForSave(taggingTime));
    }

    public void SetReleaseDate(ImDate releaseDate)
    {
        AddTextField("H2/ReleaseYear", ImTagHelpers.GetDateTimeStringForSave(releaseDate));
    }

    public void SetPuid(string puid)
    {
        AddTextField("MusicIP/PUID", puid);
    }

    public void SetMusicBrainzArtistId(string musicBrainzArtistId)
    {
        AddTextField("MusicBrainz/Artist Id", musicBrainzArtistId);
    }

    public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
    {
        AddTextField("MusicBrainz/Album Id", musicBrainzAlbumId);
    }

    public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
    {
        AddTextField("MusicBrainz/Track Id", musicBrainzRecordingId);
    }

    public void SetAcoustIdFingerprint(string acoustIdFingerprint)
    {
        AddTextField("Acoustid/Fingerprint", acoustIdFingerprint);
    }

    public void SetAcoustId(string acoustId)
    {
        AddTextField("Acoustid/Id", acoustId);
    }

    public void SetAccurateRipId(string accurateRipId)
    {
        AddTextField("AccurateRipDiscID", accurateRipId);
    }

    /// <summary>
    /// Keeps the caller's list reference instead of copying it, so later changes to that list alter
    /// what Pictures returns and what SaveTag writes.
    /// </summary>
    public void SetPictures(List<ImPictureFrame> pictures)
    {
        InternalPictures = pictures;
    }

    public void SetDiscogsReleaseId(string id)
    {
        AddTextField("Discogs/Release Id", id);
    }

    public void SetDiscogsArtistId(string id)
    {
        AddTextField("Discogs/Artist Id", id);
    }

    /// <summary>
    /// Stored under "CD Subtitle" with a space, the same name that CdSubtitle reads.
    /// </summary>
    public void SetCdSubtitle(string id)
    {
        AddTextField("CD Subtitle", id);
    }
    #endregion

    /// <summary>
    /// Builds a new list on each read from the current descriptors, taking each name and ToString
    /// value in stored order. Changing the returned list does not change the tag.
    /// </summary>
    public List<PlainTagFrame> Frames
    {
        get
        {
            List<PlainTagFrame> frames = [];
            foreach (TagLib.Asf.ContentDescriptor frame in Descriptors)
            {
                frames.Add(new PlainTagFrame(frame.Name, frame.ToString(), false));
            }
            return frames;
        }
    }
}
