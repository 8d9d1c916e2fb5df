/*
 * Stateless helpers for ID3v2 fields, each method standing on its own. They write strings in a
 * frame's text encoding with or without a terminator, and decode four-byte sizes either seven or
 * eight bits per byte. They also map the encoding byte to Id3V2TextEncoding, turn quality, genre
 * and rating values into strings or enums, check frame keys, and remove stuffed zero bytes from
 * unsynchronised data. The picture frame relies on GetTextEncoding, UnsynchronizeData and
 * WriteEncodedStringNullTerminated.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Types;

namespace ZalreLia.TagFormats
{
    public static class Id3V2Helpers
    {
        /// <summary>
        /// No terminator is written here. An empty ASCII or UTF-8 string writes nothing, an empty
        /// Unicode string still writes the preamble, and Undefined writes nothing at all.
        /// </summary>
        public static void WriteEncodedString(Stream stream, string data, Id3V2TextEncoding encoding)
        {
            byte[] g;
            switch (encoding)
            {
                case Id3V2TextEncoding.ASCII:
                    // The text is encoded as ISO-8859-1. A first byte of 63 is dropped, so for
                    // example a three-byte result writes two bytes; LengthOfASCIIString mirrors
                    // this.
                    g = Encoding.GetEncoding("ISO-8859-1").GetBytes(data);
                    if (g.Length == 0) return;
                    if (g.Length != 0 && g[0] == 63)
                    {
                        var rebuild = g.Skip(1).Take(g.Length - 1).ToArray();
                        stream.Write(rebuild, 0, rebuild.Length);
                    }
                    else
                        stream.Write(g, 0, g.Length);
                    break;
                case Id3V2TextEncoding.UTF8:
                    // UTF-8 is written without a preamble.
                    var result = Encoding.UTF8.GetBytes(data);
                    if (result.Length == 0) return;
                    stream.Write(result, 0, result.Length);
                    break;
                case Id3V2TextEncoding.Unicode:
                    g = Encoding.Unicode.GetBytes(data);
                    if (g.Length == 0)
                    {
                        byte[] preBom = Encoding.Unicode.GetPreamble();
                        stream.Write(preBom, 0, preBom.Length);
                    }
                    else
                    {
                        // Treated as already carrying a BOM only if it starts with FF FE; no
                        // second BOM is written then.
                        var dataDidHeBOM = g[0] == 255 && g[1] == 254;
                        if (!dataDidHeBOM)
                        {
                            byte[] preBom = Encoding.Unicode.GetPreamble();
                            stream.Write(preBom, 0, preBom.Length);
                        }
                        stream.Write(g, 0, g.Length);
                    }
                    break;
            }
        }

        public static void WriteEncodedStringNullTerminated(Stream stream, string data, Id3V2TextEncoding encoding)
        {
            // The early return for empty strings happens inside WriteEncodedString, so an empty
            // value still gets its terminator here.
            WriteEncodedString(stream, data, encoding);

            switch (encoding)
            {
                // ASCII and UTF-8 end with one zero byte, Unicode with two, and Undefined with
                // none.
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

        public static int LengthOfASCIIString(string data)
        {
            byte[] g = Encoding.GetEncoding("ISO-8859-1").GetBytes(data);
            // Counts characters rather than bytes, which is the same thing for ISO-8859-1, and
            // subtracts one when the encoded string starts with 63, as WriteEncodedString does.
            if (g.Length != 0 && g[0] == 63) return data.Length - 1;
            else
                return data.Length;
        }

        public static int ConvertToSyncSafeInteger(byte[] data)
        {
            // Seven bits are taken from each byte: bytes 0,0,2,1 give 2*128+1 = 257. The array
            // needs at least four entries.
            return data[0] * 2097152 + data[1] * 16384 + data[2] * 128 + data[3];
        }

        public static int GetSyncSafeInteger(byte[] data)
        {
            // Eight bits are taken from each byte, big-endian: bytes 0,0,1,0 give 256.
            return data[0] * 16777216 + data[1] * 65536 + data[2] * 256 + data[3];
        }

        public static Id3V2TextEncoding GetTextEncoding(byte b)
        {
            // Only 0, 1 and 3 are recognised. Every other byte, including 2, maps to Undefined.
            switch (b)
            {
                case 0:
                    return Id3V2TextEncoding.ASCII;
                case 1:
                    return Id3V2TextEncoding.Unicode;
                case 3:
                    return Id3V2TextEncoding.UTF8;
                default:
                    return Id3V2TextEncoding.Undefined;
            }
        }

        public static string MapMedia(string data)
        {
            return data;
        }

        /// <summary>
        /// Matches are exact and case-sensitive, and anything unmatched gives NotAvailable.
        /// </summary>
        public static TrackQuality MapQuality(string data)
        {
            if (string.Equals(data, "Excellent copy")) return TrackQuality.Excellent;
            if (string.Equals(data, "Very good copy")) return TrackQuality.VeryGood;
            if (string.Equals(data, "Good copy")) return TrackQuality.Good;
            if (string.Equals(data, "Fair copy")) return TrackQuality.Fair;
            if (string.Equals(data, "Poor copy")) return TrackQuality.Poor;
            return TrackQuality.NotAvailable;
        }

        /// <summary>
        /// Turns genre strings of the form "(17)(Rock)" or "(17)Rock" into a comma-separated list.
        /// Numeric ids go through Id3V1GenreObject.Genre and other bracketed text is kept as is.
        /// genre must be non-empty, since genre[0] is read.
        /// </summary>
        public static string TranslateGenre(string genre)
        {
            var genreTranslator = new Id3V1GenreObject();
            var rebuildGenre = new StringBuilder();

            string bal = genre;

            if (genre[0] == '(')
            {
                // Each pass drops the leading character and takes text up to the next ')'. With
                // "(17)(Rock)" the passes append the genre for 17 plus ", ", then "Rock, ",
                // leaving bal empty. With no ')' left, the rest is appended and the loop ends.
                while (!(bal.IndexOf('(') == -1))
                {
                    bal = bal.Substring(1);
                    int endIndex = bal.IndexOf(')');
                    if (endIndex != -1)
                    {
                        string genreId = bal.Substring(0, endIndex);
                        var valid = -1;
                        if (int.TryParse(genreId, out valid))
                        {
                            rebuildGenre.Append(genreTranslator.Genre((byte)valid) + ", ");
                        }
                        else
                        {
                            rebuildGenre.Append(genreId + ", ");
                        }
                        bal = bal.Substring(endIndex + 1);
                    }
                    else
                    {
                        rebuildGenre.Append(bal + ", ");
                        break;
                    }
                }
            }
            else
            {
                rebuildGenre.Append(bal);
                bal = string.Empty;
            }

            var retvalue = rebuildGenre.ToString();
            // Text left after the last ')' is appended unless it equals what was built, once
            // commas are removed and the result is trimmed. For "(17)Rock" the result becomes the
            // genre for 17, then ", Rock, ".
            if (!string.IsNullOrEmpty(bal))
            {
                var reBalGenre = retvalue.Replace(",", "");
                reBalGenre = reBalGenre.Trim();
                if (reBalGenre != bal) retvalue += bal + ", ";
                else retvalue = bal;
            }

            // messy ... let rest trim first
            retvalue = retvalue.Trim();
            if (genre[0] == '(')
            {
                // Only bracketed input has its trailing comma removed, so "(17)(Rock)" ends as the
                // genre for 17 followed by ", Rock".
                if (retvalue[retvalue.Length - 1] == ',') retvalue = retvalue.Substring(0,retvalue.Length - 1);
            }
            return retvalue;
        }

        public static bool IsExperimentalFrame(string key)
        {
            // Keys starting with X, Y or Z count as experimental. key must be non-empty.
            if (key[0] == 'X' || key[0] == 'Y' || key[0] == 'Z') return true;
            return false;
        }

        private static string dataToString(byte[] data)
        {
            var builder = new StringBuilder();
            // Concatenates the decimal values of the first four bytes with no separator: bytes
            // 0,0,2,1 give "0021".
            for (int i = 0; i < 4; i++) builder.Append(data[i]);
            return builder.ToString();
        }

        public static int GetId3V2SyncSafeSizeFromStream(Stream stream, out string asString)
        {
            // Consumes four bytes from the stream and decodes them seven bits per byte, also
            // returning the raw bytes as text.
            var bytes = new byte[4];
            stream.Read(bytes, 0, 4);
            asString = dataToString(bytes);
            return ConvertToSyncSafeInteger(bytes);
        }

        public static int GetId3V2SizeFromStream(Stream stream, out string asString)
        {
            // The eight-bits-per-byte counterpart to the method above.
            var bytes = new byte[4];
            stream.Read(bytes, 0, 4);
            asString = dataToString(bytes);
            return GetSyncSafeInteger(bytes);
        }

        public static int GetId3V2SizeFromStream(Stream stream)
        {
            var bytes = new byte[4];
            stream.Read(bytes, 0, 4);
            return GetSyncSafeInteger(bytes);
        }


        public static bool IsValidId3V2Key(string key)
        {
            // A valid key is exactly four characters, each a letter or digit as judged by
            // char.IsLetterOrDigit.
            if (key.Length != 4) return false;
            return char.IsLetterOrDigit(key[0]) && char.IsLetterOrDigit(key[1]) && char.IsLetterOrDigit(key[2]) &&
                   char.IsLetterOrDigit(key[3]);
        }

        public static byte[] UnsynchronizeData(byte[] data, out long newSize)
        {
            var nms = new MemoryStream();
            int a = 0;
            // Each 255 immediately followed by 0 is written once and the 0 is skipped. For
            // example, 255,0,224 becomes 255,224 with newSize 2. A final byte is always copied.
            while (a < data.Length)
            {
                byte b = data[a];
                if (a < data.Length - 1)
                {
                    byte bN = data[a + 1];
                    if (b == 255 && bN == 0)
                    {
                        nms.WriteByte(b);
                        a++;
                    }
                    else
                    {
                        nms.WriteByte(b);
                    }
                }
                else
                {
                    nms.WriteByte(b);
                }

                a++;
            }

            if (a < data.Length)
            {
                byte b = data[a];
                nms.WriteByte(b);
            }

            // rebuild data...
            nms.Position = 0;
            // newSize equals the output array length, which the picture frame then uses as its new
            // frame size.
            newSize = nms.Length;

            var outdata = new byte[newSize];
            nms.Read(outdata, 0, (int)newSize);
            return outdata;
        }

        public static string ConvertRatingToMmjbPreference(int rating)
        {
            // Only the listed rating values map to a label, and any other rating returns an empty
            // string.
            switch (rating)
            {
                case 255:
                    return "EXCELLENT";
                case 204:
                case 229:
                    return "VERY GOOD";
                case 153:
                case 178:
                    return "GOOD";
                case 127:
                    return "FAIR";
                case 76:
                case 102:
                    return "POOR";
                case 25:
                case 51:
                    return "BAD TASTE";
            }
            return string.Empty;
        }
    }
}
