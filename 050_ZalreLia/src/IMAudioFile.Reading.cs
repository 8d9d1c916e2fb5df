/*
 * Reads tag fields from an audio file that may carry several tag kinds at once. Each field request
 * goes through a typed helper (Text, Number, NumberEx, Date or PictureList). The helper asks every
 * tag through Get, then hands all the answers, with a weight type chosen from the active file
 * type, to _fieldHelper, which returns one result. In cache mode only the ID3v2 tag is consulted.
 * Fields that are not weighed come from one chosen tag: ID3v2 frames directly, TXXX user text by
 * description, WMA's own properties for WMA files, and ReplayGain text from TXXX or else the
 * key/value tags.
 */
using System.Globalization;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.ID3v2;

namespace ZalreLia
{
    public partial class IMAudioFile
    {
        /// <summary>
        /// The order in which the tag types are asked for a field. APE-only formats follow MPC;
        /// AIFF and DSF (ID3v2 chunks) follow MPEG.
        /// </summary>
        private AudioFileTypes WeightType => ActiveFileType switch
        {
            AudioFileTypes.Monkey or AudioFileTypes.WavePack or AudioFileTypes.AAC => AudioFileTypes.MPEGPlus,
            AudioFileTypes.AIFF or AudioFileTypes.Id3v2Cache => AudioFileTypes.MPEG,
            _ => ActiveFileType
        };

        /// <summary>
        /// Vorbis comments: the Ogg Vorbis file for .ogg/.oga, the Vorbis tag for FLAC and Opus.
        /// </summary>
        private ITagPropertyGetter VorbisSource =>
            ActiveFileType is AudioFileTypes.OGG or AudioFileTypes.Oga && _opusFile == null ? OggTag : VorbisTag;

        /// <summary>
        /// VorbisSource binds as (OGG or Oga) and no Opus file, so Ogg files holding Opus use
        /// VorbisTag. The reference comparison makes Exists come from the same tag that
        /// VorbisSource hands out.
        /// </summary>
        private bool VorbisExists => VorbisSource == OggTag ? OggTag.Exists : VorbisTag.Exists;

        /// <summary>
        /// The tag that holds the fields that are not weighed field by field (the ratings).
        /// </summary>
        private ITagPropertyGetter PrimaryGetter
        {
            get
            {
                // Cache mode ignores the file type, because the cached tag is ID3v2.
                if (_cacheMode)
                    return Id3V2Tag;
                switch (ActiveFileType)
                {
                    case AudioFileTypes.FLAC:
                        // FLAC prefers an ID3v2 tag when the load found one, and otherwise uses
                        // the Vorbis comments.
                        return Id3V2Tag.Exists ? Id3V2Tag : VorbisSource;
                    case AudioFileTypes.OGG:
                    case AudioFileTypes.Oga:
                        return VorbisSource;
                    case AudioFileTypes.M4A:
                        return M4ATag;
                    case AudioFileTypes.WAVE:
                        return WaveTag;
                    case AudioFileTypes.WMA:
                        return WmaTag;
                    case AudioFileTypes.MPEGPlus:
                    case AudioFileTypes.Monkey:
                    case AudioFileTypes.WavePack:
                        return APEv2Tag;
                    default:
                        // MPEG and other types use ID3v2 unless only APEv2 is present. Example: no
                        // ID3v2 with an APEv2 tag gives APEv2, and neither tag gives the
                        // non-existing ID3v2 tag.
                        return Id3V2Tag.Exists || !APEv2Tag.Exists ? Id3V2Tag : APEv2Tag;
                }
            }
        }

        /// <summary>
        /// Reads one field from one tag. It returns empty when the tag is absent or when the getter
        /// throws NotSupportedException or NotImplementedException, so a tag lacking a field counts
        /// as empty. Any other exception propagates.
        /// </summary>
        private static T Get<T>(bool exists, ITagPropertyGetter tag, Func<ITagPropertyGetter, T> field, T empty)
        {
            if (!exists)
                return empty;
            try
            {
                return field(tag);
            }
            catch (NotSupportedException)
            {
                return empty;
            }
            catch (NotImplementedException)
            {
                return empty;
            }
        }

        /// <summary>
        /// Each tag fills its own slot, with null turned into an empty string. The eight answers go
        /// to WeigthenedString with WeightType in a fixed order: ID3v2, APEv2, Vorbis, WMA, M4A,
        /// WAV, Lyrics3, ID3v1. In cache mode the ID3v2 tag is read even if it is not marked as
        /// existing.
        /// </summary>
        private string Text(Func<ITagPropertyGetter, string> field)
        {
            if (_cacheMode)
                return Get(true, Id3V2Tag, field, string.Empty) ?? string.Empty;
            return _fieldHelper.WeigthenedString(WeightType, false,
                Get(Id3V2Tag.Exists, Id3V2Tag, field, string.Empty) ?? string.Empty,
                Get(APEv2Tag.Exists, APEv2Tag, field, string.Empty) ?? string.Empty,
                Get(VorbisExists, VorbisSource, field, string.Empty) ?? string.Empty,
                Get(WmaTag.Exists, WmaTag, field, string.Empty) ?? string.Empty,
                Get(M4ATag.Exists, M4ATag, field, string.Empty) ?? string.Empty,
                Get(WaveTag.Exists, WaveTag, field, string.Empty) ?? string.Empty,
                Get(Lyrics3Tag.Exists, Lyrics3Tag, field, string.Empty) ?? string.Empty,
                Get(Id3V1Tag.Exists, Id3V1Tag, field, string.Empty) ?? string.Empty);
        }

