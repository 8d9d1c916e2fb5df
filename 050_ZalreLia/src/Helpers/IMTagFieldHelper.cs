/*
 * Picks one value for a tag field from the copies held in each tag format an audio file may carry,
 * based on the file's type. Each method switches on the type. Some types read their single native
 * format directly; others try formats in a fixed order and move on while the current pick counts
 * as missing. The string, integer, date and picture methods differ mainly in what counts as
 * missing and what an unhandled type returns. Wherever both APE and ID3v2 are tried,
 * giveApePriority decides which comes first.
 */
using System;
using System.Collections.Generic;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.Helpers
{
    public class IMTagFieldHelper
    {
        /// <summary>
        /// A candidate counts as missing when it is empty after trailing spaces and NUL characters
        /// are trimmed. Every string read by the chosen branch must be non-null, because TrimEnd is
        /// called on it directly. lyrics3 and id3V1 default to empty strings, so callers may leave
        /// them out.
        /// </summary>
        public string WeigthenedString(AudioFileTypes fileType, bool giveApePriority, string id3v2, string ape,
            string vorbis, string wma, string m4A, string wav, string lyrics3 = "", string id3V1 ="")
        {
            // These are the characters stripped from the end of each candidate, so NUL padding
            // counts as blank just like spaces.
            var empty = new Char[] {' ', '\0'};

            string result;
            switch (fileType)
            {
                // Single-format types replace NULs with spaces first, then trim, and return at
                // once. For example, "Title\0\0" becomes "Title  " and then "Title".
                case AudioFileTypes.WAVE:
                    return wav.Replace('\0', ' ').TrimEnd(empty);
                case AudioFileTypes.M4A:
                    return m4A.Replace('\0', ' ').TrimEnd(empty);
                case AudioFileTypes.OGG:
                case AudioFileTypes.Oga:
                    // The Vorbis value is tried first, and an empty result falls back to ID3v1.
                    result = vorbis.TrimEnd(empty);
                    if (string.IsNullOrEmpty(result))
                    {
                        result = id3V1.TrimEnd(empty);
                    }

                    break;
                case AudioFileTypes.Lyrics3Cache:
                    return lyrics3.Replace('\0', ' ').TrimEnd(empty);

                // FLAC has the longest chain: APE and ID3v2 in priority order, then Lyrics3,
                // ID3v1, Vorbis and M4A. For example, with priority off, id3v2 = " \0" and ape =
                // "Band" gives "Band", because the ID3v2 value trims to empty.
                case AudioFileTypes.FLAC:
                    if (giveApePriority)
                    {
                        result = ape.TrimEnd(empty);
                        if (string.IsNullOrEmpty(result))
                            result = id3v2.TrimEnd(empty);
                    }
                    else
                    {
                        result = id3v2.TrimEnd(empty);
                        if (string.IsNullOrEmpty(result))
                            result = ape.TrimEnd(empty);
                    }

                    if (string.IsNullOrEmpty(result))
                        result = lyrics3.TrimEnd(empty);

                    if (string.IsNullOrEmpty(result))
                        result = id3V1.TrimEnd(empty);

                    if (string.IsNullOrEmpty(result))
                        result = vorbis.TrimEnd(empty);

                    if (string.IsNullOrEmpty(result))
                        result = m4A.TrimEnd(empty);

                    break;

                // These types use the same order as FLAC, but the chain stops after ID3v1, so
                // their Vorbis and M4A values are never read.
                case AudioFileTypes.MPEG:
                case AudioFileTypes.Ac3:
                case AudioFileTypes.DSF:
                case AudioFileTypes.MkA:
                    if (giveApePriority)
                    {
                        result = ape.TrimEnd(empty);
                        if (string.IsNullOrEmpty(result))
                            result = id3v2.TrimEnd(empty);
                    }
                    else
                    {
                        result = id3v2.TrimEnd(empty);
                        if (string.IsNullOrEmpty(result))
                            result = ape.TrimEnd(empty);
                    }

                    if (string.IsNullOrEmpty(result))
                        result = lyrics3.TrimEnd(empty);

                    if (string.IsNullOrEmpty(result))
                        result = id3V1.TrimEnd(empty);

                    break;

                // MPEGPlus reads APE and then ID3v1; the ID3v2 value is not consulted.
                case AudioFileTypes.MPEGPlus:
                    result = ape.TrimEnd(empty);
                    if (string.IsNullOrEmpty(result))
                        result = id3V1.TrimEnd(empty);

                    break;

                // WMA reads its native value and then ID3v1.
                case AudioFileTypes.WMA:
                    result = wma.TrimEnd(empty);
                    if (string.IsNullOrEmpty(result))
                        result = id3V1.TrimEnd(empty);

                    break;

                default:
                    // Unlisted types yield an empty string rather than null.
                    return string.Empty;
            }
            // The branches that reach this line were only trimmed, so NULs inside the text become
            // spaces here. For example, "A\0B " trims to "A\0B" and is returned as "A B". The
            // result can still be empty when every source was blank.
            return result.Replace('\0', ' ');
        }

        /// <summary>
        /// A value counts as missing when it is zero or negative, so a stored 0 is passed over in
        /// favour of the next format. If every source is missing, the last one tried is returned as
        /// it is, which may be 0 or negative. For example, MPEG without APE priority with id3v2 =
        /// 0, ape = 0 and lyrics3 = 7 returns 7.
        /// </summary>
        public int WeigthenedInt(AudioFileTypes fileType, bool giveApePriority, int id3v2, int ape,
                                          int vorbis, int wma, int m4A, int wav, int lyrics3, int id3V1)
        {
            switch (fileType)
            {
                // WAVE, M4A and Lyrics3Cache return their own value even when it is 0 or negative.
                case AudioFileTypes.WAVE:
                    return wav;
                case AudioFileTypes.M4A:
                    return m4A;
                case AudioFileTypes.OGG:
                case AudioFileTypes.Oga:
                    // The Vorbis value is tried first, then ID3v1.
                    int oggValue = vorbis;
                    if (oggValue <= 0)
                        oggValue = id3V1;

                    return oggValue;
                case AudioFileTypes.Lyrics3Cache:
                    return lyrics3;
                // The FLAC chain is APE and ID3v2 in priority order, then Lyrics3, ID3v1, Vorbis
                // and M4A.
                case AudioFileTypes.FLAC:
                    int flacValue;
                    if (giveApePriority)
                    {
                        flacValue = ape;
                        if (flacValue <= 0)
                            flacValue = id3v2;
                    }
                    else
                    {
                        flacValue = id3v2;
                        if (flacValue <= 0)
                            flacValue = ape;
                    }

                    if (flacValue <= 0)
                        flacValue = lyrics3;

                    if (flacValue <= 0)
                        flacValue = id3V1;

                    if (flacValue <= 0)
                        flacValue = vorbis;

                    if (flacValue <= 0)
                        flacValue = m4A;

                    return flacValue;
                case AudioFileTypes.MPEG:
                case AudioFileTypes.Ac3:
                case AudioFileTypes.DSF:
                case AudioFileTypes.MkA:
                    // These types stop after ID3v1. Each branch repeats the same chain with APE
                    // and ID3v2 swapped.
                    if (giveApePriority)
                    {
                        int mpegValue = ape;
                        if (mpegValue <= 0)
                            mpegValue = id3v2;

                        if (mpegValue <= 0)
                            mpegValue = lyrics3;

                        if (mpegValue <= 0)
                            mpegValue = id3V1;

                        return mpegValue;
                    }
                    else
                    {
                        int mpegValue = id3v2;
                        if (mpegValue <= 0)
                            mpegValue = ape;

                        if (mpegValue <= 0)
                            mpegValue = lyrics3;

                        if (mpegValue <= 0)
                            mpegValue = id3V1;

                        return mpegValue;
                    }
                case AudioFileTypes.MPEGPlus:
                    int mpcValue = ape;
                    if (mpcValue <= 0)
                        mpcValue = id3V1;

                    return mpcValue;
                case AudioFileTypes.WMA:
                    int wmaValue = wma;
                    if (wmaValue <= 0)
                        wmaValue = id3V1;

                    return wmaValue;
                default:
                    // -1 marks an unhandled type, but a listed type can also return -1 when that
                    // is its last source's value.
                    return -1;
            }
        }

        /// <summary>
        /// The selection matches WeigthenedInt, except that only negative values count as missing,
        /// so 0 is a real answer. For example, MPEG without APE priority with id3v2 = 0 and ape = 5
        /// gives 0 here but 5 from WeigthenedInt.
        /// </summary>
        public int WeigthenedIntEx(AudioFileTypes fileType, bool giveApePriority, int id3v2, int ape,
          int vorbis, int wma, int m4A, int wav, int lyrics3, int id3V1)
        {
            switch (fileType)
            {
                case AudioFileTypes.WAVE:
                    return wav;
                case AudioFileTypes.M4A:
                    return m4A;
                case AudioFileTypes.OGG:
                case AudioFileTypes.Oga:
                    int oggValue = vorbis;
                    // A Vorbis value of 0 is kept; only a negative one falls back to ID3v1.
                    if (oggValue < 0)
                        oggValue = id3V1;

                    return oggValue;
                case AudioFileTypes.Lyrics3Cache:
                    return lyrics3;
                // The FLAC order is the same as in WeigthenedInt; only the missing test changes to
                // < 0.
                case AudioFileTypes.FLAC:
                    int flacValue;
                    if (giveApePriority)
                    {
                        flacValue = ape;
                        if (flacValue < 0)
                            flacValue = id3v2;
                    }
                    else
                    {
                        flacValue = id3v2;
                        if (flacValue < 0)
                            flacValue = ape;
                    }

                    if (flacValue < 0)
                        flacValue = lyrics3;

                    if (flacValue < 0)
                        flacValue = id3V1;

                    if (flacValue < 0)
                        flacValue = vorbis;

                    if (flacValue < 0)
                        flacValue = m4A;

                    return flacValue;
                case AudioFileTypes.MPEG:
                case AudioFileTypes.Ac3:
                case AudioFileTypes.DSF:
                case AudioFileTypes.MkA:
                    if (giveApePriority)
                    {
                        int mpegValue = ape;
                        if (mpegValue < 0)
                            mpegValue = id3v2;

                        if (mpegValue < 0)
                            mpegValue = lyrics3;

                        if (mpegValue < 0)
                            mpegValue = id3V1;

                        return mpegValue;
                    }
                    else
                    {
                        int mpegValue = id3v2;
                        if (mpegValue < 0)
                            mpegValue = ape;

                        if (mpegValue < 0)
                            mpegValue = lyrics3;

                        if (mpegValue < 0)
                            mpegValue = id3V1;

                        return mpegValue;
                    }
                case AudioFileTypes.MPEGPlus:
                    int mpcValue = ape;
                    if (mpcValue < 0)
                        mpcValue = id3V1;

                    return mpcValue;
                case AudioFileTypes.WMA:
                    int wmaValue = wma;
                    if (wmaValue < 0)
                        wmaValue = id3V1;

                    return wmaValue;
                default:
                    // Unhandled types return -1, which lies in the range this method treats as
                    // missing.
                    return -1;
            }
        }

        /// <summary>
        /// A date counts as missing when IsEmpty is true; the fallback order matches the integer
        /// methods. Unlisted file types return a default ImDate.
        /// </summary>
        public ImDate WeigthenedDate(AudioFileTypes fileType, bool giveApePriority, ImDate id3v2, ImDate ape,
          ImDate vorbis, ImDate wma, ImDate m4A, ImDate wav, ImDate lyrics3, ImDate id3V1)
        {
            // WAVE, M4A and Lyrics3Cache return their own date even when it is empty; only the
            // chained types fall back.
            switch (fileType)
            {
                case AudioFileTypes.WAVE:
                    return wav;
                case AudioFileTypes.M4A:
                    return m4A;
                case AudioFileTypes.OGG:
                case AudioFileTypes.Oga:
                    ImDate oggValue = vorbis;
                    if (oggValue.IsEmpty)
                        oggValue = id3V1;

                    return oggValue;
                case AudioFileTypes.Lyrics3Cache:
                    return lyrics3;
                // FLAC keeps the longest chain, ending with Vorbis and then M4A.
                case AudioFileTypes.FLAC:
                    ImDate flacValue;
                    if (giveApePriority)
                    {
                        flacValue = ape;
                        if (flacValue.IsEmpty)
                            flacValue = id3v2;
                    }
                    else
                    {
                        flacValue = id3v2;
                        if (flacValue.IsEmpty)
                            flacValue = ape;
                    }

                    if (flacValue.IsEmpty)
                        flacValue = lyrics3;

                    if (flacValue.IsEmpty)
                        flacValue = id3V1;

                    if (flacValue.IsEmpty)
                        flacValue = vorbis;

                    if (flacValue.IsEmpty)
                        flacValue = m4A;

                    return flacValue;
                case AudioFileTypes.MPEG:
                case AudioFileTypes.Ac3:
                case AudioFileTypes.DSF:
                case AudioFileTypes.MkA:
                    // Both branches try the same four formats and differ only in whether APE or
                    // ID3v2 is read first.
                    if (giveApePriority)
                    {
                        ImDate mpegValue = ape;
                        if (mpegValue.IsEmpty)
                            mpegValue = id3v2;

                        if (mpegValue.IsEmpty)
                            mpegValue = lyrics3;

                        if (mpegValue.IsEmpty)
                            mpegValue = id3V1;

                        return mpegValue;
                    }
                    else
                    {
                        ImDate mpegValue = id3v2;
                        if (mpegValue.IsEmpty)
                            mpegValue = ape;

                        if (mpegValue.IsEmpty)
                            mpegValue = lyrics3;

                        if (mpegValue.IsEmpty)
                            mpegValue = id3V1;

                        return mpegValue;
                    }
                case AudioFileTypes.MPEGPlus:
                    ImDate mpcValue = ape;
                    if (mpcValue.IsEmpty)
                        mpcValue = id3V1;

                    return mpcValue;
                case AudioFileTypes.WMA:
                    ImDate wmaValue = wma;
                    if (wmaValue.IsEmpty)
                        wmaValue = id3V1;

                    return wmaValue;
                default:
                    return new ImDate();
            }
        }

        /// <summary>
        /// A list counts as missing when it is null or has no items, and the result itself can be
        /// null or empty. There are no Lyrics3 or ID3v1 parameters here. Lyrics3Cache falls to the
        /// default branch and returns null, like every other unlisted type.
        /// </summary>
        public List<ImPictureFrame> WeigthenedPics(AudioFileTypes fileType, bool giveApePriority, List<ImPictureFrame> id3v2, List<ImPictureFrame> ape,
             List<ImPictureFrame> vorbis, List<ImPictureFrame> wma, List<ImPictureFrame> m4A, List<ImPictureFrame> wav)
        {
            switch (fileType)
            {
                case AudioFileTypes.WAVE:
                    // Single-format types return the list reference passed in, without checking it
                    // for null or emptiness.
                    return wav;
                case AudioFileTypes.M4A:
                    return m4A;
                case AudioFileTypes.OGG:
                case AudioFileTypes.Oga:
                    return vorbis;
                case AudioFileTypes.FLAC:
                    {
                        // For FLAC only one of the APE and ID3v2 lists is read, chosen by
                        // giveApePriority, and the chain then moves to Vorbis and M4A. For
                        // example, with priority on, ape empty, id3v2 holding two pictures, vorbis
                        // null and m4A holding one picture, the M4A list is returned.
                        var pictures = giveApePriority ? ape : id3v2;

                        if (pictures == null || pictures.Count == 0)
                            pictures = vorbis;

                        if (pictures == null || pictures.Count == 0)
                            pictures = m4A;

                        return pictures;
                    }

                case AudioFileTypes.MPEG:
                case AudioFileTypes.Ac3:
                case AudioFileTypes.DSF:
                case AudioFileTypes.MkA:
                    // These types try only APE and ID3v2, in priority order. The second list is
                    // returned even if it is also null or empty.
                    if (giveApePriority)
                    {
                        var pictures = ape;
                        if (pictures == null || pictures.Count == 0)
                            pictures = id3v2;

                        return pictures;
                    }
                    else
                    {
                        var pictures = id3v2;
                        if (pictures == null || pictures.Count == 0)
                            pictures = ape;

                        return pictures;
                    }
                case AudioFileTypes.MPEGPlus:
                    // MPEGPlus and WMA return their native list with no fallback.
                    return ape;
                case AudioFileTypes.WMA:
                    return wma;
                default:
                    return null;
            }
        }
    }
}
