/*
 * Reads and writes a single Vorbis comment entry. The stored form is a 32-bit length followed by
 * UTF-8 "KEY=value" text. LoadFromStream splits the text on the first '=' and upper-cases the key.
 * SaveToStream rebuilds the same layout, and getFrameSize reports its byte count. The key-list
 * properties sort a field by exact, case-sensitive key match: integer keys treat "0" as absent,
 * replay-gain keys are grouped, and unknown keys are flagged for copying.
 */
using ZalreLia.TagData;
using System;
using System.IO;
using System.Text;

namespace ZalreLia.TagFormats
{
    public class VorbisCommentField : BaseTextFrame
    {
        private int tagLength;
        private bool exists;

        /// <summary>
        /// This is the byte count of the "KEY=value" text as read from the stream, without the 4
        /// length bytes. It is 0 on an instance that was never loaded.
        /// </summary>
        public int TagLength { get { return tagLength; } }

        /// <summary>
        /// `new VorbisCommentField()` binds here rather than to the all-optional constructor, so
        /// Key keeps whatever default the base class gives it.
        /// </summary>
        public VorbisCommentField() { }

        /// <summary>
        /// Keys set here are stored as given and are not upper-cased. The key lists below compare
        /// case-sensitively, so callers must pass upper-case keys for them to match.
        /// </summary>
        public VorbisCommentField(string key = "", bool exists = false)
        {
            Key = key;
            this.exists = exists;
        }

        public override void LoadFromStream(Stream stream, bool unsynchroization = false)
        {
            using (var br = new BinaryReader(stream, Encoding.UTF8, true))
            {
                // BinaryReader reads this length little-endian.
                tagLength = br.ReadInt32();
                // If the declared length runs past the end of the stream, the method returns with
                // Key and Content unchanged. The stream is left just after the 4 length bytes, but
                // tagLength still holds the oversized value.
                if (tagLength + stream.Position > stream.Length) return;

                var pos = stream.Position;
                var text = IMTagHelpers.GetFixedSizeStringUtf8(stream, tagLength);

                // Only the first '=' splits, so values may contain '='. For example "ARTIST=A=B"
                // gives key ARTIST and value "A=B". Text with no '=' leaves Key and Content as
                // they were.
                var pos3 = text.IndexOf('=');
                if (pos3 > -1)
                {
                    var key = text.Substring(0, pos3);
                    // Outer whitespace is trimmed and the key is upper-cased, so " album artist"
                    // becomes "ALBUM ARTIST". The inner space is kept, which lets the key match
                    // the ordinal lookups below.
                    Key = key.Trim().ToUpperInvariant();
                    var val = text.Substring(pos3 + 1);
                    SetContent(val);
                }
                // Only numeric H2_RATING content is passed through UpsizeSmallRating; any other
                // content is kept verbatim.
                if (Key == "H2_RATING")
                {
                    if (int.TryParse(Content, out _))
                        SetContent(IMTagHelpers.UpsizeSmallRating(Content));
                }
            }
        }

        /// <summary>
        /// Content must be non-null, because Encoding.GetBytes throws on a null string.
        /// </summary>
        public override void SaveToStream(Stream stream)
        {
            Encoding enc = Encoding.UTF8;
            byte[] binTag = enc.GetBytes(Content);

            string stringKey = Key + "=";
            byte[] binStringKey = Encoding.UTF8.GetBytes(stringKey);
            // The length counts bytes, not characters. For Key "TITLE" and Content "Ab", "TITLE="
            // is 6 bytes and "Ab" is 2, so 8 is written and the whole entry is 12 bytes.
            int TotalVorbisTagBytes = binStringKey.Length + binTag.Length; //-4 don't count the field size, just the header and content

            // The writer's encoding has no effect here, because only an int and raw byte arrays
            // are written. The int is written little-endian, matching how LoadFromStream reads it.
            using (var bw = new BinaryWriter(stream, Encoding.Default, true))
            {
                bw.Write(TotalVorbisTagBytes);
                bw.Write(binStringKey, 0, binStringKey.Length);
                bw.Write(binTag, 0, binTag.Length);
            }
        }

