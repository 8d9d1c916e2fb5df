/*
 * Reads, edits and writes an ID3v2 tag held as an in-memory list of frame objects. LoadFromStream
 * parses the tag header and, for major versions 3 and 4, walks the frames with many recovery steps
 * for malformed data, deduplicating and renaming frames as it adds them to frameList; other
 * versions are only measured and skipped. The property getters and Set methods read and change
 * frameList through small lookups keyed by frame ID or by TXXX/COMM description. SaveToStream
 * first runs a chain of normalising passes over frameList, then writes the header and frames, pads
 * up to PaddingSize and rewrites the header with the final size. TagModes, iimTagSettings and
 * customFieldMapper steer both directions, and the two settings objects may be null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ZalreLia.Abstractions;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;
using ZalreLia.Interfaces;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia.TagFormats
{
    public class Id3V2Tag : IBaseTag, ITagPropertyGetter, ITagPropertySetter, ITagDictionary
    {
        /// <summary>
        /// Set only by internalDecodeId3V22; together with _id3V22Size it makes Size report the
        /// skipped tag's length even though Exists is false for such tags.
        /// </summary>
        private bool _isId3V22;
        /// <summary>
        /// Header tag size plus 10, so it covers the header bytes as well as the frame area of a
        /// skipped tag.
        /// </summary>
        private int _id3V22Size;
        /// <summary>
        /// Stream position at the moment LoadFromStream was called, captured before the seek to the
        /// requested offset, and exposed through OffsetInStream.
        /// </summary>
        private int _offsetInStream;

        /// <summary>
        /// Target byte count compared against the stream position after all frames are written;
        /// when the written tag is shorter, zero bytes are appended until the tag reaches this size
        /// (see SaveToStream).
        /// </summary>
        public int PaddingSize { get; set; }

        /// <summary>
        /// True when SaveToStream wrote only the header, i.e. the stream sat at position 10 after
        /// the frame loop; in that case no padding is added and the header is not rewritten.
        /// </summary>
        public bool EmptyTagWritten { get; private set; }

        /// <summary>
        /// Resets the existence flags and drops every frame; the header object, version numbers,
        /// offset, PaddingSize and TagModes keep their values, so a following SaveToStream still
        /// uses the current modes.
        /// </summary>
        public void Clear()
        {
            _exists = false;
            _isId3V22 = false;
            frameList.Clear();
        }

        /// <summary>
        /// Holds the parsed header between load and save: its TagSize bounds the decode loop and
        /// its SizeOnDisc feeds Size, and SaveToStream updates it before each write.
        /// </summary>
        private readonly Id3V2InternalHeader id3V2InternalHeader = new Id3V2InternalHeader();
        /// <summary>
        /// Single ordered store of all frames; every getter, setter and save pass works on it, and
        /// SaveToStream writes frames in this order. Lookups return the first match, so the
        /// earliest frame of a key wins.
        /// </summary>
        private readonly List<Id3V2BaseTagFrame> frameList = new List<Id3V2BaseTagFrame>();
        /// <summary>
        /// True only when the last header read was valid and had a major version of 3 or 4.
        /// </summary>
        private bool _exists;
        private int majorVersion;
        private int minorVersion;

        /// <summary>
        /// Fast decoding ignores huge frames, such as images
        /// </summary>
        public bool FastDecoding;
        /// <summary>
        /// May stay null when the parameterless constructor is used; most code paths test for null
        /// and then fall back to default behaviour, such as the user name used for new POPM frames.
        /// </summary>
        private IIMTagSettings iimTagSettings;
        private ICustomFieldMapper customFieldMapper;

        /// <summary>
        /// Leaves both settings objects null; BindInterfaces can supply them later.
        /// </summary>
        public Id3V2Tag()
        {
        }

        public Id3V2Tag(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            this.iimTagSettings = iimTagSettings;
            this.customFieldMapper = customFieldMapper;
        }

        /// <summary>
        /// Replaces the settings objects after construction; calls made afterwards use the new
        /// instances, frames already decoded are not revisited.
        /// </summary>
        public void BindInterfaces(IIMTagSettings iimTagSettings, ICustomFieldMapper customFieldMapper)
        {
            this.iimTagSettings = iimTagSettings;
            this.customFieldMapper = customFieldMapper;
        }

        /// <summary>
        /// Flags that select how frames are decoded and saved; LoadFromStream sets TrueId3V24 from
        /// the version it finds, and the save passes read the other flags.
        /// </summary>
        public Id3V2TagModes TagModes;
        private string _activeFilename;

        /// <summary>
        /// Removes, for each of the four replay-gain descriptions, the first TXXX or WXXX frame
        /// whose description matches without regard to case; a second frame with the same
        /// description would remain.
        /// </summary>
        public void DeleteGainID3v2Tags()
        {
            Id3V2TXXXWXXXFrame f = FindTxxxFrame("REPLAYGAIN_TRACK_GAIN");
            if (f != null) frameList.Remove(f);

            f = FindTxxxFrame("REPLAYGAIN_TRACK_PEAK");
            if (f != null) frameList.Remove(f);

            f = FindTxxxFrame("REPLAYGAIN_ALBUM_GAIN");
            if (f != null) frameList.Remove(f);

            f = FindTxxxFrame("REPLAYGAIN_ALBUM_PEAK");
            if (f != null) frameList.Remove(f);
        }

        /// <summary>
        /// Parses an ID3v2 tag starting at offset, always measured from the beginning of the
        /// stream. The header is read first; only when it reports a valid tag are frames decoded,
        /// dispatching by major version.
        /// </summary>
        public void LoadFromStream(Stream stream, string filename, SeekOrigin seekOrigin = SeekOrigin.Current, int offset = 0)
        {
            // Recorded before seeking, so OffsetInStream is where the caller's stream stood, not
            // necessarily the offset argument.
            _offsetInStream = (int) stream.Position;
            _activeFilename = filename;

            stream.Seek(offset, SeekOrigin.Begin);

            // The reader is created with leaveOpen set to true, so disposing it at the end of the
            // block does not close the caller's stream.
            using (var reader = new BinaryReader(stream, Encoding.ASCII, true))
            {
                id3V2InternalHeader.LoadFromStream(stream);

                majorVersion = id3V2InternalHeader.MajorVersion;
                minorVersion = id3V2InternalHeader.MinorVersion;
                _exists = id3V2InternalHeader.ValidTag;
                // An invalid header leaves frameList as it was; callers that reuse an instance
                // should call Clear before loading another file.
                if (_exists)
                {
                    TagModes.TrueId3V24 = (majorVersion == 4);

                    // When the header's Experimental flag is set, the stream is moved forward by
                    // the length that Id3V2ExtendedHeader.Decode returns before frame decoding
                    // starts.
                    if (id3V2InternalHeader.Experimental)
                        reader.BaseStream.Seek((long) Id3V2ExtendedHeader.Decode(stream), SeekOrigin.Current);

                    // Major versions 3 and 4 are fully decoded; any other version, such as 2, is
                    // only skipped by internalDecodeId3V22, which leaves the tag marked as not
                    // existing.
                    if (majorVersion == 3 || majorVersion == 4)
                        internalDecode(reader);
                    else
                        internalDecodeId3V22(stream);
                }
            }
        }

        /// <summary>
        /// Writes header, frames and padding to the stream. The normalising passes below mutate
        /// frameList in place, so saving also changes what the getters return afterwards. The
        /// header is rewritten at position 0, so the tag must be written from the start of the
        /// stream.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            // The order of these passes matters: sort-order comparison and release-type mirroring
            // read TXXX frames that cleanupOldFields later empties.
            applyHeliumRatingToMmjbFrame();
            adjustSortOrderFieldsForSave();
            convertReleaseTypeToITunes();

            clearMmjbFields();
            cleanupOldFields();

            // The 2.3 downgrade runs only when neither compatible mode nor 2.4 saving is
            // requested; both operands are always evaluated because the non-short-circuit & is
            // used.
            if (!TagModes.CompatibleMode & !TagModes.SaveId3V24)
            {
                convertFramesToId3v23();
            }

            // The first header update uses the summed frame sizes only to decide whether anything
            // is written at all; the final size is set again below from the measured stream
            // position.
            id3V2InternalHeader.Update((int) calculateTotalTagSize(), TagModes);
            if (id3V2InternalHeader.TagSize > 0)
            {
                id3V2InternalHeader.SaveToStream(stream);

                sortAttachedPictures();

                // Frames whose Exists is false are skipped, so frames emptied by the earlier
                // passes may not reach the stream, depending on how each frame class reports
                // existence.
                foreach (Id3V2BaseTagFrame frame in frameList)
                {
                    if (frame.Exists)
                        frame.SaveToStream(stream, TagModes, iimTagSettings);
                }

                // A position of 10 means nothing beyond the 10-byte ID3v2 header was written.
                EmptyTagWritten = stream.Position == 10;

                if (!EmptyTagWritten)
                {
                    // Worked example with PaddingSize 4096: frames end at position 1010, so 1000
                    // frame bytes were written, 4096 - 1000 = 3096 zero bytes are appended, and
                    // the header is rewritten to declare 4096 bytes.
                    if (stream.Position < PaddingSize)
                    {
                        long paddingSize = PaddingSize - (stream.Position - 10);
                        id3V2InternalHeader.Update(PaddingSize, TagModes);
                        byte[] buffer = new byte[paddingSize];

                        stream.Write(buffer, 0, buffer.Length);

                        stream.Position = 0;
                        id3V2InternalHeader.SaveToStream(stream);
                    }
                    else
                    {
                        // Without room for padding the header declares exactly the frame bytes
                        // written, e.g. position 5010 gives a declared size of 5000.
                        id3V2InternalHeader.Update((int) stream.Position - 10, TagModes);
                        stream.Position = 0;
                        id3V2InternalHeader.SaveToStream(stream);
                    }
                }
                // Leaves the stream at its end so the caller can append audio data after the tag.
                stream.Seek(0, SeekOrigin.End);
            }
        }

        /// <summary>
        /// When SaveMMJBRating is set and a POPM frame exists, copies the first POPM rating,
        /// converted by Id3V2Helpers, into the preference COMM frame, creating that frame if
        /// missing.
        /// </summary>
        private void applyHeliumRatingToMmjbFrame()
        {
            // apply rating to mmjb_pref
            if (!TagModes.SaveMMJBRating)
                return;

            // Only the first POPM frame is used; frames for other users' e-mail values are ignored
            // here.
            Id3V2BaseTagFrame popmFrame = frameList.FirstOrDefault(k => k.Key == "POPM");
            if (popmFrame == null)
                return;

            Id3V2COMMFrame commFrame = findCommFrame("MusicMatch_Preference");
            if (commFrame != null)
                commFrame.Content = Id3V2Helpers.ConvertRatingToMmjbPreference(((Id3V2POPMFrame) popmFrame).Rating);
            else
            {
                // The new COMM frame uses the language code XXX and is appended at the end of
                // frameList.
                commFrame = new Id3V2COMMFrame("COMM")
                            {
                                Language = "XXX",
                                Description = "MusicMatch_Preference",
                                Content = Id3V2Helpers.ConvertRatingToMmjbPreference(((Id3V2POPMFrame) popmFrame).Rating)
                            };

                frameList.Add(commFrame);
            }
        }

        /// <summary>
        /// When SaveOnlyDifferingSortOrder is set, empties each sort-order text frame whose content
        /// equals its base field, e.g. TSOA "Blue" next to TALB "Blue" is emptied, while TSOA
        /// "Blue, The" is kept.
        /// </summary>
        private void adjustSortOrderFieldsForSave()
        {
            if (!TagModes.SaveOnlyDifferingSortOrder)
                return;

            // Comparisons use string.Equals, so they are ordinal and case-sensitive; "blue" and
            // "Blue" count as different.
            Id3V2BaseTagFrame tframe = findFrame("TSOA");
            if (tframe != null && tframe.Exists)
            {
                Id3V2TextFrame albumSortOrder = (Id3V2TextFrame) tframe;
                string albumCompare = getTextFrameContent("TALB");
                if (string.Equals(albumSortOrder.Content, albumCompare))
                    albumSortOrder.SetContent(string.Empty);
            }

            tframe = findFrame("TSOP");
            if (tframe != null && tframe.Exists)
            {
                Id3V2TextFrame artistSortOrder = (Id3V2TextFrame) tframe;
                string artistCompare = getTextFrameContent("TPE1");
                if (string.Equals(artistSortOrder.Content, artistCompare))
                    artistSortOrder.SetContent(string.Empty);

            }

            tframe = findFrame("TSOT");
            if (tframe != null && tframe.Exists)
            {
                Id3V2TextFrame titleSortOrder = (Id3V2TextFrame) tframe;
                string titleCompare = getTextFrameContent("TIT2");
                if (string.Equals(titleSortOrder.Content, titleCompare))
                    titleSortOrder.SetContent(string.Empty);
            }

            // The album-artist sort TXXX is compared with the AlbumArtist TXXX, not with TPE2, and
            // on a match the TXXX frame is removed rather than emptied.
            Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("#Helium Album Artist Sort Order");
            if (txxxFrame != null)
            {
                string heliumAlbumArtistSortContent = txxxFrame.Content;
                Id3V2TXXXWXXXFrame albumArtistTxxx = FindTxxxFrame("AlbumArtist");
                if (albumArtistTxxx != null)
                {
                    if (string.Equals(albumArtistTxxx.Content, heliumAlbumArtistSortContent))
                    {
                        frameList.Remove(txxxFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the album-artist sort TXXX and TSO2 in step, then, unless iimTagSettings disables
        /// it, derives the TCMP flag from the ReleaseType TXXX.
        /// </summary>
        private void convertReleaseTypeToITunes()
        {
            // A non-empty sort TXXX wins: its text is copied into TSO2, creating TSO2 if missing.
            Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("#Helium Album Artist Sort Order");
            if (txxxFrame != null && !string.IsNullOrEmpty(txxxFrame.Content))
            {
                Id3V2BaseTagFrame tagFrame = findFrame("TSO2");
                if (tagFrame == null)
                {
                    Id3V2TextFrame textFrame = new Id3V2TextFrame("TSO2");
                    textFrame.Content = txxxFrame.Content;
                    frameList.Add(textFrame);
                }
                else
                {
                    Id3V2TextFrame textFrame = (Id3V2TextFrame) tagFrame;
                    textFrame.Content = txxxFrame.Content;
                }
            }

            // If the sort TXXX exists but is empty, a non-empty TSO2 fills it instead, so the
            // value survives in both places.
            if (txxxFrame != null && string.IsNullOrEmpty(txxxFrame.Content))
            {
                Id3V2BaseTagFrame tagFrame = findFrame("TSO2");
                if (tagFrame != null)
                {
                    Id3V2TextFrame textFrame = (Id3V2TextFrame) tagFrame;
                    if (!string.IsNullOrEmpty(textFrame.Content))
                        txxxFrame.Content = textFrame.Content;
                }
            }

            // A null iimTagSettings does not stop the pass; only explicit settings with
            // StoreITunesTags false skip the TCMP handling.
            if (iimTagSettings != null)
            {
                if (!iimTagSettings.StoreITunesTags)
                    return;
            }

            bool flagITunesInCompatible = false;

            txxxFrame = FindTxxxFrame("ReleaseType");
            if (txxxFrame != null)
            {
                int intValue;
                ReleaseTypes releaseType = ReleaseTypes.Undefined;
                // Unparsable text leaves releaseType Undefined, which falls to the default branch
                // and removes TCMP.
                if (Int32.TryParse(txxxFrame.Content, out intValue))
                {
                    // The cast through byte keeps only the low eight bits in the default unchecked
                    // context, so "258" maps like "2".
                    releaseType = (ReleaseTypes) ((byte) intValue);
                }

                // Sampler and Compilation set TCMP to "1"; every other value, and a missing
                // ReleaseType TXXX, remove the first TCMP frame.
                switch (releaseType)
                {
                    case ReleaseTypes.Sampler:
                    case ReleaseTypes.Compilation:
                        //TFlag
                        Id3V2BaseTagFrame tFlag = findFrame("TCMP");
                        if (tFlag == null)
                        {
                            Id3V2TextFrame textFrame = new Id3V2TextFrame("TCMP") {Content = "1"};
                            frameList.Add(textFrame);
                        }
                        else
                        {
                            Id3V2TextFrame textFrame = (Id3V2TextFrame) tFlag;
                            textFrame.Content = "1";
                        }
                        break;
                    default:
                        //RemoveTFlag
                        flagITunesInCompatible = true;
                        break;
                }
            }
            else
            {
                flagITunesInCompatible = true;
            }

            if (flagITunesInCompatible)
            {
                Id3V2BaseTagFrame tFlag = findFrame("TCMP");
                if (tFlag != null)
                    frameList.Remove(tFlag);
            }
        }

        /// <summary>
        /// Empties the first COMM frame for each of the four listed descriptions; frames are
        /// emptied, not removed, and descriptions must match exactly.
        /// </summary>
        private void clearMmjbFields()
        {
            List<string> mmFieldList = new List<string>
                                         {
                                             "MusicMatch_Mood",
                                             "MusicMatch_Preference",
                                             "MusicMatch_Situation",
                                             "MusicMatch_Tempo"
                                         };

            foreach (string item in mmFieldList)
            {
                Id3V2COMMFrame commFrame = findCommFrame(item);
                if (commFrame != null)
                    commFrame.Content = string.Empty;
            }
        }

        /// <summary>
        /// Empties legacy fields before saving: the default custom-field TXXX for every slot that
        /// customFieldMapper redirects, a fixed list of older TXXX descriptions, and the listed
        /// mood COMM frame.
        /// </summary>
        private void cleanupOldFields()
        {
            List<string> mmFieldList = new List<string>
                                         {
                                             "MusicMatch_Mood"
                                         };

            List<string> appFieldList = new List<string>
                                          {
                                              "#Helium2 AlbumArtist",
                                              "#Helium Comment",
                                              "#Helium2 PartOfSeries",
                                              "#Helium Obscure",
                                              "#Helium2 ReleaseType",
                                              "MOOD"
                                          };

            // For a mapped slot, SetCustomTagFieldN writes to the mapped description, so the
            // default-named TXXX for that slot is emptied here; unmapped slots keep theirs.
            if (customFieldMapper != null)
            {
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap1))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 1");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap2))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 2");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap3))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 3");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap4))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 4");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap5))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 5");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap6))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 6");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap7))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 7");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap8))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 8");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap9))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 9");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
                if (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap10))
                {
                    Id3V2TXXXWXXXFrame txxx = FindTxxxFrame("#Helium Custom Field 10");
                    if (txxx != null)
                        txxx.Content = string.Empty;
                }
            }

            // FindTxxxFrame is case-insensitive, so these descriptions also match differently
            // cased frames, but only the first match per description is emptied.
            foreach (string item in appFieldList)
            {
                Id3V2TXXXWXXXFrame txxx = FindTxxxFrame(item);
                if (txxx != null)
                    txxx.Content = string.Empty;
            }

            foreach (string item in mmFieldList)
            {
                Id3V2COMMFrame commFrame = findCommFrame(item);
                if (commFrame != null)
                    commFrame.Content = string.Empty;
            }
        }

        /// <summary>
        /// Prepares frames for a 2.3 save: text frames with the listed keys have their content
        /// emptied, and TDRC and TDOR are renamed to TYER and TORY in place.
        /// </summary>
        private void convertFramesToId3v23()
        {
            foreach (Id3V2BaseTagFrame frame in frameList)
            {
                bool Unsyncronization = false;
                switch (frame.Key)
                {
                    case "TMCL":
                    case "TIPL":
                    case "TDRL":
                    case "TDTG":
                    case "TMOO":
                    case "TPRO":
                    case "TSOA":
                    case "TSOP":
                    case "TSOT":
                    case "TSST":
                        Unsyncronization = true;
                        break;
                    // Only the key changes; the content stays, so a TDRC of "2004-05-06" is saved
                    // as TYER with that same text.
                    case "TDRC":
                        frame.Key = "TYER";
                        break;
                    case "TDOR":
                        frame.Key = "TORY";
                        break;
                }

                // The cast requires every listed key to hold an Id3V2TextFrame, as the decoder and
                // setTextContent create them.
                if (Unsyncronization)
                    ((Id3V2TextFrame) frame).Content = string.Empty;
            }
        }

        /// <summary>
        /// Adds TotalFrameSize over every frame, including frames whose Exists is false and which
        /// SaveToStream later skips.
        /// </summary>
        private long calculateTotalTagSize()
        {
            long totalSize = 0;
            foreach (Id3V2BaseTagFrame frame in frameList)
            {
                totalSize += frame.TotalFrameSize;
            }
            return totalSize;
        }

        private void sortAttachedPictures()
        {
        }

        /// <summary>
        /// Gets the itunes TSO2
        /// </summary>
        public string ITunesTSO2
        {
            get
            {
                Id3V2BaseTagFrame frame = findFrame("TSO2");
                if (frame != null)
                    return ((Id3V2TextFrame) frame).Content;
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns a new list holding only COMM frames whose IsNative is true; changes to the list
        /// do not affect the tag, but changes to the frames in it do.
        /// </summary>
        public List<Id3V2COMMFrame> CommFrames
        {
            get
            {
                List<Id3V2COMMFrame> commFrames = new List<Id3V2COMMFrame>();
                foreach (Id3V2BaseTagFrame baseFrame in frameList)
                {
                    if (baseFrame is Id3V2COMMFrame)
                    {
                        Id3V2COMMFrame commFrame = (Id3V2COMMFrame) baseFrame;
                        if (commFrame.IsNative)
                            commFrames.Add(commFrame);
                    }
                }
                return commFrames;
            }
        }

        /// <summary>
        /// Replaces every native COMM frame with the given frames, appended at the end; non-native
        /// COMM frames stay. Each item must be an Id3V2COMMFrame, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        public void SetCommFrames(IEnumerable<IId3V2CommFrame> commFrames)
        {
            List<Id3V2COMMFrame> deleteS = new List<Id3V2COMMFrame>();
            foreach (Id3V2BaseTagFrame baseFrame in frameList)
            {
                if (baseFrame is Id3V2COMMFrame)
                {
                    Id3V2COMMFrame commFrame = (Id3V2COMMFrame)baseFrame;
                    if (commFrame.IsNative)
                        deleteS.Add(commFrame);
                }
            }

            foreach (Id3V2COMMFrame f in deleteS)
                frameList.Remove(f);

            foreach (IId3V2CommFrame commFrame in commFrames)
            {
                frameList.Add((Id3V2COMMFrame) commFrame);
            }
        }

        /// <summary>
        /// Like CommFrames, but for TXXX/WXXX frames; IsNative is judged with the current
        /// customFieldMapper, so binding a different mapper changes which frames appear.
        /// </summary>
        public List<Id3V2TXXXWXXXFrame> TxxxFrames
        {
            get
            {
                List<Id3V2TXXXWXXXFrame> txxxS = new List<Id3V2TXXXWXXXFrame>();
                foreach (Id3V2BaseTagFrame baseFrame in frameList)
                {
                    if (baseFrame is Id3V2TXXXWXXXFrame)
                    {
                        Id3V2TXXXWXXXFrame txxxFrame = (Id3V2TXXXWXXXFrame) baseFrame;
                        if (txxxFrame.IsNative(customFieldMapper))
                            txxxS.Add(txxxFrame);
                    }
                }
                return txxxS;
            }
        }

        /// <summary>
        /// Removes the native TXXX/WXXX frames and appends the given list; the native test must use
        /// the same mapper as TxxxFrames for a read-modify-write round trip to replace exactly what
        /// was read.
        /// </summary>
        public void SetTxxxFrames(List<Id3V2TXXXWXXXFrame> txxxFrames)
        {
            List<Id3V2TXXXWXXXFrame> deleteS = new List<Id3V2TXXXWXXXFrame>();
            foreach (Id3V2BaseTagFrame baseFrame in frameList)
            {
                if (baseFrame is Id3V2TXXXWXXXFrame)
                {
                    Id3V2TXXXWXXXFrame txxxFrame = (Id3V2TXXXWXXXFrame)baseFrame;
                    if (txxxFrame.IsNative(customFieldMapper))
                        deleteS.Add(txxxFrame);
                }
            }

            foreach (Id3V2TXXXWXXXFrame f in deleteS)
                frameList.Remove(f);

            foreach (Id3V2TXXXWXXXFrame txxxFrame in txxxFrames)
            {
                frameList.Add(txxxFrame);
            }
        }

        /// <summary>
        /// Counts native COMM frames and reports true only for two or more.
        /// </summary>
        public bool HasMultipleComments
        {
            get
            {
                int Count = 0;
                foreach (Id3V2BaseTagFrame baseFrame in frameList)
                {
                    if (baseFrame is Id3V2COMMFrame)
                    {
                        Id3V2COMMFrame commFrame = (Id3V2COMMFrame) baseFrame;
                        if (commFrame.IsNative)
                        { Count++; }
                    }
                }

                return Count > 1;
            }
        }

        /// <summary>
        /// Searches both TXXX and WXXX frames, as both use Id3V2TXXXWXXXFrame, and returns the
        /// first whose description matches ignoring case under the invariant culture, or null.
        /// </summary>
        public Id3V2TXXXWXXXFrame FindTxxxFrame(string desc)
        {
            foreach (Id3V2BaseTagFrame baseFrame in frameList)
            {
                if (baseFrame is Id3V2TXXXWXXXFrame)
                {
                    Id3V2TXXXWXXXFrame userTextFrame = (Id3V2TXXXWXXXFrame) baseFrame;
                    if (string.Equals(userTextFrame.Description, desc, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return userTextFrame;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// First frame with exactly this key, compared ordinally; later duplicates are never found.
        /// </summary>
        private Id3V2BaseTagFrame findFrame(string key)
        {
            return frameList.FirstOrDefault(k => k.Key == key);
        }

        /// <summary>
        /// Finds the POPM frame for a given e-mail value by exact comparison; the decoder uses it
        /// to keep only one rating per e-mail.
        /// </summary>
        private Id3V2POPMFrame findPopmFrame(string name)
        {
            IEnumerable<Id3V2BaseTagFrame> frames = frameList.Where(k => k.Key == "POPM");
            foreach (Id3V2BaseTagFrame frame in frames)
            {
                Id3V2POPMFrame popm = (Id3V2POPMFrame) frame;
                if (string.Equals(popm.EMail, name))
                    return popm;
            }
            return null;
        }

        /// <summary>
        /// Unlike FindTxxxFrame, the description comparison here is ordinal and case-sensitive.
        /// </summary>
        private Id3V2COMMFrame findCommFrame(string desc)
        {
            foreach (Id3V2BaseTagFrame baseFrame in frameList)
            {
                if (baseFrame is Id3V2COMMFrame)
                {
                    Id3V2COMMFrame commFrame = (Id3V2COMMFrame) baseFrame;
                    if (string.Equals(commFrame.Description, desc))
                    {
                        return commFrame;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches description and content both, so the decoder drops only fully identical comments
        /// and keeps comments that share a description.
        /// </summary>
        private Id3V2COMMFrame findCommFrameExact(string desc, string content)
        {
            foreach (Id3V2BaseTagFrame baseFrame in frameList)
            {
                if (baseFrame is Id3V2COMMFrame)
                {
                    Id3V2COMMFrame commFrame = (Id3V2COMMFrame) baseFrame;
                    if (string.Equals(commFrame.Description, desc) && string.Equals(commFrame.Content, content))
                    {
                        return commFrame;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when any APIC frame reports IncorrectMime; stops at the first such frame.
        /// </summary>
        public bool HasIncorrectApicMimeFrames
        {
            get
            {
                foreach (Id3V2BaseTagFrame basePicture in frameList)
                {
                    if (basePicture is Id3V2APICFrame)
                    {
                        Id3V2APICFrame picture = (Id3V2APICFrame) basePicture;
                        if (picture.IncorrectMime)
                            return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Frame loop for 2.3 and 2.4 tags. Each pass reads a frame header, applies recovery rules
        /// for known malformed layouts, then either consumes the body into a typed frame or moves
        /// the stream so the next pass resynchronises. The loop ends at the tag size, on padding,
        /// or through a break.
        /// </summary>
        private void internalDecode(BinaryReader reader)
        {
            // Decoding always starts from an empty list; frames set before a reload are lost.
            frameList.Clear();

            Id3V2FrameHeader id3V2FrameHeader = new Id3V2FrameHeader();
            
            // Set only from IsPadding checks; once true the loop condition stops further passes.
            bool Flag_Ende = false;
            
            long lLastPosition = 0;
            int lInvalidCount = 0;

            bool convertNORM = false;

            // TagSize is compared with the absolute stream position; the loop condition uses the
            // non-short-circuit &, so both sides are evaluated every pass.
            while (reader.BaseStream.Position < id3V2InternalHeader.TagSize & !Flag_Ende)
            {
                id3V2FrameHeader.LoadFromStream(reader, TagModes);

                // do not ask for padding, we are getting in a dead lock
                if (reader.BaseStream.Position == lLastPosition)
                {
                    // Counts passes that end where the previous one did; the counter is never
                    // reset, so after more than ten such passes in total the loop stops.
                    lInvalidCount++;
                    if (lInvalidCount > 10)
                    { break; }
                }
                
                lLastPosition = reader.BaseStream.Position;

                // For the key "PIC\0" the stream is moved back 11 bytes from where the header read
                // ended and the header is read again, so all later checks see the re-read key.
                if (id3V2FrameHeader.Key == "PIC\0")
                {
                    // Hat nur einen Buchstaben zu viel wird ein 4 Zeichen frame abgeschnitten
                    reader.BaseStream.Position = reader.BaseStream.Position - 11;
                    id3V2FrameHeader.LoadFromStream(reader, TagModes);
                }
                // An invalid key is either padding, which ends decoding, or noise: the stream is
                // moved back nine bytes, which resumes one byte further on when the header read
                // consumed the usual ten bytes.
                if (!Id3V2Helpers.IsValidId3V2Key(id3V2FrameHeader.Key))
                {
                    Flag_Ende = id3V2FrameHeader.IsPadding;

                    if (!Flag_Ende)
                        reader.BaseStream.Position = reader.BaseStream.Position - 9;
                }
                else
                {
                    // provides a workaround for some buggy 2.4 tags
                    if (id3V2FrameHeader.DataLengthIndicator)
                        reader.BaseStream.Position += 4;
                    
                    string testString;
                    long testPosition = 0;

                    // An NCON frame body is read without unsynchronisation and discarded, then the
                    // next four bytes are peeked without moving the stream; if they are not a
                    // valid frame key, decoding stops.
                    if (id3V2FrameHeader.Key == "NCON")
                    {
                        Id3V2UndefinedFrame unpackedFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, "");
                        unpackedFrame.LoadFromStream(reader.BaseStream, false);

                        testPosition = reader.BaseStream.Position;
                        testString = ImTagHelpers.GetFixedSizeString(reader.BaseStream, 4);
                        reader.BaseStream.Position = testPosition;
                        if (!ValidId3V2Frames.IsValid(testString))
                        {
                            break;
                        }
                    }

                    // MJCF bodies are read and dropped, so such frames never reach frameList and
                    // are not written back on save.
                    if (id3V2FrameHeader.Key == "MJCF")
                    {
                        // needed with some kind of buggy tags and ORCA, cannot decode until key is unknown
                        Id3V2UndefinedFrame unpackedFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, "");
                        unpackedFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                    }
                    else if (id3V2FrameHeader.Key == "WOAR" && id3V2FrameHeader.Size == 1)
                    {
                        // found old 2.0 file frames
                        reader.BaseStream.Position += 1;
                    }
                    else
                    {
                        //Hoerbuch Frames
                        if (id3V2FrameHeader.Key == "NORM")
                        {
                            // Marks the tag for the size recalculation in convertNORMTag after the
                            // loop, skips 86 bytes and reads the next header, renaming a "COM "
                            // key to COMM.
                            convertNORM = true;
                            // Seek to the next frame
                            reader.BaseStream.Position += 86;
                            // Frame 'NORM' extracted
                            id3V2FrameHeader.LoadFromStream(reader, TagModes);
                            if (id3V2FrameHeader.Key == "COM ")
                                id3V2FrameHeader.Key = "COMM";
                        }

                        //*********************** END ***************************
                        if (id3V2FrameHeader.Key == "\0\0MP" && id3V2FrameHeader.FirstFourBytesAsString == "3ext")
                        {
                            // move the stream pointer forward to the end of the tag
                            reader.BaseStream.Position += id3V2InternalHeader.TagSize;
                            // The three MP3 markers below end decoding after advancing the stream
                            // by the tag size from its current position.
                            break;
                        }

                        //*********************** END ***************************
                        if (id3V2FrameHeader.Key == "\0MP3")
                        {
                            // Seems to be Mp3.com Tag (found no official information)
                            reader.BaseStream.Position += id3V2InternalHeader.TagSize;
                            break;
                        }

                        //// *********************** END ***************************
                        if (id3V2FrameHeader.Key == "MP3e")
                        {
                            // Legt einen Header mit 0 bytes an nach 'MP3e'
                            // ersetze diese 3 Zeichen durch 0x00 und dann ist der Rest aus dem Weg

                            // Seems to be 2.5.3 Tag
                            reader.BaseStream.Position += id3V2InternalHeader.TagSize;
                            break;
                        }

                        // *********************** COMM ***************************
                        if (id3V2FrameHeader.Key == "COMM")
                        {
                            // A COMM header with size 2 is probed: two bytes are skipped and a
                            // test header read. A valid extended key replaces the current header;
                            // otherwise the stream returns 12 bytes, back to before the skip when
                            // the test header spanned ten bytes.
                            if (id3V2FrameHeader.Size == 2)
                            {
                                // Xing with emply COMM Frame
                                reader.BaseStream.Position += 2;
                                Id3V2FrameHeader testFrame = new Id3V2FrameHeader();
                                testFrame.LoadFromStream(reader, TagModes);
                                if (!ValidId3V2Frames.IsValidExtended(testFrame.Key))
                                    reader.BaseStream.Position -= 12;
                                else
                                {
                                    // Moving back ten bytes returns to where the test header
                                    // began, so the main header is reloaded with that following
                                    // frame instead of the empty comment.
                                    reader.BaseStream.Position -= 10;
                                    id3V2FrameHeader.LoadFromStream(reader, TagModes);
                                }
                            }
                        }
                        //*********************** Padding ***************************
                        if (id3V2FrameHeader.Key[0] == 0)
                        {
                            // A header whose key starts with a zero byte is treated as padding:
                            // the stream moves one byte and decoding ends.
                            reader.BaseStream.Position += 1;
                            break;
                        }
                        if (ValidId3V2Frames.IsValid(id3V2FrameHeader.FirstFourBytesAsString))
                        {
                            // If the header's first four bytes form a valid key, the stream moves
                            // back six bytes and the header is read again from there.
                            reader.BaseStream.Position -= 6;
                            id3V2FrameHeader.LoadFromStream(reader, TagModes);
                        }

                        //*********************** END ***************************
                        testPosition = reader.BaseStream.Position;
                        // Peeks the first four body bytes. If they already form a valid frame key,
                        // the whole block below is skipped and nothing is consumed, so the next
                        // pass reads a header from those bytes.
                        testString = ImTagHelpers.GetFixedSizeString(reader.BaseStream, 4);
                        reader.BaseStream.Position = testPosition;
                        if (!ValidId3V2Frames.IsValid(testString))
                        {
                            // A key that is neither experimental nor valid ends decoding, leaving
                            // the stream at the absolute tag size.
                            if (!Id3V2Helpers.IsExperimentalFrame(id3V2FrameHeader.Key) && !ValidId3V2Frames.IsValid(id3V2FrameHeader.Key))
                            {
                                reader.BaseStream.Seek(id3V2InternalHeader.TagSize, SeekOrigin.Begin);
                                break;
                            }
                            // Compressed frames are skipped
                            if (id3V2FrameHeader.Compression)
                            {
                                // Compressed frames are not decoded; their bodies are skipped and
                                // they vanish from frameList.
                                reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                            }
                            else
                            {
                                // With FastDecoding, frames listed by FastloadId3V2Frames are
                                // skipped unread, so they are absent from frameList and from any
                                // later save.
                                if (FastDecoding && FastloadId3V2Frames.IsFastloadFrame(id3V2FrameHeader.Key))
                                {
                                    reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                                }
                                else
                                {
                                    if (id3V2FrameHeader.Key == "APIC")
                                    {
                                        if (FastDecoding)
                                        {
                                            reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                                        }
                                        else
                                        {
                                            // Picture frames of 32 bytes or less are skipped
                                            // instead of decoded.
                                            if (id3V2FrameHeader.Size > 32)
                                            {
                                                // The decoded picture keeps a reference to
                                                // iimTagSettings through Session, which may be null.
                                                Id3V2APICFrame apicFrame = new Id3V2APICFrame(id3V2FrameHeader, "")
                                                {
                                                    Session =  iimTagSettings
                                                };
                                                
                                                apicFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                                frameList.Add(apicFrame);
                                            }
                                            else
                                                reader.BaseStream.Seek(id3V2FrameHeader.Size, SeekOrigin.Current);
                                        }
                                    }
                                    else if (id3V2FrameHeader.Key == "COMM")
                                    {
                                        Id3V2COMMFrame commFrame = new Id3V2COMMFrame(id3V2FrameHeader, "");
                                        // The comment frame receives the tag size before
                                        // LoadFromStream, for the frame's own use while reading.
                                        commFrame.TagSize = id3V2InternalHeader.TagSize;
                                        try
                                        {
                                            // A failure while reading a comment ends the whole
                                            // decode loop; frames decoded so far stay, and the
                                            // post-loop conversions still run.
                                            commFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                            Id3V2COMMFrame exactFrame = findCommFrameExact(commFrame.Description, commFrame.Content);
                                            if (exactFrame == null)
                                                frameList.Add(commFrame);
                                        }
                                        catch (Exception)
                                        {
                                            break;
                                        }
                                    }
                                    else if (id3V2FrameHeader.Key == "TXXX")
                                    {
                                        // TXXX frames are read fully, then possibly renamed or
                                        // converted before the duplicate check; addDescription
                                        // turns false only for the mood case.
                                        bool addDescription = true;
                                        Id3V2TXXXWXXXFrame txxxFrame = new Id3V2TXXXWXXXFrame(id3V2FrameHeader, "");
                                        txxxFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        // The old rating description is renamed and its value
                                        // passed through ImTagHelpers.UpsizeSmallRating, so only
                                        // the new description exists afterwards.
                                        if (txxxFrame.Description == "#Helium2 Rating")
                                        {
                                            txxxFrame.Description = "#Helium Rating";
                                            txxxFrame.Content = ImTagHelpers.UpsizeSmallRating(txxxFrame.Content);
                                        }

                                        else if (txxxFrame.Description == "MOOD")
                                        {
                                            // covert to real mood tag
                                            Id3V2BaseTagFrame testFrame = frameList.FirstOrDefault(k => k.Key == "TMOO");
                                            // A MOOD TXXX becomes a TMOO text frame only when no
                                            // TMOO frame exists yet; the TXXX itself is never
                                            // added.
                                            if (testFrame == null)
                                            {
                                                Id3V2TextFrame textFrame = new Id3V2TextFrame() {Key = "TMOO"};
                                                textFrame.SetContent( txxxFrame.Content);
                                                frameList.Add(textFrame);
                                            }
                                            addDescription = false;
                                        }

                                        if (addDescription)
                                        {
                                            // Duplicate check by description without regard to
                                            // case, against TXXX and WXXX alike, so the first
                                            // frame of a description wins.
                                            Id3V2TXXXWXXXFrame testFrame = FindTxxxFrame(txxxFrame.Description);
                                            if (testFrame == null)
                                                frameList.Add(txxxFrame);
                                        }
                                    }
                                    else if (id3V2FrameHeader.Key == "WXXX")
                                    {
                                        // WXXX frames share the TXXX class and duplicate check, so
                                        // a WXXX whose description equals an earlier TXXX is
                                        // dropped.
                                        Id3V2TXXXWXXXFrame txxxFrame = new Id3V2TXXXWXXXFrame(id3V2FrameHeader, "");
                                        txxxFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        Id3V2TXXXWXXXFrame testFrame = FindTxxxFrame(txxxFrame.Description);
                                        if (testFrame == null)
                                            frameList.Add(txxxFrame);
                                    }
                                    else if (id3V2FrameHeader.Key == "USLT")
                                    {
                                        // Lyrics, play-counter and unhandled frames are added
                                        // without any duplicate check.
                                        Id3V2USLTFrame usltFrame = new Id3V2USLTFrame(id3V2FrameHeader, "");
                                        usltFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        frameList.Add(usltFrame);
                                    }
                                    else if (id3V2FrameHeader.Key == "POPM")
                                    {
                                        Id3V2POPMFrame popmFrame = new Id3V2POPMFrame(id3V2FrameHeader, "");
                                        popmFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        // Ratings are deduplicated per e-mail value; the first
                                        // POPM for each e-mail is kept.
                                        Id3V2POPMFrame testFrame = findPopmFrame(popmFrame.EMail);
                                        if (testFrame == null)
                                            frameList.Add(popmFrame);
                                    }
                                    else if (id3V2FrameHeader.Key == "PCNT")
                                    {
                                        Id3V2PCNTFrame pcntFrame = new Id3V2PCNTFrame(id3V2FrameHeader, "");
                                        pcntFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        frameList.Add(pcntFrame);
                                    }
                                    else if (Id3V2WebFrames.IsWebFrame(id3V2FrameHeader.Key))
                                    {
                                        // URL frames are deduplicated by key, so only the first
                                        // WOAR, WCOM and so on is kept.
                                        Id3V2WebFrame webFrame = new Id3V2WebFrame(id3V2FrameHeader, "");
                                        webFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        Id3V2BaseTagFrame testFrame = frameList.FirstOrDefault(x => x.Key == id3V2FrameHeader.Key);
                                        if (testFrame == null)
                                            frameList.Add(webFrame);
                                    }
                                    else if (Id3V2Helpers.IsExperimentalFrame(id3V2FrameHeader.Key))
                                    {
                                        // experimental frames are kept as undefined frames
                                        if (id3V2FrameHeader.Size < 1024 * 1024 && id3V2FrameHeader.Size > 0)
                                        {
                                            // Experimental frames from 1 byte up to just under 1
                                            // MiB are kept as raw data; sizes outside that range
                                            // are not consumed here, so the next pass reads a
                                            // header from the body.
                                            Id3V2UndefinedFrame unknownSpecificationFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, "");
                                            unknownSpecificationFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                            frameList.Add(unknownSpecificationFrame);
                                        }
                                    }
                                    else if (Id3V2UnhandledFrames.IsUnhandledFrame(id3V2FrameHeader.Key))
                                    {
                                        Id3V2UndefinedFrame undefinedFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, "");
                                        undefinedFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        frameList.Add(undefinedFrame);
                                    }
                                    else if (Id3V2TextFrames.IsTextFrame(id3V2FrameHeader.Key))
                                    {
                                        // Text frames are deduplicated by key; a duplicate's body
                                        // has already been read, so the continue just moves to the
                                        // next frame.
                                        Id3V2TextFrame textFrame = new Id3V2TextFrame(id3V2FrameHeader, "");
                                        textFrame.LoadFromStream(reader.BaseStream, id3V2FrameHeader.Unsynchronization);
                                        Id3V2BaseTagFrame testFrame = frameList.FirstOrDefault(x => x.Key == id3V2FrameHeader.Key);
                                        if (testFrame == null)
                                            frameList.Add(textFrame);
                                        else
                                            continue;
                                    }
                                    else
                                    {
                                        // Unknown keys that are not padding go to
                                        // internalFrameConversion, which renames or converts old
                                        // keys or stores the frame raw.
                                        Flag_Ende = id3V2FrameHeader.IsPadding;
                                        if (!Flag_Ende)
                                        {
                                            internalFrameConversion(id3V2FrameHeader, reader);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Post-processing runs in this order on the finished list: multi-value TPE1, then
            // TXXX-to-standard-frame mappings, then the size correction for the NORM case.
            convertMultipleTpe1();
            convertMp3TagFields();

            //Hoerbuch Frames
            if (convertNORM)
                convertNORMTag(reader);
        }

        /// <summary>
        /// When the first TPE1 holds null-separated values, rewrites it comma-separated and, if no
        /// multiple-artists TXXX exists, adds one with a pipe before each comma.
        /// </summary>
        private void convertMultipleTpe1()
        {
            Id3V2BaseTagFrame tpe1Frame = frameList.FirstOrDefault(k => k.Key == "TPE1");
            if (tpe1Frame != null)
            {
                Id3V2TextFrame textFrame = (Id3V2TextFrame) tpe1Frame;
                string value = textFrame.Content;

                if (value.IndexOf('\0') != -1)
                {
                    // Example with "A\0B\0": Split gives "A", "B" and an empty string, joined to
                    // "A,B,".
                    string[] tokens = value.Split('\0');
                    string newValue = string.Join(",", tokens);

                    textFrame.SetContent(newValue);

                    Id3V2TXXXWXXXFrame multipleTxxx = FindTxxxFrame("#Helium Multiple Artists");
                    if (multipleTxxx == null)
                    {
                        multipleTxxx = new Id3V2TXXXWXXXFrame("TXXX") {Description = "#Helium Multiple Artists"};
                        // Continuing the example, "A,B," becomes "A|,B|," and dropping the last
                        // character yields "A|,B|".
                        string pipedValue = newValue.Replace(",", @"|,");
                        pipedValue = pipedValue.Substring(0, pipedValue.Length - 1);
                        multipleTxxx.Content = pipedValue;
                        frameList.Add(multipleTxxx);
                    }
                }
            }
        }

        /// <summary>
        /// Copies TXXX values into standard frames that are missing: SETSUBTITLE into TSST, and
        /// AlbumArtist into TPE2. The TXXX frames themselves remain.
        /// </summary>
        private void convertMp3TagFields()
        {
            // convert setsubtitle to tsst
            Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("SETSUBTITLE");
            if (txxxFrame != null)
            {
                Id3V2BaseTagFrame tagFrame = frameList.FirstOrDefault(k => k.Key == "TSST");
                if (tagFrame == null)
                {
                    Id3V2TextFrame textFrame = new Id3V2TextFrame("TSST");
                    textFrame.SetContent(txxxFrame.Content);
                    frameList.Add(textFrame);
                }
            }

            // convert mp3 albumartist to tpe2
            txxxFrame = FindTxxxFrame("AlbumArtist");
            if (txxxFrame != null)
            {
                Id3V2BaseTagFrame tagFrame = frameList.FirstOrDefault(k => k.Key == "TPE2");
                if (tagFrame == null)
                {
                    // TPE2 is only created when settings are absent or StoreITunesTags is true.
                    if (iimTagSettings == null || iimTagSettings.StoreITunesTags)
                    {
                        Id3V2TextFrame textFrame = new Id3V2TextFrame("TPE2");
                        textFrame.SetContent(txxxFrame.Content);
                        frameList.Add(textFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the tag size after a NORM frame was seen: starts after the last decoded
        /// frame, reads headers until one reports padding, then derives the size from the stream
        /// position. Relies on at least one frame having been decoded.
        /// </summary>
        private void convertNORMTag(BinaryReader reader)
        {
            //Hoerbuch Frames
            // calculate the Tag Size

            Id3V2BaseTagFrame tagFrame = frameList[frameList.Count-1];
            // The end of the last frame is its stored stream offset plus FrameSize.
            long offset = tagFrame.OffsetInStream + tagFrame.FrameSize;
                
            reader.BaseStream.Seek(offset, SeekOrigin.Begin);

            // Goto End of Tag ######
            Id3V2FrameHeader id3V2FrameHeader = new Id3V2FrameHeader();
            while (!id3V2FrameHeader.IsPadding)
                id3V2FrameHeader.LoadFromStream(reader, TagModes);

            // calculate the border
            offset = reader.BaseStream.Position - 6 - 10 - 1;
            // The border is the position reached minus 17 bytes in total; AdjustTagSize stores it
            // in the header, changing Size for this tag.
            id3V2InternalHeader.AdjustTagSize((int) offset);
        }

        /// <summary>
        /// Lots of fields were changed. This routine will help in converting.
        /// </summary>
        private void internalFrameConversion(Id3V2FrameHeader id3V2FrameHeader, BinaryReader reader)
        {
            // TCMP "1" is turned into a ReleaseType TXXX holding the Compilation number, unless a
            // ReleaseType TXXX already exists; the TCMP frame itself is never stored.
            if (id3V2FrameHeader.Key == "TCMP")
            {
                Id3V2TextFrame textFrame = new Id3V2TextFrame(id3V2FrameHeader, "");
                textFrame.LoadFromStream(reader.BaseStream, false);
                // Any other TCMP content, such as "0", is read and discarded without adding a
                // frame.
                if (textFrame.Content == "1")
                {
                    Id3V2TXXXWXXXFrame releaseTypeFrame = FindTxxxFrame("ReleaseType");
                    if (releaseTypeFrame == null)
                    {
                        releaseTypeFrame = new Id3V2TXXXWXXXFrame(id3V2FrameHeader, "TXXX")
                                             {
                                                 Description = "ReleaseType",
                                                 Content = ((byte)ReleaseTypes.Compilation).ToString()
                                             };
                        frameList.Add(releaseTypeFrame);
                    }
                }
            }
            else if (id3V2FrameHeader.Key == "TYER") // year conversion to tdrc
            {
                // TYER is stored as a TDRC frame when none exists; otherwise its body is skipped
                // so an earlier TDRC wins. TORY and IPLS below follow the same pattern into TDOR
                // and TIPL.
                Id3V2BaseTagFrame tagFrame = frameList.FirstOrDefault(k => k.Key == "TDRC");
                if (tagFrame == null)
                {
                    Id3V2TextFrame textFrame = new Id3V2TextFrame(id3V2FrameHeader, "TDRC");
                    textFrame.LoadFromStream(reader.BaseStream, false);
                    frameList.Add(textFrame);
                }
                else
                {
                    reader.BaseStream.Position += id3V2FrameHeader.Size;
                }
            }
            else if (id3V2FrameHeader.Key == "TORY")  // Year conversion to tdor
            {
                Id3V2BaseTagFrame tagFrame = frameList.FirstOrDefault(k => k.Key == "TDOR");
                if (tagFrame == null)
                {
                    Id3V2TextFrame textFrame = new Id3V2TextFrame(id3V2FrameHeader, "TDOR");
                    textFrame.LoadFromStream(reader.BaseStream, false);
                    frameList.Add(textFrame);
                }
                else
                {
                    reader.BaseStream.Position += id3V2FrameHeader.Size;
                }
            }
            else if (id3V2FrameHeader.Key == "IPLS") // change the old iplist key by the new one
            {
                Id3V2BaseTagFrame tagFrame = frameList.FirstOrDefault(k => k.Key == "TIPL");
                if (tagFrame == null)
                {
                    Id3V2TextFrame textFrame = new Id3V2TextFrame(id3V2FrameHeader, "TIPL");
                    textFrame.LoadFromStream(reader.BaseStream, false);
                    frameList.Add(textFrame);
                }
                else
                { 
                    reader.BaseStream.Position += id3V2FrameHeader.Size;
                }
            }
            else
            {
                // Sizes above 128 KiB or negative ones are treated as a misread header: the stream
                // moves back nine bytes, so the caller's next pass resynchronises nearby.
                if (id3V2FrameHeader.Size > 1024*128 || id3V2FrameHeader.Size < 0)
                {
                    reader.BaseStream.Position -= 9;
                    return;
                }

                // Remaining keys are kept as raw undefined frames, read without unsynchronisation.
                Id3V2UndefinedFrame undefinedFrame = new Id3V2UndefinedFrame(id3V2FrameHeader, "");
                undefinedFrame.LoadFromStream(reader.BaseStream, false);
                frameList.Add(undefinedFrame);
            }
        }

        /// <summary>
        /// Version 2 tags are not parsed: the stream is placed after header and frame area, and the
        /// tag is recorded only by its total size.
        /// </summary>
        private void internalDecodeId3V22(Stream stream)
        {
            frameList.Clear();
            // Example: a header size of 2000 puts the stream at 2010, the 10 header bytes
            // included.
            stream.Position = (id3V2InternalHeader.TagSize + 10);
            _isId3V22 = true;
            _id3V22Size = id3V2InternalHeader.TagSize + 10;
            _exists = false;
        }

        public long OffsetInStream
        {
            get { return _offsetInStream; }
        }

        public bool Exists
        {
            get { return _exists; }
        }

        public string Name
        {
            get { return "ID3v2"; }
        }

        public string Version
        {
            get { return string.Format(@"{0}.{1}", majorVersion, minorVersion); }
        }

        /// <summary>
        /// Returns the skipped 2.2 length first, then the header's SizeOnDisc for a decoded tag,
        /// else 0.
        /// </summary>
        public long Size
        {
            get
            {
                if (_isId3V22)
                    return _id3V22Size;
                if (_exists)
                    return id3V2InternalHeader.SizeOnDisc;
                
                return 0;
            }
        }

        #region IITagAccess Members

        /// <summary>
        /// An empty content string is passed to ImDate.Populate as well, so missing frames yield
        /// whatever an empty parse produces.
        /// </summary>
        private ZalreLia.Abstractions.Structs.ImDate getDate(string key)
        {
            string content = getTextFrameContent(key);
            ZalreLia.Abstractions.Structs.ImDate result = new ZalreLia.Abstractions.Structs.ImDate();
            result.Populate( content);
            return result;
        }

        /// <summary>
        /// A missing frame yields Current and Total of -1, so callers can tell missing from zero.
        /// </summary>
        private ZalreLia.Abstractions.Structs.ImTrackNumber getTrackNumber(string key)
        {
            ZalreLia.Abstractions.Structs.ImTrackNumber trackNumber = new ZalreLia.Abstractions.Structs.ImTrackNumber();
            Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == key);
            if (frame != null)
            { trackNumber.Populate( ((Id3V2TextFrame) frame).Content); }
            else
            {
                trackNumber.Current = -1;
                trackNumber.Total = -1;
            }
            return trackNumber;
        }

        /// <summary>
        /// The first frame with the key is cast to a text frame, so the key must belong to a frame
        /// created as Id3V2TextFrame; missing frames give an empty string, never null.
        /// </summary>
        private string getTextFrameContent(string key)
        {
            Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == key);
            if (frame != null)
            {
                return ((Id3V2TextFrame) frame).Content;
            }
            return string.Empty;
        }

        private string getCommFrameContent(string key)
        {
            Id3V2COMMFrame frame = findCommFrame(key);
            if (frame != null)
                return frame.Content;
            return string.Empty;
        }

        /// <summary>
        /// Casts to Id3V2WebFrame and returns its URL, or an empty string when the key is missing.
        /// </summary>
        private string getWebFrameContent(string key)
        {
            Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == key);
            if (frame != null)
            {
                return ((Id3V2WebFrame) frame).URL;
            }
            return string.Empty;
        }

        private string getTxxxFrameContent(string description)
        {
            Id3V2TXXXWXXXFrame frame = FindTxxxFrame(description);
            if (frame != null)
            {
                return frame.Content;
            }
            return string.Empty;
        }

        public string Artist
        {
            get { return getTextFrameContent("TPE1"); }
        }

        public string Title
        {
            get { return getTextFrameContent("TIT2"); }
        }

        public string Album
        {
            get { return getTextFrameContent("TALB"); }
        }

        public string Comment
        {
            get { return getTxxxFrameContent("Comment"); }
        }

        /// <summary>
        /// Non-empty TCON content is passed through Id3V2Helpers.TranslateGenre; empty content
        /// returns an empty string without translation.
        /// </summary>
        public string Genre
        {
            get
            {
                string content = getTextFrameContent("TCON");
                if (string.IsNullOrEmpty(content))
                    return string.Empty;

                return Id3V2Helpers.TranslateGenre(content);
            }
        }

        public string ISRC
        {
            get { return getTextFrameContent("TSRC"); }
        }

        /// <summary>
        /// The first USLT frame wins; a TXXX LYRICS frame is used only when no USLT exists, even if
        /// that USLT is empty.
        /// </summary>
        public string Lyrics
        {
            get
            {
                Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == "USLT");
                if (frame != null)
                    return ((Id3V2USLTFrame) frame).Content;
                else
                {
                    Id3V2TXXXWXXXFrame lyricsFrame = FindTxxxFrame("LYRICS");
                    if (lyricsFrame != null)
                        return lyricsFrame.Content;
                }
                return string.Empty;
            }
        }

        public string Subtitle
        {
            get { return getTextFrameContent("TIT3"); }
        }

        public string AlbumArtist
        {
            get
            {
                string content = getTextFrameContent("TPE2");
                // In compatible mode TPE2 is preferred and the TXXX descriptions are fallbacks; in
                // the other mode the AlbumArtist TXXX comes first, then TPE2, then the other two
                // descriptions. Empty contents are skipped at every step.
                if (TagModes.SaveInCompatibleID3v2Mode)
                {
                    Id3V2TXXXWXXXFrame mp3AlbumArtistFrame = FindTxxxFrame("AlbumArtist");
                    if (!string.IsNullOrEmpty(content))
                        return content;
                    else if (mp3AlbumArtistFrame != null && !string.IsNullOrEmpty(mp3AlbumArtistFrame.Content))
                        return mp3AlbumArtistFrame.Content;
                    else
                    {
                        mp3AlbumArtistFrame = FindTxxxFrame("Album Artist");
                        if (mp3AlbumArtistFrame != null && !string.IsNullOrEmpty(mp3AlbumArtistFrame.Content))
                            return mp3AlbumArtistFrame.Content;
                        else
                        {
                            mp3AlbumArtistFrame = FindTxxxFrame("#Helium2 AlbumArtist");
                            if (mp3AlbumArtistFrame != null && !string.IsNullOrEmpty(mp3AlbumArtistFrame.Content))
                                return mp3AlbumArtistFrame.Content;
                        }
                    }
                }
                else
                {
                    Id3V2TXXXWXXXFrame txxxAlbumArtistFrame = FindTxxxFrame("AlbumArtist");
                    if (txxxAlbumArtistFrame != null && !string.IsNullOrEmpty(txxxAlbumArtistFrame.Content))
                        return txxxAlbumArtistFrame.Content;

                    if (!string.IsNullOrEmpty(content))
                        return content;
                    
                    txxxAlbumArtistFrame = FindTxxxFrame("Album Artist");
                    if (txxxAlbumArtistFrame != null && !string.IsNullOrEmpty(txxxAlbumArtistFrame.Content))
                        return txxxAlbumArtistFrame.Content;

                    txxxAlbumArtistFrame = FindTxxxFrame("#Helium2 AlbumArtist");
                    if (txxxAlbumArtistFrame != null && !string.IsNullOrEmpty(txxxAlbumArtistFrame.Content))
                        return txxxAlbumArtistFrame.Content;
                }
                return string.Empty;
            }
        }

        public string Remix
        {
            get { return getTextFrameContent("TPE4"); }
        }

        public string ArtistSortOrder
        {
            get { return getTextFrameContent("TSOP"); }
        }

        public string AlbumSortOrder
        {
            get { return getTextFrameContent("TSOA"); }
        }

        public string TitleSortOrder
        {
            get { return getTextFrameContent("TSOT"); }
        }

        /// <summary>
        /// Reads the same TPE2 frame as AlbumArtist, so both values can change together.
        /// </summary>
        public string BandOrchestra
        {
            get
            {
                return getTextFrameContent("TPE2");
            }
        }

        // Biography
        // MusicMatch_Bio
        public string Biography
        {
            get
            {
                Id3V2COMMFrame comment = findCommFrame("MusicMatch_Bio");
                if (comment != null)
                    return comment.Content;

                return string.Empty;
            }
        }

        public string Bpm
        {
            get
            {
                
                return  getTextFrameContent("TBPM");
            }
        }

        public string Composer
        {
            get { return getTextFrameContent("TCOM"); }
        }

        public string Conductor
        {
            get { return getTextFrameContent("TPE3"); }
        }

        public string Copyright
        {
            get { return getTextFrameContent("TCOP"); }
        }

        public string EncodedBy
        {
            get { return getTextFrameContent("TENC"); }
        }

        public string Lyricist
        {
            get { return getTextFrameContent("TEXT"); }
        }

        /// <summary>
        /// TMOO wins; the mood COMM frame is used only when TMOO is missing or empty.
        /// </summary>
        public string Mood
        {
            get
            {
                string moodContent = getTextFrameContent("TMOO");
                if (string.IsNullOrEmpty(moodContent))
                {
                    Id3V2COMMFrame commFrame = findCommFrame("MusicMatch_Mood");
                    if (commFrame != null)
                        return commFrame.Content;
                    return string.Empty;
                }
                return moodContent;
            }
        }

        public string OriginalFilename
        {
            get { return getTextFrameContent("TOFN"); }
        }

        /// <summary>
        /// A TXXX frame is preferred over the COMM frame even when its content is empty; Situation
        /// and Tempo follow the same order.
        /// </summary>
        public string Preference
        {
            get
            {
                Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("PREFERENCE");
                if (txxxFrame != null)
                    return txxxFrame.Content;

                Id3V2COMMFrame commFrame = findCommFrame("MusicMatch_Preference");
                if (commFrame != null)
                    return commFrame.Content;
                
                return string.Empty;
            }
        }

        public string Publisher
        {
            get { return getTextFrameContent("TPUB"); }
        }

        public string Situation
        {
            get
            {
                Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("SITUATION");
                if (txxxFrame != null)
                    return txxxFrame.Content;

                Id3V2COMMFrame commFrame = findCommFrame("MusicMatch_Situation");
                if (commFrame != null)
                    return commFrame.Content;

                return string.Empty;
            }
        }

        public string Studio
        {
            get { return getTextFrameContent("TSTU"); }
        }

        public string Tempo
        {
            get
            { 
                Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("TEMPO");
                if (txxxFrame != null)
                    return txxxFrame.Content;

                Id3V2COMMFrame commFrame = findCommFrame("MusicMatch_Tempo");
                if (commFrame != null)
                    return commFrame.Content;

                return string.Empty;
            }
        }

        public string OriginalTitle
        {
            get { return getTextFrameContent("TOAL"); }
        }

        public string OriginalArtist
        {
            get { return getTextFrameContent("TOPE"); }
        }

        public string ArtistUrl
        {
            get { return getWebFrameContent("WOAR"); }
        }

        public string AudioFileUrl
        {
            get { return getWebFrameContent("WOAF"); }
        }

        public string OriginalLyricist
        {
            get { return getTextFrameContent("TOLY"); }
        }

        public string Language
        {
            get { return getTextFrameContent("TLAN"); }
        }

        /// <summary>
        /// The first description found wins, even with empty content.
        /// </summary>
        public string PartOfSeries
        {
            get
            {
                Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("PartOfSeries");
                if (txxxFrame != null)
                    return txxxFrame.Content;
                txxxFrame = FindTxxxFrame("#Helium2 PartOfSeries");
                if (txxxFrame != null)
                    return txxxFrame.Content;
                
                return string.Empty;
            }
        }

        public string Subtracks
        {
            get
            {
                Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("#Helium2 MixTag");
                if (txxxFrame != null)
                    return txxxFrame.Content;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the current track index
        /// </summary>
        public int CurrentTrack
        {
            get { return getTrackNumber("TRCK").Current; }
        }

        /// <summary>
        /// Gets the number of tracks on the album
        /// </summary>
        public int TotalTracks
        {
            get { return getTrackNumber("TRCK").Total; }
        }

        /// <summary>
        /// Gets the current cd number
        /// </summary>
        public int CurrentCd
        {
            get { return getTrackNumber("TPOS").Current; }
        }

        /// <summary>
        /// Gets the number of CDs in the set
        /// </summary>
        public int TotalCds
        {
            get { return getTrackNumber("TPOS").Total; }
        }


        private List<Id3V2POPMFrame> ratingList()
        {
            IEnumerable<Id3V2BaseTagFrame> ratingS = frameList.Where(k => k.Key == "POPM");
            List<Id3V2POPMFrame> ratingSList = new List<Id3V2POPMFrame>();

            foreach (Id3V2BaseTagFrame rating in ratingS)
            {
                ratingSList.Add((Id3V2POPMFrame) rating);
            }

            return ratingSList;
        }

        public int Rating
        {
            get { return ImTagHelpers.GetRatingFromList(iimTagSettings, ratingList()); }
        }

        public IEnumerable<IId3V2POPMFrame> Ratings
        {
            get
            {
                List<Id3V2POPMFrame> ratingS = new List<Id3V2POPMFrame>();
                foreach (Id3V2BaseTagFrame rating in frameList)
                {
                    if (rating.Key == "POPM")
                        ratingS.Add((Id3V2POPMFrame) rating);
                }
                return ratingS;
            }
        }

        /// <summary>
        /// The Obscure TXXX is tried first and the older description only when the first gives no
        /// text; unparsable text yields 0, as does a missing frame.
        /// </summary>
        public int Obscure
        {
            get
            {
                string obscureString = "";

                Id3V2TXXXWXXXFrame frame = FindTxxxFrame("Obscure");
                if (frame != null)
                    obscureString = frame.Content;

                if (obscureString == string.Empty)
                {
                    frame = FindTxxxFrame("#Helium Obscure");
                    if (frame != null)
                        obscureString = frame.Content;
                }

                if (obscureString != string.Empty)
                {
                    int returnValue;
                    if (int.TryParse(obscureString, out returnValue))
                        return returnValue;
                    return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// Tries three TXXX descriptions in order, skipping empty ones, then parses the first
        /// non-empty value.
        /// </summary>
        public ReleaseTypes ReleaseType
        {
            get
            {
                string content = getTxxxFrameContent("ReleaseType");
                if (string.IsNullOrEmpty(content))
                    content = getTxxxFrameContent("#Helium2 ReleaseType");
                if (string.IsNullOrEmpty(content))
                    content = getTxxxFrameContent("H2_RELEASE_TYPE");
                int releaseIndex;
                if (int.TryParse(content, out releaseIndex))
                {
                    // Parsed values are truncated through byte, matching
                    // convertReleaseTypeToITunes, so numbers above 255 wrap.
                    return (ReleaseTypes) ((byte)releaseIndex);
                }

                return ReleaseTypes.Undefined;
            }
        }

        /// <summary>
        /// Maps the quality COMM content through Id3V2Helpers.MapQuality; a missing frame gives
        /// Undefined.
        /// </summary>
        public TrackQuality Quality
        {
            get
            {
                Id3V2COMMFrame commFrame = findCommFrame("Songs-DB_Preference");
                if (commFrame != null)
                {
                    return Id3V2Helpers.MapQuality(commFrame.Content);
                }
                return TrackQuality.Undefined;
            }
        }

        public string AlbumSubtitle
        {
            get { return getTextFrameContent("TSST"); }
        }

        public string Media
        {
            get { return Id3V2Helpers.MapMedia(getTextFrameContent("TMED")); }
        }

        public string SoftwareSettings
        {
            get { return getTextFrameContent("TSSE"); }
        }

        /// <summary>
        /// The sort-order TXXX wins when non-empty; TSO2 is the fallback.
        /// </summary>
        public string AlbumArtistSortOrder
        {
            get
            {
                string content = getTxxxFrameContent("#Helium Album Artist Sort Order");
                if (string.IsNullOrEmpty(content))
                    content = getTextFrameContent(@"TSO2");
                return content;
            }
        }

        /// <summary>
        /// Lookup order: the mapped name as COMM, then as TXXX, then the first default description,
        /// then the second. Example: mapping "Mix" with an empty COMM "Mix" and TXXX "Mix" set to
        /// "Club" returns "Club".
        /// </summary>
        private string internalGetCustomField(string custom, string f1, string f2)
        {
            string returnValue = string.Empty;
            if (!string.IsNullOrEmpty(custom))
            { 
                returnValue = getCommFrameContent(custom);
                if (string.IsNullOrEmpty(returnValue))
                    returnValue = getTxxxFrameContent(custom);
            }
            if (string.IsNullOrEmpty(returnValue))
                returnValue = getTxxxFrameContent(f1);
            if (string.IsNullOrEmpty(returnValue))
                returnValue = getTxxxFrameContent(f2);

            return returnValue;
        }

        /// <summary>
        /// Without a mapper, only the two default descriptions are consulted; the other custom
        /// fields follow the same pattern.
        /// </summary>
        public string CustomTagField1
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap1, "#Helium Custom Field 1", "Songs-DB_Custom1");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 1", "Songs-DB_Custom1");
            }
        }

        public string CustomTagField2
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap2, "#Helium Custom Field 2", "Songs-DB_Custom2");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 2", "Songs-DB_Custom2");
            }
        }

        public string CustomTagField3
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap3, "#Helium Custom Field 3", "Songs-DB_Custom3");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 3", "Songs-DB_Custom3");
            }
        }

        public string CustomTagField4
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap4, "#Helium Custom Field 4", "Songs-DB_Custom4");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 4", "Songs-DB_Custom4");
            }
        }

        public string CustomTagField5
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap5, "#Helium Custom Field 5", "Songs-DB_Custom5");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 5", "Songs-DB_Custom5");
            }
        }

        public string CustomTagField6
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap6, "#Helium Custom Field 6", "Songs-DB_Custom6");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 6", "Songs-DB_Custom6");
            }
        }

        public string CustomTagField7
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap7, "#Helium Custom Field 7", "Songs-DB_Custom7");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 7", "Songs-DB_Custom7");
            }
        }

        public string CustomTagField8
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap8, "#Helium Custom Field 8", "Songs-DB_Custom8");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 8", "Songs-DB_Custom8");
            }
        }

        public string CustomTagField9
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap9, "#Helium Custom Field 9", "Songs-DB_Custom9");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 9", "Songs-DB_Custom9");
            }
        }

        public string CustomTagField10
        {
            get
            {
                if (customFieldMapper != null)
                    return internalGetCustomField(customFieldMapper.CustomFieldMap10, "#Helium Custom Field 10", "Songs-DB_Custom10");
                return internalGetCustomField(string.Empty, "#Helium Custom Field 10", "Songs-DB_Custom10");
            }
        }

        public string InitialKey
        {
            get { return getTextFrameContent("TKEY"); }
        }

        public string Albumversion
        {
            get { return getTxxxFrameContent("AlbumVersion"); }
        }

        public string ContentGroupDescription
        {
            get { return getTextFrameContent("TIT1"); }
        }

        public string CommercialUrl
        {
            get { return getWebFrameContent("WCOM"); }
        }

        public string RadioStationUrl
        {
            get { return getWebFrameContent("WORS"); }
        }

        public string PublisherUrl
        {
            get { return getWebFrameContent("WPUB"); }
        }

        public string InvolvedPeoples
        {
            get
            {
                string content = getTextFrameContent("TIPL");
                // Stored entries are null-separated; each separator becomes CRLF for display, and
                // SetInvolvedPeoples reverses this.
                return content.Replace("\0", "\r\n");
            }
        }

        public string MusicianCreditsList
        {
            get
            {
                string content = getTextFrameContent("TMCL");
                return content.Replace("\0", "\r\n");
            }
        }

        public string Owner
        {
            get { return getTextFrameContent("TOWN"); }
        }

        public string ProducedNotice
        {
            get { return getTextFrameContent("TPRO"); }
        }

        public string CatalogNumber
        {
            get { return getCommFrameContent("Catalog Number"); }
        }

        public string MultipleArtists
        {
            get { return getTxxxFrameContent("#Helium Multiple Artists"); }
        }

        public string Puid
        {
            get { return getTxxxFrameContent("MusicIP PUID"); }
        }

        public string MusicBrainzArtistId
        {
            get { return getTxxxFrameContent("MusicBrainz Artist Id"); }
        }

        public string MusicBrainzAlbumId
        {
            get { return getTxxxFrameContent("MusicBrainz Album Id"); }
        }

        public string MusicBrainzRecordingId
        {
            get { return getTxxxFrameContent("MusicBrainz Recording Id"); }
        }

        public string AcoustIdFingerprint
        {
            get { return getTxxxFrameContent("Acoustid Fingerprint"); }
        }

        public string AcoustId
        {
            get { return getTxxxFrameContent("Acoustid Id"); }
        }

        public string AccurateRipId
        {
            get { return getTxxxFrameContent("AccurateRipDiscID"); }
        }
        #endregion

        /// <summary>
        /// Each APIC frame is converted by MapToImPictureFrame into a new list in tag order.
        /// </summary>
        public List<ZalreLia.Abstractions.Types.ImPictureFrame> Pictures
        {
            get
            {
                List<ZalreLia.Abstractions.Types.ImPictureFrame> pictureS = new List<ZalreLia.Abstractions.Types.ImPictureFrame>();
                IEnumerable<Id3V2BaseTagFrame> picture = frameList.Where(k => k.Key == "APIC");
                foreach (Id3V2BaseTagFrame basePicture in picture)
                {
                    ZalreLia.Abstractions.Types.ImPictureFrame imPictureFrame = ((Id3V2APICFrame) basePicture).MapToImPictureFrame();
                    pictureS.Add(imPictureFrame);
                }
                return pictureS;
            }
        }

        public ZalreLia.Abstractions.Structs.ImDate OriginalRecordingDate
        {
            get { return getDate("TDOR"); }
        }

        /// <summary>
        /// TDRC is preferred; TYER is read only when TDRC is missing or empty.
        /// </summary>
        public ZalreLia.Abstractions.Structs.ImDate RecordingDate
        {
            get
            {
                string recordingDate = getTextFrameContent("TDRC");
                if (string.IsNullOrEmpty(recordingDate))
                    recordingDate =  getTextFrameContent("TYER");
                ZalreLia.Abstractions.Structs.ImDate result = new ZalreLia.Abstractions.Structs.ImDate();
                result.Populate(recordingDate);
                return result;
            }
        }

        public ZalreLia.Abstractions.Structs.ImDate TaggingTime
        {
            get { return getDate("TDTG"); }
        }

        public ZalreLia.Abstractions.Structs.ImDate ReleaseDate
        {
            get
            {
                ZalreLia.Abstractions.Structs.ImDate imDate = getDate("TDRL");
                // A year of zero or below counts as missing, so the release date TXXX is tried and
                // used only when it yields a positive year.
                if (imDate.Year <= 0)
                {
                    Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("release date");
                    if (txxxFrame != null)
                    {
                        ZalreLia.Abstractions.Structs.ImDate txxxDate = new ZalreLia.Abstractions.Structs.ImDate();
                        txxxDate.Populate(txxxFrame.Content);
                        if (txxxDate.Year > 0)
                            return txxxDate;
                    }
                }
                return imDate;
            }
        }

        #region IITagAccessSet Members

        /// <summary>
        /// Updates the first frame with the key or appends a new text frame; an existing frame must
        /// be an Id3V2TextFrame for the cast to succeed.
        /// </summary>
        private void setTextContent(string key, string content)
        {
            Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == key);
            if (frame != null)
                (( Id3V2TextFrame) frame).Content = content;
            else
            {
                Id3V2TextFrame textFrame = new Id3V2TextFrame(key) {Content = content};
                frameList.Add(textFrame);
            }
        }

        /// <summary>
        /// Same pattern as setTextContent for URL frames.
        /// </summary>
        private void setWebContent(string key, string content)
        {
            Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == key);
            if (frame != null)
                (( Id3V2WebFrame) frame).URL = content;
            else
            {
                Id3V2WebFrame webFrame = new Id3V2WebFrame(key) {URL = content};
                frameList.Add(webFrame);
            }
        }

        private void setTxxxContent(string key, string content)
        {
            // An existing WXXX with the same description is updated too, since FindTxxxFrame
            // covers both kinds; new frames are always TXXX.
            Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame(key);
            if (txxxFrame != null)
                txxxFrame.Content = content;
            else
            {
                txxxFrame = new Id3V2TXXXWXXXFrame("TXXX") {Description = key, Content = content};
                frameList.Add(txxxFrame);
            }
        }

        /// <summary>
        /// Updates the first COMM with exactly this description, or appends a new COMM with
        /// description and content only.
        /// </summary>
        private void setCommContent(string key, string content)
        {
            Id3V2COMMFrame commFrame = findCommFrame(key);
            if (commFrame != null)
            {
                bool nativeFlag = commFrame.IsNative;
                commFrame.Content = content;
            }
            else
            {
                commFrame = new Id3V2COMMFrame("COMM") {Description = key, Content = content};
                frameList.Add(commFrame);
            }
        }

        public void SetArtist(string artist)
        {
            setTextContent("TPE1", artist);
        }

        public void SetTitle(string title)
        {
            setTextContent("TIT2", title);
        }

        public void SetAlbum(string album)
        {
            setTextContent("TALB", album);
        }

        public void SetComment(string comment)
        {
            setTxxxContent("Comment", comment);
        }

        public void SetGenre(string genre)
        {
            setTextContent("TCON", genre);
        }

        public void SetISRC(string isrc)
        {
            setTextContent("TSRC", isrc);
        }

        /// <summary>
        /// Removes every USLT frame and appends a single new one, so lyrics in several languages
        /// collapse into one frame.
        /// </summary>
        public void SetLyrics(string lyrics)
        {
            frameList.RemoveAll(k => k.Key == "USLT");

            Id3V2USLTFrame usltFrame = new Id3V2USLTFrame("USLT") {Content = lyrics};
            frameList.Add(usltFrame);
        }

             public void SetSubtitle(string subtitle)
        {
            setTextContent( "TIT3", subtitle);
        }

        /// <summary>
        /// In compatible mode the value goes to TPE2 and any AlbumArtist TXXX is removed; otherwise
        /// only the TXXX is written and TPE2 is left unchanged.
        /// </summary>
        public void SetAlbumArtist(string albumArtist)
        {

            if (TagModes.SaveInCompatibleID3v2Mode)
            {
                Id3V2BaseTagFrame TPE2Frame = frameList.FirstOrDefault(k => k.Key == "TPE2");
                Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("AlbumArtist");
                if (TPE2Frame != null)
                {
                    Id3V2TextFrame tpe2Frame = (Id3V2TextFrame)TPE2Frame;
                    tpe2Frame.Content = albumArtist;
                    if (txxxFrame != null)
                        frameList.Remove(txxxFrame);
                }
                else
                {
                    Id3V2TextFrame textFrame = new Id3V2TextFrame("TPE2");
                    textFrame.SetContent(albumArtist);
                    frameList.Add(textFrame);
                    if (txxxFrame != null)
                        frameList.Remove(txxxFrame);
                }
            }
            else
            {
                setTxxxContent("AlbumArtist", albumArtist);
            }
        }

        public void SetRemix(string remix)
        {
            setTextContent( "TPE4", remix);
        }

        public void SetArtistSortOrder(string artistSortOrder)
        {
            setTextContent( "TSOP", artistSortOrder);
        }

        public void SetAlbumSortOrder(string albumSortOrder)
        {
            setTextContent( "TSOA", albumSortOrder);
        }

        public void SetTitleSortOrder(string titleSortOrder)
        {
            setTextContent( "TSOT", titleSortOrder);
        }

        /// <summary>
        /// Ignored in compatible mode, where SetAlbumArtist owns TPE2.
        /// </summary>
        public void SetBandOrchestra(string bandOrchestra)
        {
            if (!TagModes.SaveInCompatibleID3v2Mode)
                setTextContent( "TPE2", bandOrchestra);
        }

        // Biography
        // MusicMatch_Bio
        public void SetBiography(string biography)
        {
            setCommContent("MusicMatch_Bio", biography);
        }

        public void SetBpm(string bpm)
        {
            setTextContent("TBPM", bpm);
        }

        public void SetComposer(string composer)
        {
            setTextContent("TCOM", composer);
        }

        public void SetConductor(string conductor)
        {
            setTextContent( "TPE3", conductor);
        }

        public void SetCopyright(string copyright)
        {
            setTextContent( "TCOP", copyright);
        }

        public void SetEncodedBy(string encodedBy)
        {
            setTextContent( "TENC", encodedBy);
        }

        public void SetLyricist(string lyricist)
        {
            setTextContent( "TEXT", lyricist);
        }

        public void SetMood(string mood)
        {
            setTextContent( "TMOO", mood);
        }

        public void SetOriginalFilename(string originalFilename)
        {
            setTextContent("TOFN", originalFilename);
        }

        public void SetPreference(string preference)
        {
            setTxxxContent("PREFERENCE", preference);
        }

        public void SetPublisher(string publisher)
        {
            setTextContent("TPUB", publisher);
        }

        public void SetSituation(string situation)
        {
            setTxxxContent("SITUATION", situation);
        }

        public void SetStudio(string studio)
        {
            setTextContent("TSTU", studio);
        }

        public void SetTempo(string tempo)
        {
            setTxxxContent("TEMPO", tempo);
        }

        public void SetOriginalTitle(string originalTitle)
        {
            setTextContent("TOAL", originalTitle);
        }

        public void SetOriginalArtist(string originalArtist)
        {
            setTextContent("TOPE", originalArtist);
        }

        public void SetArtistUrl(string artistUrl)
        {
            setWebContent("WOAR", artistUrl);
        }

        public void SetAudioFileUrl(string audioFileUrl)
        {
            setWebContent("WOAF", audioFileUrl);
        }

        public void SetOriginalLyricist(string originalLyricist)
        {
            setTextContent("TOLY", originalLyricist);
        }

        public void SetLanguage(string language)
        {
            setTextContent("TLAN", language);
        }

        public void SetPartOfSeries(string partOfSeries)
        {
            setTxxxContent("PartOfSeries", partOfSeries);
        }

        /// <summary>
        /// Null or empty input removes the mix TXXX instead of storing an empty value.
        /// </summary>
        public void SetSubtracks(string subtracks)
        {
            if (string.IsNullOrEmpty(subtracks))
            {
                Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("#Helium2 MixTag");
                if (txxxFrame != null)
                    frameList.Remove(txxxFrame);
            } else
            setTxxxContent("#Helium2 MixTag", subtracks);
        }

        /// <summary>
        /// Track and disc text are produced by ImTrackNumber.ContentAsString, which receives
        /// iimTagSettings for its formatting choices.
        /// </summary>
        public void SetTrack(ZalreLia.Abstractions.Structs.ImTrackNumber track)
        {
            setTextContent("TRCK", track.ContentAsString(iimTagSettings));
        }

        public void SetCD(ZalreLia.Abstractions.Structs.ImTrackNumber cd)
        {
            setTextContent("TPOS", cd.ContentAsString(iimTagSettings));
        }

                /// <summary>
                /// Removes the first TXXX/WXXX rating frame, so the POPM frames stay the only
                /// rating store after SetRating.
                /// </summary>
                private void deleteHeliumTxxxRating()
        {
            Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("#Helium Rating");
            if (txxxFrame != null)
                frameList.Remove(txxxFrame);
        }


        /// <summary>
        /// Writes the rating into the POPM frame chosen for the current user, creating one when
        /// needed, then removes the TXXX rating and, for a rating of 0, the preference COMM with
        /// one of the fixed word values.
        /// </summary>
        public void SetRating(int rating)
        {
            List<Id3V2POPMFrame> ratingS = ratingList();
            // With no POPM frames, the owner is the forced user, the name Default for the default
            // user, or the active user; without settings it is Default.
            if (ratingS.Count == 0)
            {
                Id3V2POPMFrame popm = new Id3V2POPMFrame("POPM");
                if (iimTagSettings != null)
                {
                    // A ForceRatingUserId of -1 means no forced user.
                    if (iimTagSettings.ForceRatingUserId != -1)
                        popm.EMail = iimTagSettings.UserManager.GetUserById(iimTagSettings.ForceRatingUserId).UserName;
                    else if (iimTagSettings.IsDefaultUser)
                        popm.EMail = @"Default";
                    else
                        popm.EMail = iimTagSettings.ActiveUserName;
                }
                else
                {
                    popm.EMail = @"Default";
                }
                // The cast keeps the low eight bits in the default unchecked context, so 256 would
                // be stored as 0.
                popm.Rating = (byte) rating;
                frameList.Add(popm);
            }
            else
            {
                // With existing POPM frames, the one to update is the forced user's, the first one
                // for the default user, or the active user's; without settings the first frame is
                // used.
                Id3V2POPMFrame popm;
                if (iimTagSettings != null)
                {
                    if (iimTagSettings.ForceRatingUserId != -1)
                    {
                        ZalreLia.Abstractions.Models.TagUser user = iimTagSettings.UserManager.GetUserById(iimTagSettings.ForceRatingUserId);
                        popm = ratingS.FirstOrDefault(k => k.EMail == user.UserName);
                    }
                    else if (iimTagSettings.IsDefaultUser)
                    {
                        popm = ratingS.FirstOrDefault();
                        if (popm == null)
                        {
                            ZalreLia.Abstractions.Models.TagUser def = iimTagSettings.UserManager.GetDefaultUser();
                            foreach (string mapping in def.Mappings)
                            {
                                popm = ratingS.FirstOrDefault(k => k.EMail == mapping);
                                if (popm != null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        popm = ratingS.FirstOrDefault(k => k.EMail == iimTagSettings.ActiveUserName);
                    }
                }
                else
                {
                    popm = ratingS.FirstOrDefault();
                }

                // When no frame matched, a new POPM is appended. The forced user is looked up here
                // by index, and the default-user case uses the active user name.
                if (popm != null)
                    popm.Rating = (byte) rating;
                else
                {
                    popm = new Id3V2POPMFrame("POPM");
                    if (iimTagSettings != null)
                    {
                        if (iimTagSettings.ForceRatingUserId != -1)
                        {
                            ZalreLia.Abstractions.Models.TagUser user =
                                iimTagSettings.UserManager.GetUserByIndex(
                                    iimTagSettings.UserManager.GetUserIndexByUserID(iimTagSettings.ForceRatingUserId));
                            popm.EMail = user.UserName;
                        }
                        else
                        {
                            popm.EMail = iimTagSettings.ActiveUserName;
                        }
                    }
                    else
                    {
                        popm.EMail = @"Default";
                    }
                    popm.Rating = (byte) rating;
                    frameList.Add(popm);
                }
            }

            // Runs on every path, also when the new rating is non-zero.
            deleteHeliumTxxxRating();

            if (rating == 0)
            {
                Id3V2COMMFrame preferenceFrame = findCommFrame("MusicMatch_Preference");
                if (preferenceFrame != null)
                {
                    // The preference is compared upper-cased, so "Good" and "GOOD" are removed
                    // alike; other text stays.
                    switch (preferenceFrame.Content.ToUpper())
                    {
                        case "EXCELLENT":
                        case "VERY GOOD":
                        case "GOOD":
                        case "FAIR":
                        case "POOR":
                        case "BAD TASTE":
                            frameList.Remove(preferenceFrame);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first entry's Rating is applied through SetRating(int); its e-mail is ignored
        /// and the owner is chosen from the settings. Null or empty input changes nothing.
        /// </summary>
        public void SetRating(IEnumerable<IId3V2POPMFrame> ratings)
        {
            if (ratings != null && ratings.Count() > 0)
                SetRating(ratings.First().Rating);
        }

        public void SetObscure(int obscure)
        {
            setTxxxContent("Obscure", obscure.ToString());
        }

        /// <summary>
        /// Stores the numeric enum value, which the ReleaseType getter parses back.
        /// </summary>
        public void SetReleaseType(ReleaseTypes releaseType)
        {
            setTxxxContent("ReleaseType", ((int)releaseType).ToString());
        }

        public void SetQuality(TrackQuality quality)
        {
            setCommContent("Songs-DB_Preference", ImTagHelpers.RemapQuality(quality));
        }

        public void SetAlbumSubtitle(string albumSubtitle)
        {
            setTextContent("TSST", albumSubtitle);
        }

        public void SetMedia(string media)
        {
            setTextContent("TMED", media);
        }

        public void SetSoftwareSettings(string softwareSettings)
        {
            setTextContent("TSSE", softwareSettings);
        }

        public void SetAlbumArtistSortOrder(string albumArtistSortOrder)
        {
            setTxxxContent("#Helium Album Artist Sort Order", albumArtistSortOrder);
        }

        /// <summary>
        /// Writes to the mapped description when a mapper supplies a non-empty name, else to the
        /// default description; cleanupOldFields later empties the default frame for mapped slots.
        /// The other nine setters work the same way.
        /// </summary>
        public void SetCustomTagField1(string customTagField1)
        {
            string select = "#Helium Custom Field 1";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap1)))
                select = customFieldMapper.CustomFieldMap1;
            setTxxxContent(select, customTagField1);
        }

        public void SetCustomTagField2(string customTagField2)
        {
            string select = "#Helium Custom Field 2";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap2)))
                select = customFieldMapper.CustomFieldMap2;
            setTxxxContent(select, customTagField2);
        }

        public void SetCustomTagField3(string customTagField3)
        {
            string select = "#Helium Custom Field 3";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap3)))
                select = customFieldMapper.CustomFieldMap3;
            setTxxxContent(select, customTagField3);
        }

        public void SetCustomTagField4(string customTagField4)
        {
            string select = "#Helium Custom Field 4";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap4)))
                select = customFieldMapper.CustomFieldMap4;
            setTxxxContent(select, customTagField4);
        }

        public void SetCustomTagField5(string customTagField5)
        {
            string select = "#Helium Custom Field 5";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap5)))
                select = customFieldMapper.CustomFieldMap5;
            setTxxxContent(select, customTagField5);
        }

        public void SetCustomTagField6(string customTagField6)
        {
            string select = "#Helium Custom Field 6";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap6)))
                select = customFieldMapper.CustomFieldMap6;
            setTxxxContent(select, customTagField6);
        }

        public void SetCustomTagField7(string customTagField7)
        {
            string select = "#Helium Custom Field 7";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap7)))
                select = customFieldMapper.CustomFieldMap7;
            setTxxxContent(select, customTagField7);
        }

        public void SetCustomTagField8(string customTagField8)
        {
            string select = "#Helium Custom Field 8";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap8)))
                select = customFieldMapper.CustomFieldMap8;
            setTxxxContent(select, customTagField8);
        }

        public void SetCustomTagField9(string customTagField9)
        {
            string select = "#Helium Custom Field 9";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap9)))
                select = customFieldMapper.CustomFieldMap9;
            setTxxxContent(select, customTagField9);
        }

        public void SetCustomTagField10(string customTagField10)
        {
            string select = "#Helium Custom Field 10";
            if ((customFieldMapper != null) && (!string.IsNullOrEmpty(customFieldMapper.CustomFieldMap10)))
                select = customFieldMapper.CustomFieldMap10;
            setTxxxContent(select, customTagField10);
        }

        public void SetInitialKey(string initialKey)
        {
            setTextContent( "TKEY", initialKey);
        }

        public void SetAlbumversion(string albumversion)
        {
            setTxxxContent("AlbumVersion", albumversion);
        }

        public void SetContentGroupDescription(string contentGroupDescription)
        {
            setTextContent( "TIT1", contentGroupDescription);
        }

        public void SetCommercialUrl(string commercialUrl)
        {
            setWebContent("WCOM", commercialUrl);
        }

        public void SetRadioStationUrl(string radioStationUrl)
        {
            setWebContent( "WORS", radioStationUrl);
        }

        public void SetPublisherUrl(string publisherUrl)
        {
            setWebContent("WPUB", publisherUrl);
        }

        /// <summary>
        /// Null input leaves TIPL unchanged; CRLF line breaks become null separators, so "A\r\nB"
        /// is stored as "A\0B".
        /// </summary>
        public void SetInvolvedPeoples(string involvedPeoples)
        {
            if (involvedPeoples == null) return ;

            setTextContent("TIPL", involvedPeoples.Replace("\r\n", "\0"));
        }

        public void SetMusicianCreditsList(string musicianCreditsList)
        {
            if (musicianCreditsList == null) return;

            setTextContent("TMCL", musicianCreditsList.Replace("\r\n", "\0"));
        }

        public void SetOwner(string owner)
        {
            setTextContent("TOWN", owner);
        }

        public void SetProducedNotice(string producedNotice)
        {
            setTextContent("TPRO", producedNotice);
        }

        public void SetCatalogNumber(string catalogNumber)
        {
            setCommContent("Catalog Number", catalogNumber);
        }

        public void SetMultipleArtists(string multipleArtists)
        {
            setTxxxContent("#Helium Multiple Artists", multipleArtists);
        }

        /// <summary>
        /// Dates are formatted by GetDateTimeStringForSave with false as its second argument; all
        /// four date setters use the same call.
        /// </summary>
        public void SetOriginalRecordingDate(ZalreLia.Abstractions.Structs.ImDate originalRecordingDate)
        {
            setTextContent("TDOR", ImTagHelpers.GetDateTimeStringForSave(originalRecordingDate,false));
        }

        public void SetRecordingDate(ZalreLia.Abstractions.Structs.ImDate recordingDate)
        {
            setTextContent("TDRC", ImTagHelpers.GetDateTimeStringForSave(recordingDate,false));
        }

        public void SetTaggingTime(ZalreLia.Abstractions.Structs.ImDate taggingTime)
        {
            setTextContent( "TDTG", ImTagHelpers.GetDateTimeStringForSave(taggingTime,false));
        }

        public void SetReleaseDate(ZalreLia.Abstractions.Structs.ImDate releaseDate)
        {
            setTextContent("TDRL", ImTagHelpers.GetDateTimeStringForSave(releaseDate,false));
        }

        public void SetPuid(string puid)
        {
            setTxxxContent("MusicIP PUID", puid);
        }

        public void SetMusicBrainzArtistId(string musicBrainzArtistId)
        {
            setTxxxContent("MusicBrainz Artist Id", musicBrainzArtistId);
        }

        public void SetMusicBrainzAlbumId(string musicBrainzAlbumId)
        {
            setTxxxContent( "MusicBrainz Album Id", musicBrainzAlbumId);
        }

        public void SetMusicBrainzRecordingId(string musicBrainzRecordingId)
        {
            setTxxxContent( "MusicBrainz Recording Id", musicBrainzRecordingId);
        }

        public void SetAcoustIdFingerprint(string acoustIdFingerprint)
        {
            setTxxxContent( "Acoustid Fingerprint", acoustIdFingerprint);
        }

        public void SetAcoustId(string acoustId)
        {
            setTxxxContent( "Acoustid Id", acoustId);
        }

        public void SetAccurateRipId(string accurateRipId)
        {
            setTxxxContent( "AccurateRipDiscID", accurateRipId);
        }
        #endregion

        public void SetPictures(List<ZalreLia.Abstractions.Types.ImPictureFrame> pictures)
        {
            // All pictures are removed before the null check, so passing null clears every
            // picture.
            frameList.RemoveAll(k => k.Key == "APIC");
            if (pictures == null) return;
            foreach (ZalreLia.Abstractions.Types.ImPictureFrame imPictureFrame in pictures)
            {
                Id3V2APICFrame newPicture = new Id3V2APICFrame("APIC");
                newPicture.MapFromImPicture(imPictureFrame);
                frameList.Add(newPicture);
            }
        }

        /// <summary>
        /// Returns the first PCNT counter, or 0 when no PCNT frame exists.
        /// </summary>
        public uint PlayCounter
        {
            get
            {
                Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == "PCNT");
                if (frame != null)
                { return ((Id3V2PCNTFrame) frame).Counter; }
                return 0;
            }
        }

        public void SetPlayCounter(int value)
        {
            Id3V2BaseTagFrame frame = frameList.FirstOrDefault(k => k.Key == "PCNT");
            if (frame != null)
            { (( Id3V2PCNTFrame) frame).Counter = (uint)value; }
            else
            {
                // A new counter frame gets a fresh header whose key is PCNT; the int value is cast
                // to uint.
                frame = new Id3V2PCNTFrame(new Id3V2FrameHeader() {Key = "PCNT"}, "");
                ((Id3V2PCNTFrame) frame).Counter = (uint)value;
                frameList.Add(frame);
            }

        }

        /// <summary>
        /// Builds a display list with one entry per frame; the first matching type test picks the
        /// format, so a frame type deriving from one tested earlier uses that earlier format, and
        /// frames of other types are omitted.
        /// </summary>
        public List<ZalreLia.Abstractions.Models.PlainTagFrame> Frames
        {
            get
            {
                List<ZalreLia.Abstractions.Models.PlainTagFrame> result = new List<ZalreLia.Abstractions.Models.PlainTagFrame>();
                foreach (Id3V2BaseTagFrame frame in frameList)
                {
                    if (frame is Id3V2APICFrame)
                    {
                        Id3V2APICFrame apicFrame = (Id3V2APICFrame) frame;
                        string content = String.Format(@"Description: {0}, Type:{1}, Size: {2}", apicFrame.Description, apicFrame.PictureType, apicFrame.FrameSize);
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2COMMFrame)
                    {
                        Id3V2COMMFrame commFrame = (Id3V2COMMFrame) frame;
                        string content = String.Format(@"Description: {0}, Content: {1}", commFrame.Description, commFrame.Content);
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2PCNTFrame)
                    {
                        Id3V2PCNTFrame pcntFrame = (Id3V2PCNTFrame) frame;
                        string content = String.Format(@"Counter: {0}", pcntFrame.Counter);
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2POPMFrame)
                    {
                        Id3V2POPMFrame popmFrame = (Id3V2POPMFrame) frame;
                        string content = String.Format(@"E-mail: {0}, Rating: {1}", popmFrame.EMail, popmFrame.Rating);
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2TextFrame)
                    {
                        Id3V2TextFrame textFrame = (Id3V2TextFrame) frame;
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, textFrame.Content, false));
                    }
                    else if (frame is Id3V2TXXXWXXXFrame)
                    {
                        Id3V2TXXXWXXXFrame txxxFrame = (Id3V2TXXXWXXXFrame) frame;
                        string content = String.Format(@"Description: {0}, Content: {1}", txxxFrame.Description, txxxFrame.Content);
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2UndefinedFrame)
                    {
                        Id3V2UndefinedFrame undefinedFrame = (Id3V2UndefinedFrame) frame;
                        string content = String.Format(@"Size: {0}", undefinedFrame.FrameSize);
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2USLTFrame)
                    {
                        Id3V2USLTFrame usltFrame = (Id3V2USLTFrame) frame;
                        string content = String.Format(@"Description: {0}, Content: {1}, Language: {2}", usltFrame.Description, usltFrame.Content, usltFrame.Language);
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }
                    else if (frame is Id3V2WebFrame)
                    {
                        Id3V2WebFrame webFrame = (Id3V2WebFrame) frame;
                        string content = webFrame.URL;
                        result.Add(new ZalreLia.Abstractions.Models.PlainTagFrame(frame.Key, content, false));
                    }

                }
                return result;
            }
        }

        /// <summary>
        /// In compatible mode the AlbumArtist TXXX content moves into TPE2, creating TPE2 when
        /// needed, and the TXXX is removed; outside compatible mode nothing changes.
        /// </summary>
        public void HandleAlbumArtistFrames(bool saveInCompatibleId3v2Mode)
        {
            Id3V2BaseTagFrame TPE2Frame = frameList.FirstOrDefault(k => k.Key == "TPE2");
            Id3V2TXXXWXXXFrame txxxFrame = FindTxxxFrame("AlbumArtist");

            if (saveInCompatibleId3v2Mode)
            {
                if (txxxFrame != null && TPE2Frame == null)
                {
                    Id3V2TextFrame textFrame = new Id3V2TextFrame("TPE2");
                    textFrame.SetContent(txxxFrame.Content);
                    frameList.Add(textFrame);
                    frameList.Remove(txxxFrame);
                }
                else if (txxxFrame != null && TPE2Frame != null)
                {
                    Id3V2TextFrame tpe2Frame = (Id3V2TextFrame) TPE2Frame;
                    tpe2Frame.Content = txxxFrame.Content;
                    frameList.Remove(txxxFrame);
                }
            }
        }

        /// <summary>
        /// Leaves a single year frame: TDRC is renamed when no TYER exists, or its content
        /// overwrites TYER and TDRC is removed; a lone TYER stays as it is.
        /// </summary>
        public void RemoveTDRCAndKeepTYER()
        {
            Id3V2BaseTagFrame tdrcFrame = frameList.FirstOrDefault(k => k.Key == "TDRC");
            Id3V2BaseTagFrame tyerFrame = frameList.FirstOrDefault(k => k.Key == "TYER");

            if (tyerFrame == null && tdrcFrame != null)
            {
                tdrcFrame.Key = "TYER";
            } else
            if (tyerFrame != null && tdrcFrame != null)
            {
                Id3V2TextFrame tyer = (Id3V2TextFrame)tyerFrame;
                Id3V2TextFrame tdrc = (Id3V2TextFrame)tdrcFrame;
                tyer.Content = tdrc.Content;
                frameList.Remove(tdrcFrame);
            }

        }
    }
}
