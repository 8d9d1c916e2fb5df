/*
 * Keeps a Vorbis comment block as an ordered list of key/content fields, alongside a picture list
 * and a list of ratings parsed from the H2_RATING field. LoadFromStream reads the vendor string,
 * field count and fields, folds repeated keys into one field joined by ';', then rebuilds the
 * ratings. SaveToStream and SaveCommentsToStream write the block back, emitting only fields whose
 * Exists is true. Getters search the key lists in VorbisFrameMapper.FrameConverter and take the
 * first key present, while setters write one fixed key, or a key from the custom field mapper,
 * through setString. Settings and mapper come from the constructor or BindInterfaces and are read
 * lazily by the rating and custom-field members.
 */
using ZalreLia.Abstractions.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalreLia.Abstractions.Models;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.Interfaces;
using ZalreLia.TagFormats.ID3v2;
using ZalreLia.TagFormats.Vorbis;

namespace ZalreLia.TagFormats
{
    /// <summary>
    /// Represents a Vorbis tag.
    /// </summary>
    public class VorbisTag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        #region Private Members
        /// <summary>
        /// Fields in load or insertion order, which is also the order they are saved in. Lookups
        /// take the first match. LoadFromStream keeps one entry per exact key, but CopyFrom and
        /// SetField can add entries whose keys differ only by case or repeat.
        /// </summary>
        private readonly List<VorbisCommentField> _commentFields = new List<VorbisCommentField>();
        /// <summary>
        /// Held apart from _commentFields, so Size, Exists and Frames do not see pictures.
        /// LoadVorbisPictures and SetPictures replace the whole list.
        /// </summary>
        private readonly List<VorbisPicture> _pictureList = new List<VorbisPicture>();
        /// <summary>
        /// Rebuilt only by convertRatings after a successful load. SetRating writes the H2_RATING
        /// text but leaves this list as it was, so Rating and Ratings show the loaded values until
        /// the next load.
        /// </summary>
        private readonly List<Id3V2POPMFrame> _ratingsList = new List<Id3V2POPMFrame>();
        /// <summary>
        /// Set true by LoadFromStream when the header fails its checks, and false once the vendor
        /// name and field count pass.
        /// </summary>
        private bool invalidFile;
        /// <summary>
        /// Holds the offset argument as given, not an absolute position. With SeekOrigin.Current it
        /// is relative to where the stream stood before the call.
        /// </summary>
        private long offsetInStream;
        /// <summary>
        /// Null when the parameterless constructor is used and BindInterfaces has not been called.
        /// The custom-field members test for null and fall back to the default key lists.
        /// </summary>
        private ICustomFieldMapper _customFieldMapper;
        /// <summary>
        /// Passed as-is to the rating helper and to ImTrackNumber formatting. It may be null, as
        /// with _customFieldMapper.
        /// </summary>
        private IIMTagSettings _iimTagSettings;
        /// <summary>
        /// False makes SaveToStream write the VORBIS_TAG_ID prefix and replace VendorName before
        /// writing the block. True writes the block bare with the vendor name as it stands.
        /// </summary>
        public bool IsFlac { get; set; }
        #endregion

        /// <summary>
        /// Stream position just after the last field read. It is not updated when LoadFromStream
        /// returns early on a bad header.
        /// </summary>
        public long EndPosition { get; private set; }

        /// <summary>
        /// Gets all <see cref="VorbisPicture"/> that are bound to this <see cref="VorbisTag"/>.
        /// </summary>
        public List<VorbisPicture> PictureList => _pictureList;

        /// <summary>
        /// Gets a valud indicating if this instance has a pictures binded to it.
        /// </summary>
        public bool HasPictures => _pictureList.Count > 0;

        /// <summary>
        /// Gets and sets the name of the vendor that this tool uses.
        /// </summary>
        public string VendorName { get; set; }

        /// <summary>
        /// Creates a new instance of a <see cref="VorbisTag"/>
        /// </summary>
        public VorbisTag()
        {
        }

        /// <summary>
        /// Empties the three lists only. VendorName, IsFlac, EndPosition and the bound interfaces
        /// keep their values.
        /// </summary>
        public void Clear()
        {
            _commentFields.Clear();
            _pictureList.Clear();
            _ratingsList.Clear();
        }

        /// <summary>
        /// Adds a source field only when no field with the same key exists here, compared
        /// case-insensitively, so this tag's values win. For example, if this tag has ARTIST=A and
        /// the source has artist=B and GENRE=C, only GENRE=C is added. A key repeated in the source
        /// is added once, because its second copy finds the first.
        /// </summary>
        public void MergeWithTag(VorbisTag source)
        {
            foreach (PlainTagFrame item in source.Frames)
            {
                // Picture entries are skipped because this tag keeps pictures in _pictureList, not
                // as comment fields.
                if (item.Key.Equals("METADATA_BLOCK_PICTURE", StringComparison.InvariantCultureIgnoreCase))
                    continue;

                VorbisCommentField field =
                    _commentFields.FirstOrDefault(
                        x => x.Key.Equals(item.Key, StringComparison.InvariantCultureIgnoreCase));

                if (field == null)
                {
                    VorbisCommentField f = new VorbisCommentField {Key = item.Key, Content = item.Value};
                    _commentFields.Add(f);
                }
            }
        }

