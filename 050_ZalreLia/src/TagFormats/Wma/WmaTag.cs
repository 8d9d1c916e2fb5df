/*
 * Keeps the metadata attributes of a Windows Media audio file as a list of name, type and value
 * records, and maps each tag field to one or more fixed attribute names. Loading fills the list
 * from the file through WmaHelpers. Every getter reads the list and every setter updates or
 * appends an entry in it, so nothing reaches the disk until SaveTag runs. SaveTag reloads the
 * file's attributes, applies the values from an ITagPropertyGetter, then opens a Windows Media
 * metadata editor and rewrites string attributes and pictures in the header. ClearTags works on
 * the file alone and deletes header attributes through the same kind of editor. The optional
 * settings and custom-field mapper change read-only handling, the artist separator, track
 * formatting and the keys the custom fields use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.AudioFormats.Wma;
using ZalreLia.Interfaces;
using WMFSDKWrapper;

namespace ZalreLia.TagFormats.Wma
{
    public class WmaTag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        #region Member Variables
        /// <summary>
        /// The in-memory tag. Each getter below searches it by AttributeName, and each setter edits
        /// or appends to it. It can hold several entries with the same name, such as several Author
        /// or WM/Picture records; SetString and GetTrackField only ever look at the first one.
        /// </summary>
        private List<WmaAttribute> _attributeList = new List<WmaAttribute>();
        /// <summary>
        /// Optional. While null, SaveTag refuses read-only files, multiple artists are joined with
        /// " &amp; ", and track and CD numbers are formatted by ImTrackNumber.ContentAsString with
        /// a null settings object.
        /// </summary>
        private IIMTagSettings _iimTagSettings;
        /// <summary>
        /// Optional. While null, each custom tag field reads and writes only its fixed H2/CustomN
        /// key.
        /// </summary>
        private ICustomFieldMapper _customFieldMapper;

        /// <summary>
        /// Forwarded to WmaHelpers.GetAttributesFromFile on every load, including the reload
        /// SaveTag performs before writing.
        /// </summary>
        public bool ReadPictures { get; set; }
        #endregion

        #region Construction
        /// <summary>
        /// Leaves the settings and mapper null. BindInterfaces can supply them later; until then
        /// the null fallbacks described on the fields apply.
        /// </summary>
        public WmaTag()
        {
        }

        public WmaTag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            _iimTagSettings = iimTagSettings;
            _customFieldMapper = customFieldMapper;
        }

        /// <summary>
        /// Replaces both collaborators. Nothing is cached from them, so the new values take effect
        /// on the next getter, setter or save call.
        /// </summary>
        public void BindInterfaces(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            _iimTagSettings = iimTagSettings;
            _customFieldMapper = customFieldMapper;
        }
        #endregion

        #region Save Info
        /// <summary>
        /// The attributes are read straight from the file named by filename through WmaHelpers. Any
        /// exception during the read is swallowed and leaves an empty list, so Exists then reports
        /// false instead of the caller seeing the error.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
        {
            bool isValid;
            WmaFileData wmaFileData;
            try
            {
                _attributeList = WmaHelpers.GetAttributesFromFile(filename, out isValid, out wmaFileData, ReadPictures);
            }
            catch
            {
                // The previous contents are dropped even when the read fails, so an earlier load
                // or any unsaved setter values are gone.
                _attributeList = new List<WmaAttribute>();
            }
        }

        /// <summary>
        /// WMA tags are written into the file's header by SaveTag, never to a stream.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the in-memory attributes into the file's header in place. The steps run in a
        /// fixed order: the read-only check, a reload of the file's attributes, removal of a fixed
        /// set of attributes, application of the getter's values, then one pass over the list
        /// writing strings and pictures, and finally Flush and Close. The read-only flag is
        /// restored only when this method removed it.
        /// </summary>
        public void SaveTag(string filename, ITagPropertyGetter getter)
        {
            var readOnlyOnFile = ImTagHelpers.FileIsReadOnly(filename);
            var readOnlyOff = false;
            // A read-only file is written only when the settings allow overriding the flag and
            // removing it succeeds. Otherwise an IOException is thrown before the file is opened
            // for editing, so a file that stays read-only is never changed.
            if (readOnlyOnFile)
            {
                if (_iimTagSettings != null && _iimTagSettings.OverrideReadOnlyAttributeOnSave)
                {
                    readOnlyOff = ImTagHelpers.RemoveReadOnlyAttribute(filename);
                }
                if (!readOnlyOff) throw new IOException("File is read only");
            }

            //Needed to get existing values in _attributeList so that non delete-able attributes don't get lost.
            LoadFromStream(null, filename);

            IWMMetadataEditor mdEditor;
            // A metadata editor is created and opened on the file. IWMHeaderInfo3 is obtained from
            // the same object by a cast, so both variables refer to one open editor.
            WMFSDKFunctions.WMCreateEditor(out mdEditor);
            mdEditor.Open(filename);

            var headerEditor = (IWMHeaderInfo3)mdEditor;
            // These attributes are removed from the header unconditionally before the list is
            // written. They come back only through the loop below, which writes string-typed
            // entries and pictures. SetString and SetInteger store every value they touch as a
            // string.
            var valuesToDelete = new List<string>
            {
                "WM/Picture", "WM/Track", "WM/TrackNumber", "H2/ReleaseYear",
                "H2/Rating", "H2/Obscure", "H2/Quality", "H2/ReleaseType"
            };
            foreach (var attribute in valuesToDelete)
            {
                WmaHelpers.DeleteAllAttributes(attribute, headerEditor);
            }

            // Applies the getter's values to this tag. The loop below writes whatever
            // _attributeList holds afterwards, so values loaded from the file that the getter
            // leaves alone are written back as loaded.
            ImTagHelpers.SetTagFieldsFromGetter(getter, this);

            // Each string entry whose name passes ValidWriteFrame first has every header attribute
            // of that name deleted, so the write replaces rather than adds. An empty or null
            // string stops after the delete, which is how a cleared field leaves the file. For
            // example, SetTitle("") keeps a Title entry with empty content; here the header's
            // Title is deleted and nothing is written for it. Non-string entries skip this branch.
            foreach (var wmaAttribute in _attributeList)
            {
                if (wmaAttribute.AttributeType == WMT_ATTR_DATATYPE.WMT_TYPE_STRING)
                {
                    if (WmaHelpers.ValidWriteFrame(wmaAttribute.AttributeName))
                    {
                        WmaHelpers.DeleteAllAttributes(wmaAttribute.AttributeName, headerEditor);
                        if (!string.IsNullOrEmpty(wmaAttribute.StringContent))
                        {
                            WmaHelpers.SetWmaAttribute(wmaAttribute, headerEditor);
                        }
                    }
                }
                // The picture check does not depend on the entry's type. Any entry holding a
                // Picture that reports Exists is written, after the WM/Picture attributes were
                // deleted above.
                if (wmaAttribute.Picture != null && wmaAttribute.Picture.Exists)
                {
                    WmaHelpers.SetWmaPicture(wmaAttribute.Picture, headerEditor);
                }
            }

            // Flush writes the edited header to the file; Close then releases the editor.
            mdEditor.Flush();
            mdEditor.Close();

            // Puts the read-only flag back only when this call removed it, leaving the file's
            // attribute as the caller found it.
            if (readOnlyOff)
                //Turn read only back on.
                ImTagHelpers.AddReadOnlyAttribute(filename);
        }
        #endregion

        #region General Properties
        public long OffsetInStream
        {
            get
            {
                // Fixed at 0 because the tag is read and written through the file name, not
                // located at a position in a stream.
                return 0;
            }
        }

        public bool Exists
        {
            // True once at least one attribute is loaded or set. A failed load leaves the list
            // empty, so an unreadable file also reports false.
            get { return _attributeList.Count > 0; }
        }

        public string Name
        {
            get { return "WMA"; }
        }

        public string Version
        {
            get { return "N/A"; }
        }

        public long Size
        {
            // Fixed at -1; no byte size is computed for the header.
            get { return -1; }
        }

        public void Clear()
        {
            // Clears only the in-memory list. SaveTag reloads the file's attributes before
            // writing, so clearing and then saving does not remove them from the file; ClearTags
            // does that.
            _attributeList.Clear();
        }
        #endregion

        #region Get Specials
        /// <summary>
        /// Reads the mapped key first when a mapper is bound, as the setters write there. The fixed
        /// custom key is used when that is empty. For example, if the map names another field and
        /// that field is empty, H2/Custom1's value is returned.
        /// </summary>
        string GetCustomField(string key, string key2)
        {
            var returner = _customFieldMapper != null && !string.IsNullOrEmpty(key2) ? WmaHelpers.StringValue(_attributeList, key2) : string.Empty;
            if (string.IsNullOrEmpty(returner))
                returner = WmaHelpers.StringValue(_attributeList, key);
            return returner;
        }

        /// <summary>
        /// Collects every entry with the given name, as Author can occur several times in a header.
        /// A single match returns its content directly. Several matches are joined with the
        /// separator from the settings, or with " &amp; " when no settings are bound. With no
        /// matches the join runs over an empty list and returns an empty string.
        /// </summary>
        string GetArtistContent(string key)
        {
            var artistMatches = _attributeList.FindAll(k => k.AttributeName == key);
            if (artistMatches != null)
            {
                if (artistMatches.Count == 1)
                    return artistMatches.First().StringContent;
                else
                {
                    var joinChar = " & ";
                    if (_iimTagSettings != null) joinChar = _iimTagSettings.WmaArtistSeparator;
                    return string.Join(joinChar, artistMatches);
                }
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// A missing attribute yields -1 for both parts, so callers can tell "absent" from zero. A
        /// string value is parsed with ImTrackNumber.Populate. A numeric value fills only Current,
        /// leaving Total at its default.
        /// </summary>
        private ImTrackNumber GetTrackField(string key)
        {
            // Only the first entry with this name is read if the list holds several.
            var trackNumber = _attributeList.FirstOrDefault(k => k.AttributeName == key);
            if (trackNumber == null)
                return new ImTrackNumber { Current = -1, Total = -1 };
            else
            {
                var content = new ImTrackNumber();
                if (trackNumber.AttributeType == WMT_ATTR_DATATYPE.WMT_TYPE_STRING)
                {
                    // Populate turns the stored text into Current and Total; how a combined value
                    // is split is left to ImTrackNumber.
                    content.Populate(trackNumber.StringContent);
                    return content;
                }
                else
                {
                    // A non-string entry carries a single number, so only Current is filled.
                    content.Current = trackNumber.IntContent;
                    return content;
                }
            }
        }
        #endregion

        #region Tag Fields
        public string Artist
        {
            // GetArtistContent merges every Author entry, while SetArtist updates only the first
            // one.
            get { return GetArtistContent("Author"); }
        }

        public string Title
        {
            get { return WmaHelpers.StringValue(_attributeList, "Title"); }
        }

        public string Album
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/AlbumTitle"); }
        }

        public string Comment
        {
            get { return WmaHelpers.StringValue(_attributeList, "Description"); }
        }

        public string Genre
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Genre"); }
        }

        public string ISRC
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/ISRC"); }
        }

        public string Lyrics
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Lyrics"); }
        }

        public string Subtitle
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/SubTitle"); }
        }

        public string AlbumArtist
        {
            // Falls back to H2/AlbumArtist when WM/AlbumArtist is empty or absent. SetAlbumArtist
            // writes only WM/AlbumArtist, so this getter keeps preferring that key after a save.
            get
            {
                var result = WmaHelpers.StringValue(_attributeList, "WM/AlbumArtist");
                if (string.IsNullOrEmpty(result))
                    result = WmaHelpers.StringValue(_attributeList, "H2/AlbumArtist");
                return result;
            }
        }

        public string Remix
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/ModifiedBy"); }
        }

        public string ArtistSortOrder
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/ArtistSortOrder"); }
        }

        public string AlbumSortOrder
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/AlbumSortOrder"); }
        }

        public string TitleSortOrder
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/TitleSortOrder"); }
        }

        public string BandOrchestra
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/BandOrchestra"); }
        }

        public string Biography
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/Biography"); }
        }

        public string Bpm
        {
            // Tries four sources in order and returns the first that yields a value:
            // WM/BeatsPerMinute as text, WM/BeatsPerMinute as an integer above zero, MM/BPM as
            // text, then WM/BPM as text. Text values are cut at the first '.', so "128.50" returns
            // "128" and "128" returns unchanged. If none matches, the result is empty.
            get
            {
                var bpmValue = WmaHelpers.StringValue(_attributeList, "WM/BeatsPerMinute");
                if (!string.IsNullOrEmpty(bpmValue))
                {
                    var decimalLocation = bpmValue.IndexOf('.');
                    return decimalLocation == -1 ? bpmValue : bpmValue.Substring(0, decimalLocation);
                }
                // A zero or negative integer falls through to the other keys.
                var bpmValueInt = WmaHelpers.IntegerValue(_attributeList, "WM/BeatsPerMinute");
                if (bpmValueInt > 0) return bpmValueInt.ToString();
                bpmValue = WmaHelpers.StringValue(_attributeList, "MM/BPM");
                if (!string.IsNullOrEmpty(bpmValue))
                {
                    var decimalLocation = bpmValue.IndexOf('.');
                    return decimalLocation == -1 ? bpmValue : bpmValue.Substring(0, decimalLocation);
                }
                bpmValue = WmaHelpers.StringValue(_attributeList, "WM/BPM");
                if (!string.IsNullOrEmpty(bpmValue))
                {
                    var decimalLocation = bpmValue.IndexOf('.');
                    return decimalLocation == -1 ? bpmValue : bpmValue.Substring(0, decimalLocation);
                }
                return string.Empty;
            }
        }

        public string Composer
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Composer"); }
        }

        public string Conductor
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Conductor"); }
        }

        public string Copyright
        {
            get { return WmaHelpers.StringValue(_attributeList, "Copyright"); }
        }

        public string EncodedBy
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/EncodedBy"); }
        }

        public string Lyricist
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Writer"); }
        }

        public string Mood
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Mood"); }
        }

        public string OriginalFilename
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/OriginalFilename"); }
        }

        public string Preference
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/Preference"); }
        }

        public string Publisher
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Publisher"); }
        }

        public string Situation
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/Situation"); }
        }

        public string Studio
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/Studio"); }
        }

        public string Tempo
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/Tempo"); }
        }

        public string OriginalTitle
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/OriginalAlbumTitle"); }
        }

        public string OriginalArtist
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/OriginalArtist"); }
        }

        public string ArtistUrl
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/AuthorURL"); }
        }

        public string AudioFileUrl
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/AudioFileURL"); }
        }

        public string OriginalLyricist
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/OriginalLyricist"); }
        }

        public string Language
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Language"); }
        }

        public string PartOfSeries
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/PartOfSeries"); }
        }

        public string Subtracks
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/Subtracks"); }
        }

        public int CurrentTrack
        {
            // Each of the four track and CD getters parses the attribute again through
            // GetTrackField. An absent WM/TrackNumber gives -1 for both Current and Total.
            get { return GetTrackField("WM/TrackNumber").Current; }
        }

        public int TotalTracks
        {
            get { return GetTrackField("WM/TrackNumber").Total; }
        }

        public int CurrentCd
        {
            // CD numbers come from WM/PartOfSet with the same parsing and the same -1 for a
            // missing attribute.
            get { return GetTrackField("WM/PartOfSet").Current; }
        }

        public int TotalCds
        {
            get { return GetTrackField("WM/PartOfSet").Total; }
        }

        public int Rating
        {
            // H2/Rating, written by SetRating as decimal text, wins when it parses to a positive
            // number. Otherwise WM/SharedUserRating is read as an integer, and its five recognised
            // values map onto 51, 102, 153, 204 and 255; any other value, including a missing one,
            // gives 0. For example, no H2/Rating with WM/SharedUserRating 50 returns 153, while
            // H2/Rating "200" returns 200 without looking further.
            get
            {
                var ratingString = WmaHelpers.StringValue(_attributeList, "H2/Rating");
                var ratingInt = 0;
                // TryParse leaves ratingInt at 0 for missing or non-numeric text, which sends
                // control to the WM/SharedUserRating mapping.
                Int32.TryParse(ratingString, out ratingInt);
                if (ratingInt <= 0)
                {
                    ratingInt = WmaHelpers.IntegerValue(_attributeList, "WM/SharedUserRating");
                    switch (ratingInt)
                    {
                        case 1:
                            return 51;
                        case 25:
                            return 102;
                        case 50:
                            return 153;
                        case 75:
                            return 204;
                        case 99:
                            return 255;
                        default:
                            return 0;
                    }
                }
                return ratingInt;
            }
        }

        public IEnumerable<IId3V2POPMFrame> Ratings
        {
            get
            {
                return null;
            }
        }

        public int Obscure
        {
            // Missing or non-numeric H2/Obscure reads as 0.
            get
            {
                var previousValue = WmaHelpers.StringValue(_attributeList, "H2/Obscure");
                var previousValueInt = 0;
                Int32.TryParse(previousValue, out previousValueInt);
                return previousValueInt;
            }
        }

        public ReleaseTypes ReleaseType
        {
            // SetReleaseType stores the enum's integer value as text. Missing or unparseable text
            // becomes 0 cast to ReleaseTypes.
            get
            {
                var previousValue = WmaHelpers.StringValue(_attributeList, "H2/ReleaseType");
                var previousValueInt = 0;
                Int32.TryParse(previousValue, out previousValueInt);
                return (ReleaseTypes)previousValueInt;
            }
        }

        public TrackQuality Quality
        {
            // Same scheme for H2/Quality, with 0 cast to TrackQuality as the fallback.
            get
            {
                var previousValue = WmaHelpers.StringValue(_attributeList, "H2/Quality");
                var previousValueInt = 0;
                Int32.TryParse(previousValue, out previousValueInt);
                return (TrackQuality)previousValueInt;
            }
        }

        public string AlbumSubtitle
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/SetSubTitle"); }
        }

        public string Media
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/Media"); }
        }

        public string SoftwareSettings
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/EncodingSettings"); }
        }

        public string AlbumArtistSortOrder
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/AlbumArtistSo"); }
        }

        public string CustomTagField1
        {
            // With a mapper bound, the mapped key is tried first and H2/Custom1 is the fallback.
            // SetCustomTagField1 writes to the mapped key when it is non-empty, so a value set
            // through this tag reads back from the same place. Without a mapper, the empty second
            // key makes GetCustomField read H2/Custom1 only. Fields 2 to 10 follow the same
            // pattern with their own keys.
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom1", _customFieldMapper.CustomFieldMap1);
                return GetCustomField("H2/Custom1", string.Empty);
            }
        }

        public string CustomTagField2
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom2", _customFieldMapper.CustomFieldMap2);
                return GetCustomField("H2/Custom2", string.Empty);
            }
        }

        public string CustomTagField3
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom3", _customFieldMapper.CustomFieldMap3);
                return GetCustomField("H2/Custom3", string.Empty);
            }
        }

        public string CustomTagField4
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom4", _customFieldMapper.CustomFieldMap4);
                return GetCustomField("H2/Custom4", string.Empty);
            }
        }

        public string CustomTagField5
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom5", _customFieldMapper.CustomFieldMap5);
                return GetCustomField("H2/Custom5", string.Empty);
            }
        }

        public string CustomTagField6
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom6", _customFieldMapper.CustomFieldMap6);
                return GetCustomField("H2/Custom6", string.Empty);
            }
        }

        public string CustomTagField7
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom7", _customFieldMapper.CustomFieldMap7);
                return GetCustomField("H2/Custom7", string.Empty);
            }
        }

        public string CustomTagField8
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom8", _customFieldMapper.CustomFieldMap8);
                return GetCustomField("H2/Custom8", string.Empty);
            }
        }

        public string CustomTagField9
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom9", _customFieldMapper.CustomFieldMap9);
                return GetCustomField("H2/Custom9", string.Empty);
            }
        }

        public string CustomTagField10
        {
            get
            {
                if (_customFieldMapper != null)
                    return GetCustomField("H2/Custom10", _customFieldMapper.CustomFieldMap10);
                return GetCustomField("H2/Custom10", string.Empty);
            }
        }

        public string InitialKey
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/InitialKey"); }
        }

        public string Albumversion
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/AlbumVersion"); }
        }

        public string ContentGroupDescription
        {
            get { return WmaHelpers.StringValue(_attributeList, "WM/ContentGroupDescription"); }
        }

        public string CommercialUrl
        {
            get { return WmaHelpers.StringValue(_attributeList, "CopyrightURL"); }
        }

        public string RadioStationUrl
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/RadioStationURL"); }
        }

        public string PublisherUrl
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/PublisherURL"); }
        }

        public string InvolvedPeoples
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/IPL"); }
        }

        public string MusicianCreditsList
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/MCL"); }
        }

        public string Owner
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/FileOwner"); }
        }

        public string ProducedNotice
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/ProducedNotice"); }
        }

        public string CatalogNumber
        {
            get { return WmaHelpers.StringValue(_attributeList, "H2/Catalog"); }
        }

        public string MultipleArtists
        {
            get
            {
                return WmaHelpers.StringValue(_attributeList, "H2/MultipleArtists");
            }
        }

        /// <summary>
        /// Read from WM/OriginalReleaseYear. ImDate.Populate decides how a partial or empty string
        /// is interpreted.
        /// </summary>
        public ImDate OriginalRecordingDate
        {
            get
            {
                var originalRecordingDate =
                    WmaHelpers.StringValue(_attributeList, "WM/OriginalReleaseYear");
                var returner = new ImDate();
                returner.Populate(originalRecordingDate);
                return returner;
            }
        }

        public ImDate RecordingDate
        {
            // Parsed with ImDate.Populate like OriginalRecordingDate. SetRecordingDate formats the
            // value through ImTagHelpers.GetDateTimeStringForSave before storing it.
            get
            {
                var recordingDate = WmaHelpers.StringValue(_attributeList, "H2/RecordingYear");
                var returner = new ImDate();
                returner.Populate(recordingDate);
                return returner;
            }
        }

        public ImDate TaggingTime
        {
            // Same parsing for H2/TaggingTime; a missing attribute gives whatever Populate makes
            // of an empty lookup.
            get
            {
                var taggingTime = WmaHelpers.StringValue(_attributeList, "H2/TaggingTime");
                var returner = new ImDate();
                returner.Populate(taggingTime);
                return returner;
            }
        }

        public ImDate ReleaseDate
        {
            get
            {
                var releaseDate = WmaHelpers.StringValue(_attributeList, "H2/ReleaseYear");
                var returner = new ImDate();
                returner.Populate(releaseDate);
                return returner;
            }
        }

        public string Puid
        {
            get { return WmaHelpers.StringValue(_attributeList, "MusicIP/PUID"); }
        }

        public string MusicBrainzArtistId
        {
            get { return WmaHelpers.StringValue(_attributeList, "MusicBrainz/Artist Id"); }
        }

        public string MusicBrainzAlbumId
        {
            get { return WmaHelpers.StringValue(_attributeList, "MusicBrainz/Album Id"); }
        }

        public string MusicBrainzRecordingId
        {
            get { return WmaHelpers.StringValue(_attributeList, "MusicBrainz/Track Id"); }
        }

        public string AcoustIdFingerprint
        {
            get { return WmaHelpers.StringValue(_attributeList, "Acoustid/Fingerprint"); }
        }

        public string AcoustId
        {
            get { return WmaHelpers.StringValue(_attributeList, "Acoustid/Id"); }
        }

        public string AccurateRipId
        {
            get { return WmaHelpers.StringValue(_attributeList, "AccurateRipDiscID"); }
        }

        public List<ImPictureFrame> Pictures
        {
            // Builds a fresh list on each call, with one frame per WM/Picture entry in list order,
            // each mapped by MapToImPictureFrame. An empty result means no WM/Picture entry is
            // held.
            get
            {
                var returner = new List<ImPictureFrame>();
                var pictures = _attributeList.Where(k => k.AttributeName == "WM/Picture");
                foreach (var pic in pictures)
                {
                    var wmaPic = pic.Picture;
                    var mappedFrame = wmaPic.MapToImPictureFrame();
                    returner.Add(mappedFrame);
                }
                return returner;
            }
        }
        #endregion

        #region Set Specials
        /// <summary>
        /// Updates the first entry named key or appends a new one, and always marks it as a string.
        /// That retyping matters for SaveTag, whose write loop handles string entries only: a
        /// WM/TrackNumber loaded as a number becomes a string entry once SetTrack runs, and is then
        /// written. Null or empty content is kept as an entry, and SaveTag turns it into a deletion
        /// of that attribute.
        /// </summary>
        void SetString(string key, string content)
        {
            var match = _attributeList.FirstOrDefault(k => k.AttributeName == key);
            if (match != null)
            {
                match.StringContent = content;
                match.AttributeType = WMT_ATTR_DATATYPE.WMT_TYPE_STRING;
            }
            else
            {
                match = new WmaAttribute
                {
                    StringContent = content,
                    AttributeType = WMT_ATTR_DATATYPE.WMT_TYPE_STRING,
                    AttributeName = key
                };
                _attributeList.Add(match);
            }
        }

        void SetInteger(string key, int content)
        {
            // Integers are stored as decimal text, so 3 becomes "3". The matching getters read
            // them back with Int32.TryParse.
            SetString(key, content.ToString());
        }
        #endregion

        #region Tag Field Setters

        /// <summary>
        /// Each setter below only records a value in _attributeList under a fixed attribute name;
        /// SaveTag is what writes it to the file.
        /// </summary>
        public void SetArtist(string artist)
        {
            SetString("Author", artist);
        }

        public void SetTitle(string title)
        {
            SetString("Title", title);
        }

        public void SetAlbum(string album)
        {
            SetString("WM/AlbumTitle", album);
        }

        public void SetComment(string comment)
        {
            SetString("Description", comment);
        }

        public void SetGenre(string genre)
        {
            SetString("WM/Genre", genre);
        }

        public void SetISRC(string isrc)
        {
            SetString("WM/ISRC", isrc);
        }

        public void SetLyrics(string lyrics)
        {
            SetString("WM/Lyrics", lyrics);
        }

        public void SetSubtitle(string subtitle)
        {
            SetString("WM/SubTitle", subtitle);
        }

        /// <summary>
        /// Only WM/AlbumArtist is written; an H2/AlbumArtist entry loaded from the file is left as
        /// it is.
        /// </summary>
        public void SetAlbumArtist(string albumArtist)
        {
            SetString("WM/AlbumArtist", albumArtist);
        }

        public void SetRemix(string remix)
        {
            SetString("WM/ModifiedBy", remix);
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            SetString("WM/ArtistSortOrder", artistSortOrder);
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            SetString("WM/AlbumSortOrder", albumSortOrder);
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            SetString("WM/TitleSortOrder", titleSortOrder);
        }

        public void SetBandOrchestra(string bandOrchestra)
        {
            SetString("H2/BandOrchestra", bandOrchestra);
        }

        public void SetBiography(string biography)
        {
            SetString("H2/Biography", biography);
        }

        /// <summary>
        /// Only WM/BeatsPerMinute is written, and as text, which is the first source the Bpm getter
        /// checks.
        /// </summary>
        public void SetBpm(string bpm)
        {
            SetString("WM/BeatsPerMinute", bpm);
        }

        public void SetComposer(string composer)
        {
            SetString("WM/Composer", composer);
        }

        public void SetConductor(string conductor)
        {
            SetString("WM/Conductor", conductor);
        }

        public void SetCopyright(string copyright)
        {
            SetString("Copyright", copyright);
        }

        public void SetEncodedBy(string encodedBy)
        {
            SetString("WM/EncodedBy", encodedBy);
        }

        public void SetLyricist(string lyricist)
        {
            SetString("WM/Writer", lyricist);
        }

        public void SetMood(string mood)
        {
            SetString("WM/Mood", mood);
        }

        public void SetOriginalFilename(string originalFilename)
        {
            SetString("WM/OriginalFilename", originalFilename);
        }

        public void SetPreference(string preference)
        {
            SetString("H2/Preference", preference);
        }

        public void SetPublisher(string publisher)
        {
            SetString("WM/Publisher", publisher);
        }

        public void SetSituation(string situation)
        {
            SetString("H2/Situation", situation);
        }

        public void SetStudio(string studio)
        {
            SetString("H2/Studio", studio);
        }

        public void SetTempo(string tempo)
        {
            SetString("H2/Tempo", tempo);
        }

        public void SetOriginalTitle(string originalTitle)
        {
            SetString("WM/OriginalAlbumTitle", originalTitle);
        }

        public void SetOriginalArtist(string originalArtist)
        {
            SetString("WM/OriginalArtist", originalArtist);
        }

        public void SetArtistUrl(string artistUrl)
        {
            SetString("WM/AuthorURL", artistUrl);
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            SetString("WM/AudioFileURL", audioFileUrl);
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            SetString("WM/OriginalLyricist", originalLyricist);
        }

        public void SetLanguage(string language)
        {
            SetString("WM/Language", language);
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            SetString("H2/PartOfSeries", partOfSeries);
        }

        public void SetSubtracks(string subtracks)
        {
            SetString("H2/Subtracks", subtracks);
        }

        /// <summary>
        /// ContentAsString formats Current and Total using the bound settings, which may be null.
        /// The result replaces the whole WM/TrackNumber value.
        /// </summary>
        public void SetTrack(ImTrackNumber track)
        {
            SetString("WM/TrackNumber", track.ContentAsString(_iimTagSettings));
        }

        /// <summary>
        /// CD numbers are formatted the same way and stored in WM/PartOfSet.
        /// </summary>
        public void SetCD(ImTrackNumber cd)
        {
            SetString("WM/PartOfSet", cd.ContentAsString(_iimTagSettings));
        }

        /// <summary>
        /// Only the first POPM frame's Rating is kept. An empty sequence stores 0, which the Rating
        /// getter treats as absent, so it falls back to WM/SharedUserRating.
        /// </summary>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            if (ratings.Any())
                SetInteger("H2/Rating", ratings.First().Rating);
            else
                SetInteger("H2/Rating", 0);
        }

        /// <summary>
        /// Stored as decimal text through SetInteger; the Obscure getter parses it back.
        /// </summary>
        public void SetObscure(int obscure)
        {
            SetInteger("H2/Obscure", obscure);
        }

        public void SetReleaseType(ReleaseTypes releaseType)
        {
            SetInteger("H2/ReleaseType", (int)releaseType);
        }

        public void SetQuality(TrackQuality quality)
        {
            SetInteger("H2/Quality", (int)quality);
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
            SetString("WM/SetSubTitle", albumSubtitle);
        }

        public void SetMedia(string media)
        {
            SetString("WM/Media", media);
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            SetString("WM/EncodingSettings", softwareSettings);
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            SetString("H2/AlbumArtistSo", albumArtistSortOrder);
        }

        /// <summary>
        /// The mapped key replaces H2/Custom1 only when a mapper is bound and its map entry is
        /// non-empty; otherwise H2/Custom1 is used. For example, with CustomFieldMap1 set to
        /// another attribute name, the value lands there and H2/Custom1 keeps any value it had. The
        /// remaining custom setters repeat this with their own map entries.
        /// </summary>
        public void SetCustomTagField1(string customTagField1)
        {
            string writeString = "H2/Custom1";
            if (_customFieldMapper != null
                && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap1))
                writeString = _customFieldMapper.CustomFieldMap1;

            SetString(writeString, customTagField1);
        }

        public void SetCustomTagField2(string customTagField2)
        {
            string writeString = "H2/Custom2";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap2))
                writeString = _customFieldMapper.CustomFieldMap2;

            SetString(writeString, customTagField2);
        }

        public void SetCustomTagField3(string customTagField3)
        {
            string writeString = "H2/Custom3";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap3))
                writeString = _customFieldMapper.CustomFieldMap3;

            SetString(writeString, customTagField3);
        }

        public void SetCustomTagField4(string customTagField4)
        {
            string writeString = "H2/Custom4";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap4))
                writeString = _customFieldMapper.CustomFieldMap4;

            SetString(writeString, customTagField4);
        }

        public void SetCustomTagField5(string customTagField5)
        {
            string writeString = "H2/Custom5";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap5))
                writeString = _customFieldMapper.CustomFieldMap5;

            SetString(writeString, customTagField5);
        }

        public void SetCustomTagField6(string customTagField6)
        {
            string writeString = "H2/Custom6";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap6))
                writeString = _customFieldMapper.CustomFieldMap6;

            SetString(writeString, customTagField6);
        }

        public void SetCustomTagField7(string customTagField7)
        {
            string writeString = "H2/Custom7";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap7))
                writeString = _customFieldMapper.CustomFieldMap7;

            SetString(writeString, customTagField7);
        }

        public void SetCustomTagField8(string customTagField8)
        {
            string writeString = "H2/Custom8";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap8))
                writeString = _customFieldMapper.CustomFieldMap8;

            SetString(writeString, customTagField8);
        }

        public void SetCustomTagField9(string customTagField9)
        {
            string writeString = "H2/Custom9";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap9))
                writeString = _customFieldMapper.CustomFieldMap9;

            SetString(writeString, customTagField9);
        }

        public void SetCustomTagField10(string customTagField10)
        {
            string writeString = "H2/Custom10";
            if (_customFieldMapper != null
                 && !String.IsNullOrEmpty(_customFieldMapper.CustomFieldMap10))
                writeString = _customFieldMapper.CustomFieldMap10;

            SetString(writeString, customTagField10);
        }

        public void SetInitialKey(string initialKey)
        {
            SetString("WM/InitialKey", initialKey);
        }

        public void SetAlbumversion(string albumversion)
        {
            SetString("H2/AlbumVersion", albumversion);
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            SetString("WM/ContentGroupDescription", contentGroupDescription);
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            SetString("CopyrightURL", commercialUrl);
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            SetString("H2/RadioStationURL", radioStationUrl);
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            SetString("H2/PublisherURL", publisherUrl);
        }

        public void SetInvolvedPeoples(string involvedPeoples)
        {
            SetString("H2/IPL", involvedPeoples);
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            SetString("H2/MCL", musicianCreditsList);
        }

        public void SetOwner(string owner)
        {
            SetString("H2/FileOwner", owner);
        }

        public void SetProducedNotice(string producedNotice)
        {
            SetString("H2/ProducedNotice", producedNotice);
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            SetString("H2/Catalog", catalogNumber);
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            SetString("H2/MultipleArtists", multipleArtists);
        }

        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
            // GetDateTimeStringForSave turns the date into the stored text. All four date setters
            // pass false as its second argument and store the result as a string entry.
            var content = ImTagHelpers.GetDateTimeStringForSave(originalRecordingDate, false);
            SetString("WM/OriginalReleaseYear", content);
        }

        public void SetRecordingDate(ImDate recordingDate)
        {
            var content = ImTagHelpers.GetDateTimeStringForSave(recordingDate, false);
            SetString("H2/RecordingYear", content);
        }

        public void SetTaggingTime(ImDate taggingTime)
        {
            var content = ImTagHelpers.GetDateTimeStringForSave(taggingTime, false);
            SetString("H2/TaggingTime", content);
        }

        public void SetReleaseDate(ImDate releaseDate)
        {
            var content = ImTagHelpers.GetDateTimeStringForSave(releaseDate, false);
            SetString("H2/ReleaseYear", content);
        }

        public void SetPuid(string puid)
        {
            SetString("MusicIP/PUID", puid);
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            SetString("MusicBrainz/Artist Id", musicBrainzArtistId);
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            SetString("MusicBrainz/Album Id", musicBrainzAlbumId);
        }

        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            SetString("MusicBrainz/Track Id", musicBrainzRecordingId);
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            SetString("Acoustid/Fingerprint", acoustIdFingerprint);
        }

        public void SetAcoustId(string acoustId)
        {
            SetString("Acoustid/Id", acoustId);
        }

        public void SetAccurateRipId(string accurateRipId)
        {
            SetString("AccurateRipDiscID", accurateRipId);
        }

        /// <summary>
        /// Replaces every WM/Picture entry with one entry per frame, in the given order; an empty
        /// list removes all pictures. The entries are binary-typed, so SaveTag's string branch
        /// skips them and writes them through the Picture branch instead.
        /// </summary>
        public void SetPictures(List<ImPictureFrame> pictures)
        {
            _attributeList.RemoveAll(k => k.AttributeName == "WM/Picture");
            foreach (var pic in pictures)
            {
                var wmaAtt = new WmaAttribute();
                wmaAtt.AttributeName = "WM/Picture";
                wmaAtt.AttributeType = WMT_ATTR_DATATYPE.WMT_TYPE_BINARY;
                wmaAtt.Picture = new WmaPicture();
                wmaAtt.Picture.MapFromIMPictureFrame(pic);
                _attributeList.Add(wmaAtt);
            }
        }

        public List<PlainTagFrame> Frames
        {
            // Rebuilt on every call, with one frame per attribute in list order, duplicates
            // included, and the value rendered by GetDataAsText.
            get
            {
                var returner = new List<PlainTagFrame>();
                foreach (var wmaAttr in _attributeList)
                {
                    returner.Add(new PlainTagFrame(wmaAttr.AttributeName, wmaAttr.GetDataAsText, false));
                }
                return returner;
            }
        }
        #endregion

        /// <summary>
        /// Deletes header attributes from the file directly, without reading or changing
        /// _attributeList. Attributes that refuse deletion are skipped and stay in the file.
        /// </summary>
        public void ClearTags(string filename)
        {
            IWMMetadataEditor mdEditor;
            IWMHeaderInfo3 headerEditor;
            ushort attributeCount = 0;
            var attributeCountReal = UInt16.MaxValue;

            var attributeCountRealIndex = (ushort)0;
            WMFSDKFunctions.WMCreateEditor(out mdEditor);
            mdEditor.Open(filename);
            headerEditor = (IWMHeaderInfo3)mdEditor;

            // attributeCountReal starts at UInt16.MaxValue, so for any smaller count the first
            // query differs from it and a pass runs. Recording that count afterwards makes the
            // next check equal and ends the loop.
            while (attributeCountReal != attributeCount)
            {
                headerEditor.GetAttributeCountEx(attributeCountRealIndex, ref attributeCount);
                if (attributeCountReal != attributeCount)
                {
                    // Within a pass, a successful delete keeps the index because later attributes
                    // move down one place, while a failed delete advances past it. The pass ends
                    // when the index reaches the count read at its start. Example: count 5 with
                    // the first attribute protected. The delete at 0 fails and the index becomes
                    // 1. Four deletes at 1 succeed. Deletes at 1 through 4 then fail against a
                    // one-attribute header, and the pass ends with that attribute left.
                    ushort attributeIndex = 0;
                    while (attributeIndex < attributeCount)
                    {
                        //Wrapped in try/catch as Windows Media Center for example don't allow deletion of its own attributes.
                        try
                        {
                            headerEditor.DeleteAttribute(0, attributeIndex);
                        }
                        catch
                        {
                            attributeIndex++;
                        }
                    }
                    attributeCountReal = attributeCount;
                }
            }

            // Flush writes the deletions to the file before Close releases the editor.
            mdEditor.Flush();
            mdEditor.Close();
        }
    }
}
