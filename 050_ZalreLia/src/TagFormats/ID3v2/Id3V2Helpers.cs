/*
 * Static helpers for ID3v2 frames: they write strings in the frame text encodings with matching
 * terminators and measure those strings, and they decode 4-byte sizes in sync-safe (7 bits per
 * byte) or plain big-endian form. They also map the encoding byte to Id3V2TextEncoding, remove
 * unsynchronisation bytes from frame bodies, turn "(n)"-style genre strings into names, check
 * frame keys, and map quality texts and rating values to labels. Every method works only on its
 * arguments and a stream it is given, with no shared state.
 */
using System.Text;
using ZalreLia.Abstractions.Types;
using ZalreLia.Helpers;

namespace ZalreLia.TagFormats.ID3v2;

/// <summary>
/// This static class <see cref="Id3V2Helpers"/> contains helper mechanisms to read and write MP3 ID3v2 tag frames.
/// </summary>
public static class Id3V2Helpers
{
    /// <summary>
    /// The ASCII path encodes with ISO-8859-1 and drops a leading '?' byte, so "?abc" writes "abc".
    /// Empty text writes nothing for ASCII and UTF-8, but a lone FF FE byte-order mark for Unicode.
    /// Undefined matches no case and writes nothing.
    /// </summary>
    public static void WriteEncodedString(Stream stream, string data, Id3V2TextEncoding encoding)
    {
        byte[]? bytes;
        switch (encoding)
        {
            case Id3V2TextEncoding.ASCII:

                bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(data);
                if (bytes.Length == 0)
                {
                    return;
                }

                if (bytes[0] == Encoding.GetEncoding("ISO-8859-1").GetBytes("?")[0])
                {
                    var withoutMark = bytes.Skip(1).Take(bytes.Length - 1).ToArray();
                    stream.Write(withoutMark, 0, withoutMark.Length);
                }
                else
                {
                    stream.Write(bytes, 0, bytes.Length);
                }

                break;
            case Id3V2TextEncoding.UTF8:

                bytes = Encoding.UTF8.GetBytes(data);
                if (bytes.Length == 0)
                {
                    return;
                }

                stream.Write(bytes, 0, bytes.Length);
                break;
            case Id3V2TextEncoding.Unicode:


                bytes = Encoding.Unicode.GetBytes(data);
                if (bytes.Length == 0)
                {
                    var preamble = Encoding.Unicode.GetPreamble();
                    stream.Write(preamble, 0, preamble.Length);
                }
                else
                {
                    // Encoding.Unicode bytes carry no byte-order mark, so FF FE is added unless
                    // the string itself starts with U+FEFF, which avoids writing the mark twice.
                    if (bytes[0] != 255 || bytes[1] != 254)
                    {
                        var preamble = Encoding.Unicode.GetPreamble();
                        stream.Write(preamble, 0, preamble.Length);
                    }

                    stream.Write(bytes, 0, bytes.Length);
                }

                break;
        }
    }

    public static void WriteEncodedStringNullTerminated(this Stream stream, string data,
        Id3V2TextEncoding encoding)
    {
        WriteEncodedString(stream, data, encoding);


        // Appends one zero byte for ASCII and UTF-8 and two for Unicode; Undefined gets no
        // terminator.
        switch (encoding)
        {
            case Id3V2TextEncoding.ASCII:
            case Id3V2TextEncoding.UTF8:

                stream.WriteByte(0);

                break;
            case Id3V2TextEncoding.Unicode:
                stream.WriteByte(0);
                stream.WriteByte(0);
                break;
        }
    }

    /// <summary>
    /// Mirrors the leading-'?' drop in WriteEncodedString. It counts characters, which equals
    /// ISO-8859-1 bytes because that encoding uses one byte per character.
    /// </summary>
    public static int LengthOfASCIIString(string data)
    {
        var bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(data);

        if (bytes.Length != 0 && bytes[0] == 0x3f) // '?'
        {
            return data.Length - 1;
        }

        return data.Length;
    }

    public static int LengthOfUtf8String(string data)
    {
        var bytes = Encoding.UTF8.GetBytes(data);
        return bytes.Length;
    }

    /// <summary>
    /// Each byte carries 7 bits: bytes 00 00 02 01 give 2·128 + 1 = 257.
    /// </summary>
    public static int ConvertToSyncSafeInteger(byte[] data)
    {
        return (data[0] * 2097152) + (data[1] * 16384) + (data[2] * 128) + data[3];
    }

    /// <summary>
    /// Plain big-endian value with no bit dropping: bytes 00 00 02 01 give 2·256 + 1 = 513.
    /// </summary>
    public static int GetSyncSafeInteger(byte[] data)
    {
        return (data[0] * 16777216) + (data[1] * 65536) + (data[2] * 256) + data[3];
    }

    /// <summary>
    /// Only 0, 1 and 3 are recognised; 2 and every other value map to Undefined.
    /// </summary>
    public static Id3V2TextEncoding GetTextEncoding(byte b)
    {
        return b switch
        {
            0 => Id3V2TextEncoding.ASCII,
            1 => Id3V2TextEncoding.Unicode,
            3 => Id3V2TextEncoding.UTF8,
            _ => Id3V2TextEncoding.Undefined
        };
    }

    public static string MapMedia(string data) =>
        data;

    /// <summary>
    /// Exact, case-sensitive matches only; any other text gives Undefined.
    /// </summary>
    public static TrackQuality MapQuality(string data)
    {
        if (string.Equals(data, "Excellent copy"))
        {
            return TrackQuality.Excellent;
        }

        if (string.Equals(data, "Very good copy"))
        {
            return TrackQuality.VeryGood;
        }

        if (string.Equals(data, "Good copy"))
        {
            return TrackQuality.Good;
        }

        if (string.Equals(data, "Fair copy"))
        {
            return TrackQuality.Fair;
        }

        if (string.Equals(data, "Poor copy"))
        {
            return TrackQuality.Poor;
        }

        return TrackQuality.Undefined;
    }

