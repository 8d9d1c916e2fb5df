/*
 * Holds the tables that sort MP4 metadata item atoms by value kind, plus the byte-level readers
 * and writers for atom headers, numbers and names. The readers take counts from the caller and
 * pull bytes straight from the stream, so the stream position advances by exactly the bytes
 * consumed. The writers emit fixed-width big-endian numbers and one byte per name character, which
 * is what WriteAtomHeader relies on to produce a size followed by a name.
 */
using System.IO;
using System.Linq;
using System.Text;

namespace ZalreLia.AudioFormats.M4A
{
    /// <summary>
    /// Big-endian reading and writing for MP4 atoms, and the kind of item each ilst atom name
    /// holds.
    /// </summary>
    public static class M4AHelpers
    {
        // Atom names carry the © sign as byte 0xA9, so names are read and written as Latin-1.
        private static readonly Encoding Latin1 = Encoding.Latin1;

        /// <summary>
        /// Matching is exact and case-sensitive, so "©nam" is a text atom but "©NAM" is not; a name
        /// found in none of these tables is none of the kinds below.
        /// </summary>
        private static readonly string[] TextAtoms =
        {
            "©nam", "©ART", "aART", "©alb", "©gen", "©wrt", "©day", "©cmt", "©lyr", "©grp", "©too",
            "©enc", "©cpy", "©ope", "ISRC", "alba", "also", "alve", "arso", "astt", "aurl", "biog",
            "cat#", "cond", "curl", "furl", "h2ra", "hcf1", "hcf2", "hcf3", "hcf4", "hcf5", "hcf6",
            "hcf7", "hcf8", "hcf9", "hcfx", "labl", "lyrt", "mlng", "mood", "muar", "olyr", "orch",
            "orfn", "otit", "owne", "oyer", "pose", "pref", "pron", "puid", "purl", "rely", "remx",
            "rurl", "situ", "soaa", "soal", "soar", "sonm", "stud", "surl", "sutr", "temp", "tipl",
            "tiso", "tit3", "tkey", "tmcl", "tmed"
        };

        /// <summary>
        /// Names are checked by a linear search of a small array; adding a name here is enough to
        /// make IsInt16Atom accept it.
        /// </summary>
        private static readonly string[] Int16Atoms = { "tmpo", "rati", "obsc", "rtyp", "qual" };
        private static readonly string[] TrackAtoms = { "trkn", "disk" };
        private static readonly string[] BoolAtoms = { "cpil", "pgap", "pcst" };

        /// <summary>
        /// A null name returns false from every test here, since Contains and == both compare null
        /// without throwing.
        /// </summary>
        public static bool IsTextAtom(this string name) => TextAtoms.Contains(name);
        public static bool IsInt16Atom(this string name) => Int16Atoms.Contains(name);
        public static bool IsTrackAtom(this string name) => TrackAtoms.Contains(name);
        public static bool IsBoolAtom(this string name) => BoolAtoms.Contains(name);
        public static bool IsPictureAtom(this string name) => name == "covr";
        public static bool IsCustomAtom(this string name) => name == "----";

        /// <summary>
        /// Reads count bytes (at most 4) as a big-endian unsigned number.
        /// </summary>
        public static int GetBytes(Stream stream, int count)
        {
            // Each byte shifts the total left by eight, so 00 00 01 2C with count 4 gives 300. A
            // count of 0 returns 0. If the stream ends early, the loop stops and the result holds
            // only the bytes read: reading 4 from a stream holding just 01 2C also gives 300. With
            // four bytes whose first is 0x80 or more, the int comes out negative; with more than
            // four, the earliest bytes shift out.
            int result = 0;
            for (int i = 0; i < count; i++)
            {
                int b = stream.ReadByte();
                if (b < 0) break;
                result = (result << 8) | b;
            }
            return result;
        }

        /// <summary>
        /// Stream.Read may return fewer bytes than asked, and only those are decoded, so the string
        /// can be shorter than count. A count of zero or less returns empty without touching the
        /// stream.
        /// </summary>
        public static string GetString(Stream stream, int count)
        {
            if (count <= 0) return string.Empty;
            var buffer = new byte[count];
            int read = stream.Read(buffer, 0, count);
            return Latin1.GetString(buffer, 0, read);
        }

        /// <summary>
        /// Same rules as GetString, but the bytes are decoded as UTF-8, so the character count can
        /// be smaller than the byte count.
        /// </summary>
        public static string GetStringUtf8(Stream stream, int count)
        {
            if (count <= 0) return string.Empty;
            var buffer = new byte[count];
            int read = stream.Read(buffer, 0, count);
            return Encoding.UTF8.GetString(buffer, 0, read);
        }

        /// <summary>
        /// Most significant byte first: 300 is written as 00 00 01 2C, and -1 as FF FF FF FF.
        /// </summary>
        public static void WriteBigEndian(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        /// <summary>
        /// Two bytes, high byte first: 300 becomes 01 2C and -2 becomes FF FE.
        /// </summary>
        public static void WriteBigEndian16Bit(Stream stream, short value)
        {
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        /// <summary>
        /// Latin-1 gives one byte per character, so a four-character atom name always writes four
        /// bytes.
        /// </summary>
        public static void WriteString(Stream stream, string value)
        {
            var bytes = Latin1.GetBytes(value);
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes the 4-byte size before the name, so a four-character name gives an 8-byte header;
        /// the size is written as passed, and the caller decides what it covers.
        /// </summary>
        public static void WriteAtomHeader(Stream stream, string name, int size)
        {
            WriteBigEndian(stream, size);
            WriteString(stream, name);
        }

        /// <summary>
        /// Data type flag of a text item: 1, UTF-8 text.
        /// </summary>
        public static int GetFlagsForTextAtom(string key) => 1;

        /// <summary>
        /// Data type flag of a number item: 21, big-endian signed integer.
        /// </summary>
        public static int GetFlagsForInt16Atom(string key) => 21;
    }
}