        /// <summary>
        /// This is an exact ordinal match, so "quality" does not count as an integer field.
        /// </summary>
        private bool isIntegerField
        {
            get
            {
                var IntList = new System.Collections.Generic.List<string> { "OBSCURE", "QUALITY", "RELEASE_TYPE" };
                if (IntList.IndexOf(Key) != -1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// For integer fields, "0" counts as absent. For example, QUALITY="0" yields false, while
        /// TITLE="0" yields true.
        /// </summary>
        protected override bool getExists()
        {
            return isIntegerField ? !string.IsNullOrEmpty(Content) && Content != "0" : !string.IsNullOrEmpty(Content);
        }

        /// <summary>
        /// Returns true for replay-gain keys, for H2_SUBTRACKS, and for any key missing from
        /// IsKnownField; MUSICBRAINZ_TRACKID, for example, is not in that list and so yields true.
        /// REPLAYGAIN_REFERENCE_LOUDNESS is not in IsKnownField either, so its explicit check here
        /// does not change the result.
        /// </summary>
        public bool IsCopyNeeded
        {
            get
            {
                return string.Equals("REPLAYGAIN_ALBUM_GAIN", Key)
                    || string.Equals("REPLAYGAIN_ALBUM_PEAK", Key)
                    || string.Equals("REPLAYGAIN_REFERENCE_LOUDNESS", Key)
                    || string.Equals("REPLAYGAIN_TRACK_GAIN", Key)
                    || string.Equals("REPLAYGAIN_TRACK_PEAK", Key)
                    || string.Equals("H2_SUBTRACKS", Key)
                    || !IsKnownField;
            }
        }

        /// <summary>
        /// These are the same five keys that IsCopyNeeded checks first.
        /// </summary>
        public bool IsReplayGainField
        {
            get
            {
                var IntList = new System.Collections.Generic.List<string> { "REPLAYGAIN_TRACK_PEAK", "REPLAYGAIN_TRACK_GAIN", "REPLAYGAIN_ALBUM_PEAK", "REPLAYGAIN_ALBUM_GAIN", "REPLAYGAIN_REFERENCE_LOUDNESS" };
                if (IntList.IndexOf(Key) != -1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// The list is rebuilt on every call and searched linearly by ordinal equality. A key
        /// appearing twice in it does not change the result.
        /// </summary>
        public bool IsKnownField
        {
            get
            {
                var IntList = new System.Collections.Generic.List<string> {
                    "TITLE",
                    "MUSICIP_PUID",
                    "ALBUMVERSION",
                    "ALBUM ARTIST",
                    "ALBUMARTIST",
                    "CATALOG NUMBER",
                    "VERSION",
                    "ALBUM",
                    "TRACKNUMBER",
                    "ARTIST",
                    "ORGANIZATION",
                    "COMMENT",
                    "GENRE",
                    "DATE",
                    "LOCATION",
                    "COPYRIGHT",
                    "PUBLISHER",
                    "ISRC",
                    "LABELNO",
                    "SOURCEMEDIA",
                    "ENCODED-BY",
                    "ENCODING",
                    "COMPOSER",
                    "LYRICIST",
                    "CONDUCTOR",
                    "ENSEMBLE",
                    "PART",
                    "RATING",
                    "H2_SUBTITLE",
                    "H2_ALBUM_SUBTITLE",
                    "H2_BAND_ORCH",
                    "H2_FEAT_ARTIST",
                    "DISCNUMBER",
                    "BPM",
                    "H2_RATING",
                    "ORIGYEAR",
                    "MOOD",
                    "ORIGINALLYRICIST",
                    "ORIGINALTITLE",
                    "PRODUCEDNOTICE",
                    "PUBLISHERURL",
                    "RELEASEYEAR",
                    "PREFERENCE",
                    "TEMPO",
                    "BIOGRAPHY",
                    "FILEOWNER",
                    "INVOLVEDPEOPLES",
                    "H2_MOOD",
                    "MUSICIANCREDITS",
                    "COMMERCIALURL",
                    "CONTENCTGROUPDESCRIPTION",
                    "CONTENTGROUPDESCRIPTION",
                    "ORIGINALFILENAME",
                    "ALBUMARTISTSORT",
                    "ALBUMSORTORDER",
                    "ARTISTSORT",
                    "TITLESORTORDER",
                    "SITUATION",
                    "H2_SITUATION",
                    "H2_PREFERENCE",
                    "H2_TEMPO",
                    "RELEASE_TYPE",
                    "H2_RELEASE_YEAR",
                    "H2_ASO",
                    "H2_ARSO",
                    "H2_TSO",
                    "H2_BIO",
                    "H2_CONDUCTOR",
                    "H2_COMP",
                    "H2_ENCODEDBY",
                    "H2_FILEOWNER",
                    "H2_ALBUM_ARTIST",
                    "H2_SUBTRACKS",
                    "H2_LYRICS",
                    "LYRICS",
                    "H2_LYRICIST",
                    "H2_ORIGINAL_FILENAME",
                    "H2_ORIGINAL_TITLE",
                    "H2_ORIGINAL_ARTIST",
                    "ORIGINALARTIST",
                    "H2_ARTIST_URL",
                    "H2_AUDIO_FILE_URL",
                    "H2_LANGUAGE",
                    "LANGUAGE",
                    "H2_ORIGINAL_LYRICIST",
                    "PART_OF_SERIES",
                    "TAGGING_TIME",
                    "QUALITY",
                    "H2_ORIGINAL_DATE",
                    "AUDIOFILEURL",
                    "RADIOSTATIONURL",
                    "AUTHORURL",
                    "H2_ALBUM_GUID",
                    "H2_MEDIA",
                    "H2_SOFTWARE_SETTINGS",
                    "H2_COMMERCIAL_URL",
                    "H2_CONTENTGROUPDESCRIPTION",
                    "H2_FILEOWNER",
                    "H2_PRODUCEDNOTICE",
                    "H2_PUBLISHERURL",
                    "H2_RADIOSTATIONURL",
                    "H2_TIPL",
                    "H2_TMCL",
                    "H2_CATALOG_NUMBER",
                    "H2_ISRC",
                    "REPLAYGAIN_TRACK_PEAK",
                    "REPLAYGAIN_TRACK_GAIN",
                    "REPLAYGAIN_ALBUM_PEAK",
                    "REPLAYGAIN_ALBUM_GAIN"};
                if (IntList.IndexOf(Key) != -1)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// This must stay in step with SaveToStream: 4 length bytes plus the UTF-8 bytes of "KEY="
        /// and Content. With "TITLE" and "Ab" that gives 4 + 8 = 12.
        /// </summary>
        protected override long getFrameSize()
        {
            Encoding enc = Encoding.UTF8;
            byte[] binTag = enc.GetBytes(Content);

            string stringKey = Key + "=";
            byte[] binStringKey = Encoding.UTF8.GetBytes(stringKey);
            int totalVorbisTagBytes = binStringKey.Length + binTag.Length;
            return 4 + totalVorbisTagBytes;
        }
    }
}