    /// <summary>
    /// Each "(x)" part becomes a name from Id3V1GenreObject when x is numeric, or x itself
    /// otherwise, and text after the last ")" is appended unless it repeats the result. For
    /// example, "(Rock)Rock" yields "Rock". The genre must be non-empty, because genre[0] is read
    /// first.
    /// </summary>
    public static string TranslateGenre(string genre)
    {
        var id3V1Genre = new Id3V1GenreObject();

        var sb = new StringBuilder();
        var org = genre;
        var translated = string.Empty;

        if (genre[0] == '(')
        {
            while (org.Contains('('))
            {
                org = org.Substring(1);
                var pos = org.IndexOf(')');
                if (pos != -1)
                {
                    var genreId = org.Substring(0, pos);
                    if (int.TryParse(genreId, out var i))
                    {
                        sb.Append(id3V1Genre.Genre((byte)i) + ", ");
                    }
                    else
                    {
                        sb.Append(genreId + ", ");
                    }

                    org = org.Substring(pos + 1);
                }
                else
                {
                    sb.Append(org + ", ");
                    break;
                }
            }
        }
        else
        {
            sb.Append(org);
            org = string.Empty;
        }

        // At this point org is the text after the last ")", or empty when the whole input was
        // parenthesised or did not start with "(".
        translated = sb.ToString();

        if (!string.IsNullOrEmpty(org))
        {
            var orgNoComa = translated.Replace(",", "");
            orgNoComa = orgNoComa.Trim();

            if (orgNoComa != org)
            {
                //we add the org. string at the end
                translated += org + ", ";
            }
            else
            {
                translated = org;
            }
        }

        translated = translated.Trim();

        // Removes the trailing comma left by the ", " separators; for example, "(17)" becomes just
        // the genre name.
        if (genre[0] == '(' && translated[translated.Length - 1] == ',')
        {
            translated = translated.Substring(0, translated.Length - 1);
        }

        return translated;
    }

    /// <summary>
    /// True only when the first character is 'X', 'Y' or 'Z'; the key must be non-empty.
    /// </summary>
    public static bool IsExperimentalFrame(string key)
    {
        if (key[0] == 'X' || key[0] == 'Y' || key[0] == 'Z')
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Joins the decimal values of the first four bytes without separators, so {0,0,2,1} becomes
    /// "0021".
    /// </summary>
    private static string DataToString(byte[] data)
    {
        var sb = new StringBuilder();
        for (var i = 0; i < 4; i++)
        {
            sb.Append(data[i]);
        }

        return sb.ToString();
    }

    public static int GetId3V2SyncSafeSizeFromStream(Stream stream, out string asString)
    {
        var buffer = new byte[4];

        stream.ReadExactly(buffer, 0, 4);
        asString = DataToString(buffer);

        return ConvertToSyncSafeInteger(buffer);
    }

    public static int GetId3V2SizeFromStream(Stream stream, out string asString)
    {
        var buffer = new byte[4];

        stream.ReadExactly(buffer, 0, 4);
        asString = DataToString(buffer);

        return GetSyncSafeInteger(buffer);
    }

    public static int GetId3V2SizeFromStream(Stream stream)
    {
        var buffer = new byte[4];

        stream.ReadExactly(buffer, 0, 4);

        return GetSyncSafeInteger(buffer);
    }

    /// <summary>
    /// Requires exactly four characters, each accepted by char.IsLetterOrDigit, which also accepts
    /// non-Latin letters and digits.
    /// </summary>
    public static bool IsValidId3V2Key(string key)
    {
        if (key.Length != 4)
        {
            return false;
        }

        return char.IsLetterOrDigit(key[0]) && char.IsLetterOrDigit(key[1]) && char.IsLetterOrDigit(key[2]) &&
               char.IsLetterOrDigit(key[3]);
    }

    /// <summary>
    /// Drops each 0x00 that directly follows 0xFF and copies every other byte. For example, FF 00
    /// E0 becomes FF E0, and newSize is 2.
    /// </summary>
    public static byte[] UnsynchronizeData(byte[] data, out long newSize)
    {
        var ms = new MemoryStream();
        var i = 0;
        for (; i < data.Length; i++)
        {
            var curr = data[i];
            if (i < data.Length - 1)
            {
                var next = data[i + 1];
                if (curr == 0xff && next == 0x00)
                {
                    ms.WriteByte(curr);
                    i++;
                }
                else
                {
                    ms.WriteByte(curr);
                }
            }
            else
            {
                ms.WriteByte(curr); //write last value
            }
        }

        if (i < data.Length)
        {
            var curr = data[i];
            ms.WriteByte(curr);
        }

        ms.Position = 0;
        newSize = ms.Length;

        var result = new byte[newSize];
        ms.ReadExactly(result, 0, (int)newSize);
        
        return result;
    }

    /// <summary>
    /// Only the listed rating values have labels; every other value returns an empty string.
    /// </summary>
    public static string ConvertRatingToMmjbPreference(int rating)
    {
        return rating switch
        {
            0xff => "EXCELLENT",
            0xcc or 0xe5 => "VERY GOOD",
            0x99 or 0xb2 => "GOOD",
            0x7f => "FAIR",
            0x4c or 0x66 => "POOR",
            0x19 or 0x33 => "BAD TASTE",
            _ => string.Empty
        };
    }
}