        /// <summary>
        /// Same scheme as Text for integers, with -1 as the missing value in every slot.
        /// </summary>
        private int Number(Func<ITagPropertyGetter, int> field)
        {
            if (_cacheMode)
                return Get(true, Id3V2Tag, field, -1);
            return _fieldHelper.WeigthenedInt(WeightType, false,
                Get(Id3V2Tag.Exists, Id3V2Tag, field, -1), Get(APEv2Tag.Exists, APEv2Tag, field, -1),
                Get(VorbisExists, VorbisSource, field, -1), Get(WmaTag.Exists, WmaTag, field, -1),
                Get(M4ATag.Exists, M4ATag, field, -1), Get(WaveTag.Exists, WaveTag, field, -1),
                Get(Lyrics3Tag.Exists, Lyrics3Tag, field, -1), Get(Id3V1Tag.Exists, Id3V1Tag, field, -1));
        }

        /// <summary>
        /// Identical to Number, except that the answers go to WeigthenedIntEx.
        /// </summary>
        private int NumberEx(Func<ITagPropertyGetter, int> field)
        {
            if (_cacheMode)
                return Get(true, Id3V2Tag, field, -1);
            return _fieldHelper.WeigthenedIntEx(WeightType, false,
                Get(Id3V2Tag.Exists, Id3V2Tag, field, -1), Get(APEv2Tag.Exists, APEv2Tag, field, -1),
                Get(VorbisExists, VorbisSource, field, -1), Get(WmaTag.Exists, WmaTag, field, -1),
                Get(M4ATag.Exists, M4ATag, field, -1), Get(WaveTag.Exists, WaveTag, field, -1),
                Get(Lyrics3Tag.Exists, Lyrics3Tag, field, -1), Get(Id3V1Tag.Exists, Id3V1Tag, field, -1));
        }

        /// <summary>
        /// Same scheme, with a default ImDate as the missing value.
        /// </summary>
        private ImDate Date(Func<ITagPropertyGetter, ImDate> field)
        {
            if (_cacheMode)
                return Get(true, Id3V2Tag, field, new ImDate());
            return _fieldHelper.WeigthenedDate(WeightType, false,
                Get(Id3V2Tag.Exists, Id3V2Tag, field, new ImDate()), Get(APEv2Tag.Exists, APEv2Tag, field, new ImDate()),
                Get(VorbisExists, VorbisSource, field, new ImDate()), Get(WmaTag.Exists, WmaTag, field, new ImDate()),
                Get(M4ATag.Exists, M4ATag, field, new ImDate()), Get(WaveTag.Exists, WaveTag, field, new ImDate()),
                Get(Lyrics3Tag.Exists, Lyrics3Tag, field, new ImDate()), Get(Id3V1Tag.Exists, Id3V1Tag, field, new ImDate()));
        }

        /// <summary>
        /// The pictures; for WAV the pictures of its ID3v2 chunk, since the INFO list holds none.
        /// </summary>
        private List<ImPictureFrame> PictureList()
        {
            if (_cacheMode)
                return Id3V2Tag.Pictures ?? [];
            // One shared empty list is the missing value for every slot.
            var empty = new List<ImPictureFrame>();
            // The WAV slot takes the WAV tag's pictures, or the ID3v2 pictures when it has none.
            // For files without a WAV tag, this slot therefore repeats the ID3v2 list. Only six
            // slots are passed, and Lyrics3 and ID3v1 take no part.
            var wave = Get(WaveTag.Exists, WaveTag, t => t.Pictures, empty);
            if (wave == null || wave.Count == 0)
                wave = Get(Id3V2Tag.Exists, Id3V2Tag, t => t.Pictures, empty);
            return _fieldHelper.WeigthenedPics(WeightType, false,
                Get(Id3V2Tag.Exists, Id3V2Tag, t => t.Pictures, empty), Get(APEv2Tag.Exists, APEv2Tag, t => t.Pictures, empty),
                Get(VorbisExists, VorbisSource, t => t.Pictures, empty), Get(WmaTag.Exists, WmaTag, t => t.Pictures, empty),
                Get(M4ATag.Exists, M4ATag, t => t.Pictures, empty), wave) ?? [];
        }

        /// <summary>
        /// The play counter (ID3v2 PCNT frame).
        /// </summary>
        public int PlayCounter => (int)Id3V2Tag.PlayCounter;

        public string ITunesTSO2 => Id3V2Tag.ITunesTSO2;

        public bool HasMultipleComments => Id3V2Tag.HasMultipleComments;