        /// <summary>
        /// Creates a new instance of a <see cref="VorbisTag"/>
        ///  with the given <see cref="IIMTagSettings"/> and mapped fields.
        /// </summary>
        public VorbisTag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            _customFieldMapper = customFieldMapper;
            _iimTagSettings = iimTagSettings;
        }

        /// <summary>
        /// Both members read these lazily, so the new settings and mapper take effect on the next
        /// read or write of a rating, track or custom field.
        /// </summary>
        public void BindInterfaces(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            _iimTagSettings = iimTagSettings;
            _customFieldMapper = customFieldMapper;
        }

        /// <summary>
        /// Matches the key case-insensitively and returns the first field's content, or an empty
        /// string when no field has that key.
        /// </summary>
        public string GetNamedTag(string key)
        {
            return getTextContent(key);
        }

        /// <summary>
        /// Parses H2_RATING text of the form "email=value;email=value" into POPM frames. For
        /// "a@b=196;128" it gives (a@b, 196) and ("", 128). A value that fails to parse becomes 0
        /// through TryParse. The cast to byte keeps only the low 8 bits, so 300 becomes 44.
        /// </summary>
        private void convertRatings()
        {
            _ratingsList.Clear();
            string result = getTextContent("H2_RATING");
            if (!string.IsNullOrEmpty(result))
            {
                // LoadFromStream joins repeated H2_RATING fields with ';', so each original field
                // becomes a separate segment here. An empty segment, as after a trailing ';',
                // still yields a frame with an empty email and rating 0.
                List<string> ratings = result.Split(';').ToList();
                foreach (string rating in ratings)
                {
                    // Splits at the first '=', so any later '=' stays in the rating text and makes
                    // its parse fail.
                    int index = rating.IndexOf('=');
                    if (index != -1)
                    {
                        string email = rating.Substring(0, index);
                        string ratingString = rating.Substring(index + 1);
                        int ratingVal;
                        Int32.TryParse(ratingString, out ratingVal);
                        Id3V2POPMFrame frame = new Id3V2POPMFrame("POPM");
                        frame.EMail = email;
                        frame.Rating = (byte) ratingVal;
                        _ratingsList.Add(frame);
                    }
                    else
                    {
                        int ratingVal;
                        Int32.TryParse(rating, out ratingVal);
                        Id3V2POPMFrame frame = new Id3V2POPMFrame("POPM");
                        frame.EMail = string.Empty;
                        frame.Rating = (byte) ratingVal;
                        _ratingsList.Add(frame);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one picture per offset, read in the order given. Earlier pictures are dropped
        /// even when offsets is empty.
        /// </summary>
        public void LoadVorbisPictures(Stream stream, List<long> offsets)
        {
            _pictureList.Clear();
            foreach (long offset in offsets)
            {
                VorbisPicture picture = new VorbisPicture();
                picture.LoadFromStream(stream, offset);
                _pictureList.Add(picture);
            }
        }

        /// <summary>
        /// Appends clones of every source field without checking for duplicates, and keeps the
        /// existing fields. When a key is in both tags, getters return this tag's earlier entry.
        /// </summary>
        public void CopyFrom(VorbisTag source)
        {
            foreach (VorbisCommentField field in source._commentFields)
            {
                VorbisCommentField clone = new VorbisCommentField {Key = field.Key, Content = field.Content};
                _commentFields.Add(clone);
            }
        }

        /// <summary>
        /// Same as CopyFrom, but only for source fields whose IsCopyNeeded is true.
        /// </summary>
        public void CopyNeededFields(VorbisTag source)
        {
            foreach (VorbisCommentField field in source._commentFields)
            {
                if (field.IsCopyNeeded)
                {
                    VorbisCommentField clone = new VorbisCommentField {Key = field.Key, Content = field.Content};
                    _commentFields.Add(clone);
                }
            }
        }

        /// <summary>
        /// Removes fields that are known and not replay-gain fields. Unknown keys and replay-gain
        /// fields stay in the list.
        /// </summary>
        public void ClearTag(bool preserveReplayGain)
        {
            _commentFields.RemoveAll(f => f.IsKnownField && !f.IsReplayGainField);
        }

        /// <summary>
        /// Each call goes through setString, which creates a missing key with empty content. After
        /// this call all ten keys are present in the list, and whether each is saved depends on
        /// that field's Exists.
        /// </summary>
        public void ClearOldFields()
        {
            setString("H2_RELEASE_TYPE", String.Empty);
            setString("H2_OBSCURE", String.Empty);
            setString("H2_CUSTOM_1", String.Empty);
            setString("H2_CUSTOM_2", String.Empty);
            setString("H2_CUSTOM_3", String.Empty);
            setString("H2_CUSTOM_4", String.Empty);
            setString("H2_CUSTOM_5", String.Empty);
            setString("H2_TAGGING_TIME", String.Empty);
            setString("H2_QUALITY", String.Empty);
            setString("H2_PART_OF_SERIES", String.Empty);
        }

        /// <summary>
        /// Expects the Vorbis comment layout at the seek target: an int32 vendor length, the vendor
        /// bytes, an int32 field count, then the fields.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current,
            int offset = 0)
        {
            offsetInStream = offset;
            // Fields are cleared before the header checks, so a rejected header leaves no fields.
            // The early returns skip convertRatings, so _ratingsList keeps whatever it held
            // before.
            _commentFields.Clear();
            stream.Seek(offset, seekOrigin);
            // leaveOpen is true, so disposing the reader does not close the caller's stream.
            using (BinaryReader br = new BinaryReader(stream, Encoding.ASCII, true))
            {
                int vendorLength = br.ReadInt32();
                // Rejects a negative length or one longer than the bytes left. With 20 bytes left
                // after the int, a length of 50 marks the file invalid before any chars are read.
                if (vendorLength < 0 || vendorLength > stream.Length - stream.Position)
                {
                    invalidFile = true;
                    return;
                }
                // The reader uses ASCII, so each byte becomes one char and vendorLength bytes give
                // vendorLength chars.
                VendorName = new string(br.ReadChars(vendorLength));
                int amountOfFields = br.ReadInt32();
                // A NUL inside the vendor name or more than 10000 fields marks the header invalid.
                // A negative count passes and simply runs the loop zero times.
                invalidFile = VendorName.IndexOf('\0') > -1 || amountOfFields > 10000;
                if (invalidFile)
                    return;

                for (int i = 0; i < amountOfFields; i++)
                {
                    VorbisCommentField commentField = new VorbisCommentField();
                    commentField.LoadFromStream(stream, false);
                    // Fields that load with a null or empty key are dropped.
                    if (!string.IsNullOrEmpty(commentField.Key))
                    {
                        // Matches keys exactly, so "Artist" and "ARTIST" stay separate. Repeated
                        // exact keys merge: ARTIST=A then ARTIST=B gives one field with content
                        // "A;B".
                        VorbisCommentField existingField =
                            _commentFields.FirstOrDefault(v => v.Key == commentField.Key);
                        if (existingField != null)
                        {
                            existingField.SetContent(existingField.Content + ";" + commentField.Content);
                        }
                        else
                            _commentFields.Add(commentField);
                    }
                }
            }
            // Runs after all fields are merged, so joined H2_RATING values become several rating
            // frames.
            convertRatings();

            EndPosition = stream.Position;
        }

        /// <summary>
        /// Writes the optional ID prefix, the vendor length and name, the field count, then each
        /// field whose Exists is true.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            IEnumerable<VorbisCommentField> existingFields = _commentFields.Where(k => k.Exists);
            // Counted before writing with the same Exists filter as the loop below, so the count
            // written matches the number of fields that follow.
            int amountExisting = existingFields.Count();

            // Besides writing the prefix, this overwrites VendorName on the instance, so Size and
            // Name afterwards report the fixed vendor string.
            if (!IsFlac)
            {
                byte[] vorbisConstantBytes = Encoding.ASCII.GetBytes(VorbisConstants.VORBIS_TAG_ID);
                stream.Write(vorbisConstantBytes, 0, vorbisConstantBytes.Length);
                VendorName = @"Xiph.Org libVorbis I 20020717";
            }

            using (BinaryWriter bw = new BinaryWriter(stream, Encoding.ASCII, true))
            {
                // ASCII gives one byte per char, so a length taken in chars equals the number of
                // bytes written after it.
                int vendorLength = VendorName.Length;
                bw.Write(vendorLength);
                byte[] vendorNameBytes = Encoding.ASCII.GetBytes(VendorName);
                stream.Write(vendorNameBytes, 0, vendorNameBytes.Length);

                bw.Write(amountExisting);

                // Fields go out in list order, which is load order followed by any keys added
                // later.
                foreach (VorbisCommentField existingField in _commentFields)
                {
                    if (existingField.Exists)
                    {
                        existingField.SaveToStream(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the comment block without any prefix and with the vendor name as loaded: vendor,
        /// field count, every field that Exists, then the extra fields (such as encoded pictures).
        /// </summary>
        public void SaveCommentsToStream(Stream stream, List<VorbisCommentField> extraFields)
        {
            // Extra fields go after this tag's own fields and are included in the count written
            // below.
            List<VorbisCommentField> fields = _commentFields.Where(k => k.Exists).ToList();
            fields.AddRange(extraFields);
            // The writer is disposed before the fields are written. Disposing flushes its buffer,
            // so the vendor and count reach the stream ahead of the field bytes, and leaveOpen
            // keeps the stream usable.
            using (BinaryWriter bw = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                // The length is the UTF-8 byte count, not the char count. "é" counts as 2 bytes,
                // and a null vendor is written as length 0.
                byte[] vendorNameBytes = Encoding.UTF8.GetBytes(VendorName ?? string.Empty);
                bw.Write(vendorNameBytes.Length);
                bw.Write(vendorNameBytes);
                bw.Write(fields.Count);
            }
            foreach (VorbisCommentField field in fields)
            {
                field.SaveToStream(stream);
            }
        }

        /// <summary>
        /// Removes every field with this key, compared case-insensitively.
        /// </summary>
        public void RemoveField(string key)
        {
            _commentFields.RemoveAll(k => k.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Writes every picture in list order. Nothing here writes a count or header for them.
        /// </summary>
        public void SavePicturesToStream(Stream stream)
        {
            foreach (VorbisPicture vorbisPicture in _pictureList)
            {
                vorbisPicture.SaveToStream(stream, true);
            }
        }

        #region Interfaces

        /// <summary>
        /// Returns the offset argument saved by the last LoadFromStream.
        /// </summary>
        public long OffsetInStream => offsetInStream;

        /// <summary>
        /// True when the list holds any field at all, even one whose own Exists is false. Pictures
        /// do not count.
        /// </summary>
        public bool Exists => _commentFields.Count > 0;
        public string Name => VendorName;

        public string Version => "N/A";

        /// <summary>
        /// Sums the vendor length int, vendor chars, the count int and FrameSize of each existing
        /// field. A 29-char vendor with fields of 20 and 15 bytes gives 4+29+4+35 = 72. The ID
        /// prefix and pictures are not included.
        /// </summary>
        public long Size
        {
            get
            {
                // A null vendor is replaced by an empty string as a side effect of reading Size.
                if (VendorName == null)
                    VendorName = string.Empty;
                int commentsSize = 4 + VendorName.Length + 4;
                //+ vendorString(4) + vendor name + # of comment Fields(4)
                foreach (VorbisCommentField vorbisCommentField in _commentFields)
                {
                    if (vorbisCommentField.Exists)
                    {
                        commentsSize += (int) vorbisCommentField.FrameSize;
                    }
                }

                return commentsSize;
            }
        }

        /// <summary>
        /// Matches keys exactly, unlike setString. SetField("artist", …) with an "ARTIST" field
        /// present adds a second field rather than updating it.
        /// </summary>
        public void SetField(string key, string content)
        {
            VorbisCommentField field = _commentFields.FirstOrDefault(k => k.Key == key);
            if (field != null)
                field.Content = content;
            else
            {
                field = new VorbisCommentField {Key = key, Content = content};
                _commentFields.Add(field);
            }
        }

        /// <summary>
        /// Case-insensitive search that returns the first match's content, or an empty string when
        /// none matches.
        /// </summary>
        private string getTextContent(string key)
        {
            VorbisCommentField field = _commentFields.FirstOrDefault(i =>
                i.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
            if (field != null)
                return field.Content;
            return string.Empty;
        }

        /// <summary>
        /// Tries the keys in list order with an exact case match and returns the first field found.
        /// A field that exists with empty content still ends the search, so later keys in the list
        /// are not tried.
        /// </summary>
        private string getContent(IEnumerable<string> list)
        {
            foreach (string tag in list)
            {
                VorbisCommentField field = _commentFields.FirstOrDefault(i => i.Key == tag);
                if (field != null)
                    return field.Content;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns Current and Total of -1 when no key in the list is present. Otherwise
        /// ImTrackNumber.Populate parses the content.
        /// </summary>
        private ImTrackNumber getTrackContent(IEnumerable<string> list)
        {
            ImTrackNumber track = new ImTrackNumber {Current = -1, Total = -1};
            string content = getContent(list);
            if (string.IsNullOrEmpty(content))
                return track;

            track.Populate(content);
            return track;
        }

        /// <summary>
        /// Returns -1 when the field is absent or empty, and 0 when the content does not parse,
        /// since TryParse sets its out value to 0. "abc" gives 0 and a missing field gives -1.
        /// </summary>
        private int getValue(IEnumerable<string> list)
        {
            string content = getContent(list);
            if (string.IsNullOrEmpty(content))
                return -1;

            int retVal = -1;
            Int32.TryParse(content, out retVal);
            return retVal;
        }

        /// <summary>
        /// An absent field gives a default ImDate rather than null.
        /// </summary>
        private ImDate getIMDate(IEnumerable<string> list)
        {
            string content = getContent(list);
            if (string.IsNullOrEmpty(content))
                return new ImDate();
            ImDate imDate = new ImDate();
            imDate.Populate(content);
            return imDate;
        }


        /// <summary>
        /// A field under the mapped key, matched case-insensitively, wins. When it is absent or
        /// empty, the default key list is searched instead.
        /// </summary>
        private string getCustomFrame(IEnumerable<string> list, string custKey)
        {
            string result = getTextContent(custKey);
            if (string.IsNullOrEmpty(result))
                result = getContent(list);

            return result;
        }

        #endregion

        #region ITagPropertyGetter

        /// <summary>
        /// Each string getter returns the first present key from its list in
        /// VorbisFrameMapper.FrameConverter, or an empty string when none is present.
        /// </summary>
        public string Artist => getContent(VorbisFrameMapper.FrameConverter.ArtistList);

        public string Title => getContent(VorbisFrameMapper.FrameConverter.TitleList);

        public string Album => getContent(VorbisFrameMapper.FrameConverter.AlbumList);

        public string Comment => getContent(VorbisFrameMapper.FrameConverter.CommentList);

        public string Genre => getContent(VorbisFrameMapper.FrameConverter.GenreList);

        public string ISRC => getContent(VorbisFrameMapper.FrameConverter.IsrcList);

        public string Lyrics => getContent(VorbisFrameMapper.FrameConverter.LyricsList);

        public string Subtitle => getContent(VorbisFrameMapper.FrameConverter.SubtitleList);

        public string AlbumArtist => getContent(VorbisFrameMapper.FrameConverter.AlbumArtistList);

        public string Remix => getContent(VorbisFrameMapper.FrameConverter.RemixList);

        public string ArtistSortOrder => getContent(VorbisFrameMapper.FrameConverter.ArtistSortOrderList);

        public string AlbumSortOrder => getContent(VorbisFrameMapper.FrameConverter.AlbumSortOrderList);

        public string TitleSortOrder => getContent(VorbisFrameMapper.FrameConverter.TitleSortOrderList);

        public string BandOrchestra => getContent(VorbisFrameMapper.FrameConverter.BandOrchestraList);

        public string Biography => getContent(VorbisFrameMapper.FrameConverter.BiographyList);

        public string Bpm => getContent(VorbisFrameMapper.FrameConverter.BpmList);

        public string Composer => getContent(VorbisFrameMapper.FrameConverter.ComposerList);

        public string Conductor => getContent(VorbisFrameMapper.FrameConverter.ConductorList);

        public string Copyright => getContent(VorbisFrameMapper.FrameConverter.CopyrightList);

        public string EncodedBy => getContent(VorbisFrameMapper.FrameConverter.EncodedByList);

        public string Lyricist => getContent(VorbisFrameMapper.FrameConverter.LyricistList);

        public string Mood => getContent(VorbisFrameMapper.FrameConverter.MoodList);

        public string OriginalFilename => getContent(VorbisFrameMapper.FrameConverter.OriginalFilenameList);

        public string Preference => getContent(VorbisFrameMapper.FrameConverter.PreferenceList);

        public string Publisher => getContent(VorbisFrameMapper.FrameConverter.PublisherList);

        public string Situation => getContent(VorbisFrameMapper.FrameConverter.SituationList);

        public string Studio => getContent(VorbisFrameMapper.FrameConverter.StudioList);

        public string Tempo => getContent(VorbisFrameMapper.FrameConverter.TempoList);

        public string OriginalTitle => getContent(VorbisFrameMapper.FrameConverter.OriginalTitleList);

        public string OriginalArtist => getContent(VorbisFrameMapper.FrameConverter.OriginalArtistList);

        public string ArtistUrl => getContent(VorbisFrameMapper.FrameConverter.ArtistUrlList);

        public string AudioFileUrl => getContent(VorbisFrameMapper.FrameConverter.AudioFileUrlList);

        public string OriginalLyricist => getContent(VorbisFrameMapper.FrameConverter.OriginalLyricistList);

        public string Language => getContent(VorbisFrameMapper.FrameConverter.LanguageList);

        public string PartOfSeries => getContent(VorbisFrameMapper.FrameConverter.PartOfSeriesList);

        public string Subtracks => getContent(VorbisFrameMapper.FrameConverter.SubtracksList);

        /// <summary>
        /// Uses the parsed track list first. When that gives 0 or less, TRACKNUMBER is parsed as a
        /// plain int. With no list match and TRACKNUMBER "7" the result is 7, while "7/12" fails
        /// the int parse and gives -1.
        /// </summary>
        public int CurrentTrack
        {
            get
            {
                int current = getTrackContent(VorbisFrameMapper.FrameConverter.TrackNumberList).Current;
                if (current <= 0)
                {
                    string trackString = getTextContent("TRACKNUMBER");
                    // A stored "0" parses and is returned as 0, not -1.
                    if (int.TryParse(trackString, out current))
                        return current;
                    else
                        return -1;
                }
                else
                    return current;
            }
        }

        /// <summary>
        /// Same order as CurrentTrack, with TRACKTOTAL as the fallback key.
        /// </summary>
        public int TotalTracks
        {
            get
            {
                int total = getTrackContent(VorbisFrameMapper.FrameConverter.TrackNumberList).Total;
                if (total <= 0)
                {
                    string trackString = getTextContent("TRACKTOTAL");
                    if (int.TryParse(trackString, out total))
                        return total;
                    else
                        return -1;
                }
                else
                    return total;
            }
        }

        /// <summary>
        /// Falls back to CDNUMBER, while SetCD writes its value under DISCNUMBER.
        /// </summary>
        public int CurrentCd
        {
            get
            {
                int current = getTrackContent(VorbisFrameMapper.FrameConverter.CdList).Current;
                if (current <= 0)
                {
                    string trackString = getTextContent("CDNUMBER");
                    if (int.TryParse(trackString, out current))
                        return current;
                    else
                        return -1;
                }
                else
                    return current;
            }
        }

        /// <summary>
        /// Tries the parsed CD list, then DISCTOTAL, CDCOUNT and TOTALDISCS in that order, and
        /// returns the first that parses. When none parses the result is -1.
        /// </summary>
        public int TotalCds
        {
            get
            {
                int total = getTrackContent(VorbisFrameMapper.FrameConverter.CdList).Total;
                if (total <= 0)
                {
                    string trackString = getTextContent("DISCTOTAL");
                    if (int.TryParse(trackString, out total))
                        return total;
                    else
                    {
                        trackString = getTextContent("CDCOUNT");
                        if (int.TryParse(trackString, out total))
                            return total;
                        else
                        {
                            trackString = getTextContent("TOTALDISCS");
                            if (int.TryParse(trackString, out total))
                                return total;
                            else
                                return -1;
                        }
                    }
                }
                else
                    return total;
            }
        }

        /// <summary>
        /// Computed on each read from the bound settings and the rating list built at load time.
        /// </summary>
        public int Rating => ImTagHelpers.GetRatingFromList(_iimTagSettings, _ratingsList);

        /// <summary>
        /// Exposes the live list itself, so it shows the ratings from the last load.
        /// </summary>
        public IEnumerable<IId3V2POPMFrame> Ratings => _ratingsList;

        /// <summary>
        /// Returns -1 when absent and 0 when unparseable, as with getValue.
        /// </summary>
        public int Obscure => getValue(VorbisFrameMapper.FrameConverter.ObscureList);

        public string AlbumSubtitle => getContent(VorbisFrameMapper.FrameConverter.AlbumSubtitleList);

        public string Media => getContent(VorbisFrameMapper.FrameConverter.MediaList);

        public string SoftwareSettings => getContent(VorbisFrameMapper.FrameConverter.SoftwareSettingsList);

        public string AlbumArtistSortOrder => getContent(VorbisFrameMapper.FrameConverter.AlbumArtistSortOrderList);


        /// <summary>
        /// With a mapper, the mapped key is tried before the default list. Without one, only the
        /// list is used. CustomTagField2 to CustomTagField10 follow the same pattern with their own
        /// map entry and list.
        /// </summary>
        public string CustomTagField1
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom1List, _customFieldMapper.CustomFieldMap1)
                : getContent(VorbisFrameMapper.FrameConverter.Custom1List);

        public string CustomTagField2
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom2List, _customFieldMapper.CustomFieldMap2)
                : getContent(VorbisFrameMapper.FrameConverter.Custom2List);

        public string CustomTagField3
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom3List, _customFieldMapper.CustomFieldMap3)
                : getContent(VorbisFrameMapper.FrameConverter.Custom3List);

        public string CustomTagField4
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom4List, _customFieldMapper.CustomFieldMap4)
                : getContent(VorbisFrameMapper.FrameConverter.Custom4List);

        public string CustomTagField5
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom5List, _customFieldMapper.CustomFieldMap5)
                : getContent(VorbisFrameMapper.FrameConverter.Custom5List);

        public string CustomTagField6
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom6List, _customFieldMapper.CustomFieldMap6)
                : getContent(VorbisFrameMapper.FrameConverter.Custom6List);

        public string CustomTagField7
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom7List, _customFieldMapper.CustomFieldMap7)
                : getContent(VorbisFrameMapper.FrameConverter.Custom7List);

        public string CustomTagField8
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom8List, _customFieldMapper.CustomFieldMap8)
                : getContent(VorbisFrameMapper.FrameConverter.Custom8List);


        public string CustomTagField9
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom9List, _customFieldMapper.CustomFieldMap9)
                : getContent(VorbisFrameMapper.FrameConverter.Custom9List);

        public string CustomTagField10
            => _customFieldMapper != null
                ? getCustomFrame(VorbisFrameMapper.FrameConverter.Custom10List, _customFieldMapper.CustomFieldMap10)
                : getContent(VorbisFrameMapper.FrameConverter.Custom10List);

        public string InitialKey => getContent(VorbisFrameMapper.FrameConverter.InitialKeyList);

        public string Albumversion => getContent(VorbisFrameMapper.FrameConverter.AlbumVersionList);

        public string ContentGroupDescription => getContent(VorbisFrameMapper.FrameConverter.ContentGroupDescriptionList);

        public string CommercialUrl => getContent(VorbisFrameMapper.FrameConverter.CommercialUrlList);

        public string RadioStationUrl => getContent(VorbisFrameMapper.FrameConverter.RadioStationUrlList);

        public string PublisherUrl => getContent(VorbisFrameMapper.FrameConverter.PublisherUrlList);

        public string InvolvedPeoples => getContent(VorbisFrameMapper.FrameConverter.InvolvedPeoplesList);

        public string MusicianCreditsList => getContent(VorbisFrameMapper.FrameConverter.MusicianCreditsList);

        public string Owner => getContent(VorbisFrameMapper.FrameConverter.OwnerList);

        public string ProducedNotice => getContent(VorbisFrameMapper.FrameConverter.ProducedNoticeList);

        public string CatalogNumber => getContent(VorbisFrameMapper.FrameConverter.CatalogNumberList);

        public string MultipleArtists => getContent(VorbisFrameMapper.FrameConverter.MultipleArtistList);

        public string Puid => getContent(VorbisFrameMapper.FrameConverter.PuidList);

        public string MusicBrainzArtistId => getContent(VorbisFrameMapper.FrameConverter.MbArtistIdList);

        public string MusicBrainzAlbumId => getContent(VorbisFrameMapper.FrameConverter.MbAlbumIdList);

        public string MusicBrainzRecordingId => getContent(VorbisFrameMapper.FrameConverter.MbRecordingIdList);

        public string AcoustIdFingerprint => getContent(VorbisFrameMapper.FrameConverter.AcoustIdFingerprintList);

        public string AcoustId => getContent(VorbisFrameMapper.FrameConverter.AcoustIdList);

        public string AccurateRipId => getContent(VorbisFrameMapper.FrameConverter.AccurateRipIdList);


        /// <summary>
        /// getValue's result goes through byte before the enum cast, so a missing field (-1)
        /// becomes (ReleaseTypes)255 and 300 becomes 44.
        /// </summary>
        public ReleaseTypes ReleaseType
        {
            get
            {
                int retVal = getValue(VorbisFrameMapper.FrameConverter.ReleaseTypeList);
                return (ReleaseTypes) (byte) retVal;
            }
        }

        /// <summary>
        /// Same byte cast as ReleaseType: an absent QUALITY gives (TrackQuality)255.
        /// </summary>
        public TrackQuality Quality
        {
            get
            {
                int retVal = getValue(VorbisFrameMapper.FrameConverter.QualityList);
                return (TrackQuality) (byte) retVal;
            }
        }

        /// <summary>
        /// Builds a new list on every read from MapToImPictureFrame. Changing that list does not
        /// change _pictureList.
        /// </summary>
        public List<ImPictureFrame> Pictures
        {
            get
            {
                List<ImPictureFrame> imPictures = new List<ImPictureFrame>();
                foreach (VorbisPicture vorbisPicture in _pictureList)
                {
                    ImPictureFrame imPict = vorbisPicture.MapToImPictureFrame();
                    imPictures.Add(imPict);
                }
                return imPictures;
            }
        }

        /// <summary>
        /// The date getters return a default ImDate when the field is absent, and otherwise let
        /// ImDate.Populate parse the content.
        /// </summary>
        public ImDate OriginalRecordingDate => getIMDate(VorbisFrameMapper.FrameConverter.OriginalRecordingDateList);

        public ImDate RecordingDate => getIMDate(VorbisFrameMapper.FrameConverter.RecordingDateList);

        public ImDate TaggingTime => getIMDate(VorbisFrameMapper.FrameConverter.TaggingTimeList);

        public ImDate ReleaseDate => getIMDate(VorbisFrameMapper.FrameConverter.ReleaseDateList);

        #endregion

        #region ITagPropertySetter

        /// <summary>
        /// Finds the first key match case-insensitively and updates it in place, so the field keeps
        /// its saved position. A new key is appended and is written after all loaded fields.
        /// </summary>
        private void setString(string key, string content)
        {
            VorbisCommentField field =
                _commentFields.FirstOrDefault(k => k.Key.Equals(key, StringComparison.InvariantCultureIgnoreCase));
            if (field != null)
                field.Content = content;
            else
            {
                field = new VorbisCommentField();
                field.Key = key;
                field.Content = content;
                _commentFields.Add(field);
            }
        }

        private void setInteger(string key, int content)
        {
            setString(key, content.ToString());
        }

        /// <summary>
        /// The date text comes from ImTagHelpers.GetDateTimeStringForSave with its flag set to
        /// false.
        /// </summary>
        private void setDate(string key, ImDate date)
        {
            setString(key, ImTagHelpers.GetDateTimeStringForSave(date, false));
        }

        /// <summary>
        /// Each setter writes one fixed key through setString, so an existing field with that key
        /// in any case is overwritten rather than duplicated.
        /// </summary>
        public void SetArtist(string artist)
        {
            setString("ARTIST", artist);
        }

        public void SetTitle(string title)
        {
            setString("TITLE", title);
        }

        public void SetAlbum(string album)
        {
            setString("ALBUM", album);
        }

        public void SetComment(string comment)
        {
            setString("COMMENT", comment);
        }

        public void SetGenre(string genre)
        {
            setString("GENRE", genre);
        }

        public void SetISRC(string isrc)
        {
            setString("ISRC", isrc);
        }

        public void SetLyrics(string lyrics)
        {
            setString("LYRICS", lyrics);
        }

        public void SetSubtitle(string subtitle)
        {
            setString("SUBTITLE", subtitle);
        }

        /// <summary>
        /// Writes both spellings of the key, so later lookups find the same value under either one.
        /// </summary>
        public void SetAlbumArtist(string albumArtist)
        {
            setString("ALBUM ARTIST", albumArtist);
            setString("ALBUMARTIST", albumArtist);
        }

        public void SetRemix(string remix)
        {
            setString("INTERPRETED, REMIXED, OR OTHERWISE MODIFIED BY", remix);
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            setString("ARTISTSORT", artistSortOrder);
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            setString("ALBUMSORTORDER", albumSortOrder);
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            setString("TITLESORTORDER", titleSortOrder);
        }

        public void SetBandOrchestra(string bandOrchestra)
        {
            setString("ENSEMBLE", bandOrchestra);
        }

        public void SetBiography(string biography)
        {
            setString("BIOGRAPHY", biography);
        }

        public void SetBpm(string bpm)
        {
            setString("BPM", bpm);
        }

        public void SetComposer(string composer)
        {
            setString("COMPOSER", composer);
        }

        public void SetConductor(string conductor)
        {
            setString("CONDUCTOR", conductor);
        }

        public void SetCopyright(string copyright)
        {
            setString("COPYRIGHT", copyright);
        }

        public void SetEncodedBy(string encodedBy)
        {
            setString("ENCODED-BY", encodedBy);
        }

        public void SetLyricist(string lyricist)
        {
            setString("LYRICIST", lyricist);
        }

        public void SetMood(string mood)
        {
            setString("MOOD", mood);
        }

        public void SetOriginalFilename(string originalFilename)
        {
            setString("ORIGINALFILENAME", originalFilename);
        }

        public void SetPreference(string preference)
        {
            setString("PREFERENCE", preference);
        }

        public void SetPublisher(string publisher)
        {
            setString("PUBLISHER", publisher);
        }

        public void SetSituation(string situation)
        {
            setString("SITUATION", situation);
        }

        public void SetStudio(string studio)
        {
            setString("LOCATION", studio);
        }

        public void SetTempo(string tempo)
        {
            setString("TEMPO", tempo);
        }

        public void SetOriginalTitle(string originalTitle)
        {
            setString("ORIGINALTITLE", originalTitle);
        }

        public void SetOriginalArtist(string originalArtist)
        {
            setString("ORIGINALARTIST", originalArtist);
        }

        public void SetArtistUrl(string artistUrl)
        {
            setString("AUTHORURL", artistUrl);
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            setString("AUDIOFILEURL", audioFileUrl);
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            setString("ORIGINALLYRICIST", originalLyricist);
        }

        public void SetLanguage(string language)
        {
            setString("LANGUAGE", language);
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            setString("PART_OF_SERIES", partOfSeries);
        }

        public void SetSubtracks(string subtracks)
        {
            setString("H2_SUBTRACKS", subtracks);
        }

        /// <summary>
        /// The text format of the track number comes from ImTrackNumber using the bound settings.
        /// </summary>
        public void SetTrack(ImTrackNumber track)
        {
            setString("TRACKNUMBER", track.ContentAsString(_iimTagSettings));
        }

        /// <summary>
        /// DISCTOTAL is written only when Total is above 0. A disc with Total 0 leaves any existing
        /// DISCTOTAL field unchanged.
        /// </summary>
        public void SetCD(ImTrackNumber cd)
        {
            setString("DISCNUMBER", cd.ContentAsString(_iimTagSettings));
            if (cd.Total > 0)
                setInteger("DISCTOTAL", cd.Total);
        }

        /// <summary>
        /// Builds "email=rating" pairs joined by ';'. Ratings (a, 196) and (b, 64) give
        /// "a=196;b=64". No ratings give an empty string. Only the text field changes, not
        /// _ratingsList.
        /// </summary>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            string result = string.Empty;
            foreach (IId3V2POPMFrame rating in ratings)
            {
                result += string.Format("{0}={1}", rating.EMail, rating.Rating);
                result += ";";
            }

            // Drops the ';' appended after the last pair.
            if (!string.IsNullOrEmpty(result))
                result = result.Substring(0, result.Length - 1);

            setString("H2_RATING", result);
        }

        public void SetObscure(int obscure)
        {
            setInteger("OBSCURE", obscure);
        }

        public void SetReleaseType(ReleaseTypes releaseType)
        {
            setInteger("RELEASE_TYPE", (int) releaseType);
        }

        public void SetQuality(TrackQuality quality)
        {
            setInteger("QUALITY", (int) quality);
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
            setString("ALBUMSUBTITLE", albumSubtitle);
        }

        public void SetMedia(string media)
        {
            setString("SOURCEMEDIA", media);
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            setString("ENCODING", softwareSettings);
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            setString("ALBUMARTISTSORT", albumArtistSortOrder);
        }

        /// <summary>
        /// Uses the mapped key when the mapper exists and gives a non-empty name, and otherwise
        /// uses CUSTOM_1. The other nine custom setters do the same with their own map entry and
        /// CUSTOM_n key.
        /// </summary>
        public void SetCustomTagField1(string customTagField1)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap1;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_1";

            setString(frame, customTagField1);
        }

        public void SetCustomTagField2(string customTagField2)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap2;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_2";

            setString(frame, customTagField2);
        }

        public void SetCustomTagField3(string customTagField3)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap3;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_3";

            setString(frame, customTagField3);
        }

        public void SetCustomTagField4(string customTagField4)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap4;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_4";

            setString(frame, customTagField4);
        }

        public void SetCustomTagField5(string customTagField5)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap5;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_5";

            setString(frame, customTagField5);
        }

        public void SetCustomTagField6(string customTagField6)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap6;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_6";

            setString(frame, customTagField6);
        }

        public void SetCustomTagField7(string customTagField7)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap7;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_7";

            setString(frame, customTagField7);
        }

        public void SetCustomTagField8(string customTagField8)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap8;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_8";

            setString(frame, customTagField8);
        }

        public void SetCustomTagField9(string customTagField9)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap9;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_9";

            setString(frame, customTagField9);
        }

        public void SetCustomTagField10(string customTagField10)
        {
            string frame = string.Empty;
            if (_customFieldMapper != null)
                frame = _customFieldMapper.CustomFieldMap10;

            if (string.IsNullOrEmpty(frame))
                frame = "CUSTOM_10";

            setString(frame, customTagField10);
        }

        public void SetInitialKey(string initialKey)
        {
            setString("INITIALKEY", initialKey);
        }

        public void SetAlbumversion(string albumversion)
        {
            setString("ALBUMVERSION", albumversion);
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            setString("CONTENTGROUPDESCRIPTION", contentGroupDescription);
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            setString("COMMERCIALURL", commercialUrl);
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            setString("RADIOSTATIONURL", radioStationUrl);
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            setString("PUBLISHERURL", publisherUrl);
        }

        public void SetInvolvedPeoples(string involvedPeoples)
        {
            setString("INVOLVEDPEOPLES", involvedPeoples);
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            setString("MUSICIANCREDITS", musicianCreditsList);
        }

        public void SetOwner(string owner)
        {
            setString("FILEOWNER", owner);
        }

        public void SetProducedNotice(string producedNotice)
        {
            setString("PRODUCEDNOTICE", producedNotice);
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            setString("LABELNO", catalogNumber);
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            setString("H2_MULTIPLE_ARTISTS", multipleArtists);
        }

        /// <summary>
        /// The date setters store ImDate text under a fixed key through setDate, with the same
        /// in-place replace as setString.
        /// </summary>
        public void SetOriginalRecordingDate(ImDate originalRecordingDate)
        {
            setDate("ORIGYEAR", originalRecordingDate);
        }

        public void SetRecordingDate(ImDate recordingDate)
        {
            setDate("DATE", recordingDate);
        }

        public void SetTaggingTime(ImDate taggingTime)
        {
            setDate("TAGGING_TIME", taggingTime);
        }

        public void SetReleaseDate(ImDate releaseDate)
        {
            setDate("RELEASEYEAR", releaseDate);
        }

        public void SetPuid(string puid)
        {
            setString("MUSICIP_PUID", puid);
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            setString("MUSICBRAINZ_ARTISTID", musicBrainzArtistId);
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            setString("MUSICBRAINZ_ALBUMID", musicBrainzAlbumId);
        }

        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            setString("MUSICBRAINZ_TRACKID", musicBrainzRecordingId);
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            setString("ACOUSTID_FINGERPRINT", acoustIdFingerprint);
        }

        public void SetAcoustId(string acoustId)
        {
            setString("ACOUSTID_ID", acoustId);
        }

        public void SetAccurateRipId(string accurateRipId)
        {
            setString("ACCURATERIPDISCID", accurateRipId);
        }

        /// <summary>
        /// Replaces all pictures with new VorbisPicture objects mapped from the frames. An empty
        /// list leaves the tag with no pictures.
        /// </summary>
        public void SetPictures(List<ImPictureFrame> pictures)
        {
            _pictureList.Clear();
            foreach (ImPictureFrame picture in pictures)
            {
                VorbisPicture vp = new VorbisPicture();
                vp.MapFromImPictureFrame(picture);
                _pictureList.Add(vp);
            }
        }

        #endregion

        #region ITagDictionary

        /// <summary>
        /// Returns a new snapshot of every field in list order, including fields whose Exists is
        /// false. Editing the returned frames does not change this tag.
        /// </summary>
        public List<PlainTagFrame> Frames
        {
            get
            {
                List<PlainTagFrame> retVal = new List<PlainTagFrame>();
                foreach (VorbisCommentField vorbisCommentField in _commentFields)
                {
                    retVal.Add(new PlainTagFrame(vorbisCommentField.Key, vorbisCommentField.Content, false));
                }

                return retVal;
            }
        }

        #endregion
    }
}