        /// <summary>
        /// The comments of the ID3v2 tag (those not used for other fields).
        /// </summary>
        public List<Id3V2COMMFrame> CommFrames => Id3V2Tag.CommFrames;

        /// <summary>
        /// Explicit interface implementation that exposes the same list through the interface's
        /// element type.
        /// </summary>
        IEnumerable<IId3V2CommFrame> IIMAudioFile.CommFrames => CommFrames;

        /// <summary>
        /// The user text frames of the ID3v2 tag (those not used for other fields).
        /// </summary>
        public List<Id3V2TXXXWXXXFrame> TxxxFrames => Id3V2Tag.TxxxFrames;

        public float Temperature
        {
            get
            {
                // WMA files keep the value in their own tag, while other files read a TXXX frame
                // parsed with the invariant culture. Example: "21.5" gives 21.5, while "21,5" or a
                // missing frame gives 0.
                if (!_cacheMode && ActiveFileType == AudioFileTypes.WMA)
                    return WmaTag.Temperature;
                return float.TryParse(TxxxContent(TemperatureKey), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
            }
        }

        /// <summary>
        /// Same WMA-or-TXXX choice as Temperature, returning the raw text, or an empty string when
        /// absent.
        /// </summary>
        public string CdSubtitle => !_cacheMode && ActiveFileType == AudioFileTypes.WMA ? WmaTag.CdSubtitle : TxxxContent(CdSubtitleKey);

        public string DiscogsArtistId => !_cacheMode && ActiveFileType == AudioFileTypes.WMA ? WmaTag.DiscogsArtistId : TxxxContent(DiscogsArtistIdKey);

        public string DiscogsReleaseId => !_cacheMode && ActiveFileType == AudioFileTypes.WMA ? WmaTag.DiscogsReleaseId : TxxxContent(DiscogsReleaseIdKey);

        /// <summary>
        /// ReplayGain of the track in dB (0 when the file has none).
        /// </summary>
        public double TrackGain => ParseGain(GainText("REPLAYGAIN_TRACK_GAIN"));

        /// <summary>
        /// ReplayGain of the album in dB (0 when the file has none).
        /// </summary>
        public double AlbumGain => ParseGain(GainText("REPLAYGAIN_ALBUM_GAIN"));

        /// <summary>
        /// TXXX is tried first, and in cache mode its result is final even when empty. Otherwise
        /// the APEv2, Vorbis, Ogg and M4A dictionaries are searched in that order for the key,
        /// ignoring case, and the first non-empty value wins.
        /// </summary>
        private string GainText(string key)
        {
            var text = TxxxContent(key);
            if (!string.IsNullOrEmpty(text) || _cacheMode)
                return text;
            foreach (ITagDictionary tag in new ITagDictionary[] { APEv2Tag, VorbisTag, OggTag, M4ATag })
            {
                var frame = tag.Frames.FirstOrDefault(f => string.Equals(f.Key, key, StringComparison.OrdinalIgnoreCase));
                if (frame != null && !string.IsNullOrEmpty(frame.Value))
                    return frame.Value;
            }
            return string.Empty;
        }

        private static double ParseGain(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return 0;
            // Strips the unit in any letter case before parsing. Example: "-6.48 dB" becomes
            // "-6.48" and gives -6.48, "+1.20 DB" gives 1.2, and unparsable text gives 0.
            text = text.Replace("dB", string.Empty, StringComparison.OrdinalIgnoreCase).Trim();
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }

        private string TxxxContent(string description)
        {
            // An absent frame or null content gives an empty string, which callers treat as no
            // value.
            return Id3V2Tag.FindTxxxFrame(description)?.Content ?? string.Empty;
        }

        /// <summary>
        /// Saves the front cover (or, lacking one, the first picture of type Other or Undefined) to a
        /// temp file and returns its path; an empty string when there is none.
        /// </summary>
        public string ExtractOptimalFrontPicture
        {
            get
            {
                var pictures = Pictures;
                // The front cover wins; only when there is none is the first Other or Undefined
                // picture in list order taken.
                var picture = pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.CoverArtFront)
                              ?? pictures.FirstOrDefault(p => p.PictureType is ImPictureTypes.Other or ImPictureTypes.Undefined);
                return SavePicture(picture);
            }
        }

        /// <summary>
        /// Saves the artist picture (artist, lead artist or band) to a temp file and returns its
        /// path; an empty string when there is none.
        /// </summary>
        public string ExtractOptimalArtistPicture
        {
            get
            {
                var pictures = Pictures;
                // An Artist picture wins over lead artist or band pictures, of which the first in
                // list order is taken.
                var picture = pictures.FirstOrDefault(p => p.PictureType == ImPictureTypes.Artist)
                              ?? pictures.FirstOrDefault(p => p.PictureType is ImPictureTypes.LeadArtist or ImPictureTypes.BandOrchestra);
                return SavePicture(picture);
            }
        }

        private static string SavePicture(ImPictureFrame picture)
        {
            // No picture, or a picture with no data, yields an empty string and writes no file.
            if (picture?.Data == null || picture.Data.Length == 0)
                return string.Empty;
            return picture.SaveToFile();
        }
    }
}
