/*
 * Builds each test file in memory as a byte array. The small endian writers at the end fill every
 * length and offset field so it matches the bytes that follow. Each format holds about one second
 * at SampleRate: 39 MPEG frames, a FLAC stream of 44100 samples, an Ogg audio page at granule
 * 44100, 43 AAC samples of 1024, and 44100 four-byte WAV frames. M4A builds its moov twice so the
 * chunk offset can point exactly at the audio.
 */
using System.Buffers.Binary;
using System.Text;

namespace ZalreLia.Tests;

/// <summary>
/// Makes minimal valid audio files of about one second, without any tag: silent MPEG frames, a
/// FLAC stream header, an Ogg Vorbis stream (headers and one audio page), an M4A with the audio
/// data after the moov atom, and a PCM WAV.
/// </summary>
public static class AudioFiles
{
    public const int SampleRate = 44100;

    /// <summary>
    /// 417 is 144 × 128000 / 44100 = 417.96 rounded down, the size of an unpadded frame at this
    /// rate.
    /// </summary>
    public static byte[] Mp3()
    {
        // MPEG-1 Layer III, 128 kbit/s, 44.1 kHz, stereo: 417 bytes per frame of 1152 samples.
        var frame = new byte[417];
        frame[0] = 0xFF;
        frame[1] = 0xFB;
        frame[2] = 0x90;
        frame[3] = 0x04;
        var data = new List<byte>();
        // 39 frames of 1152 samples are 44928 samples, about 1.02 seconds.
        for (int i = 0; i < 39; i++)
            data.AddRange(frame);
        return data.ToArray();
    }

    public static byte[] Flac()
    {
        var ms = new MemoryStream();
        ms.Write("fLaC"u8);
        // STREAMINFO, the last metadata block.
        ms.WriteByte(0x80);
        ms.Write([0, 0, 34]);
        var info = new byte[34];
        BinaryPrimitives.WriteUInt16BigEndian(info.AsSpan(0), 4096);
        BinaryPrimitives.WriteUInt16BigEndian(info.AsSpan(2), 4096);
        // sample rate (20 bits), channels - 1 (3 bits), bits per sample - 1 (5 bits), total samples (36 bits)
        ulong packed = ((ulong)SampleRate << 44) | (1UL << 41) | (15UL << 36) | (ulong)SampleRate;
        // The 44100 rate fills the top 20 bits, 1 means two channels, and 15 means 16 bits per
        // sample. The low 36 bits hold 44100 samples, which is one second.
        BinaryPrimitives.WriteUInt64BigEndian(info.AsSpan(10), packed);
        ms.Write(info);
        // stand-in for the audio frames
        ms.Write([0xFF, 0xF8, 0x69, 0x08, 0x00, 0x00]);
        ms.Write(new byte[2048]);
        return ms.ToArray();
    }

    public static byte[] OggVorbis()
    {
        // Each Vorbis header packet starts with its type byte (1, 3, 5) and the word vorbis. The
        // identification packet gives version 0, two channels, the rate and a nominal 128000
        // bit/s. It ends with framing byte 1, as the comment packet does after its vendor string
        // and zero user comments.
        var identification = new MemoryStream();
        identification.WriteByte(1);
        identification.Write("vorbis"u8);
        identification.Write(Le32(0));
        identification.WriteByte(2);
        identification.Write(Le32(SampleRate));
        identification.Write(Le32(0));
        identification.Write(Le32(128000));
        identification.Write(Le32(0));
        identification.WriteByte(0xB8);
        identification.WriteByte(1);

        var comment = new MemoryStream();
        comment.WriteByte(3);
        comment.Write("vorbis"u8);
        var vendor = "test encoder"u8.ToArray();
        comment.Write(Le32(vendor.Length));
        comment.Write(vendor);
        comment.Write(Le32(0));
        comment.WriteByte(1);

        var setup = new MemoryStream();
        setup.WriteByte(5);
        setup.Write("vorbis"u8);
        setup.Write(new byte[40]);

        var ms = new MemoryStream();
        const uint serial = 0x1234;
        // Flag 0x02 starts the stream with the identification packet alone on its page, and the
        // comment and setup packets share the next page. Flag 0x04 ends the stream on the audio
        // page, whose granule of 44100 samples gives one second.
        ms.Write(OggPage(0x02, 0, serial, 0, [identification.ToArray()]));
        ms.Write(OggPage(0x00, 0, serial, 1, [comment.ToArray(), setup.ToArray()]));
        ms.Write(OggPage(0x04, SampleRate, serial, 2, [new byte[16000]]));
        return ms.ToArray();
    }

    /// <summary>
    /// Collects the lacing values and bodies, writes the header with a zero checksum, then computes
    /// the CRC over the whole finished page and stores it at byte 22 (4 + 1 + 1 + 8 + 4 + 4).
    /// </summary>
    private static byte[] OggPage(byte flags, long granule, uint serial, uint sequence, byte[][] packets)
    {
        var lacing = new List<byte>();
        var body = new MemoryStream();
        foreach (var packet in packets)
        {
            int left = packet.Length;
            // A packet of L bytes takes L / 255 values of 255 and one of L % 255, which is 0 when
            // L is a multiple of 255. The 16000-byte audio packet takes 62 of 255 and one of 190.
            while (left >= 255)
            {
                lacing.Add(255);
                left -= 255;
            }
            lacing.Add((byte)left);
            body.Write(packet);
        }
        var page = new MemoryStream();
        page.Write("OggS"u8);
        page.WriteByte(0);
        page.WriteByte(flags);
        var number = new byte[8];
        BinaryPrimitives.WriteInt64LittleEndian(number, granule);
        page.Write(number);
        page.Write(Le32((int)serial));
        page.Write(Le32((int)sequence));
        page.Write(Le32(0));
        // The segment count is one byte, so the packets of one page must need at most 255 lacing
        // values.
        page.WriteByte((byte)lacing.Count);
        page.Write(lacing.ToArray());
        page.Write(body.ToArray());
        var bytes = page.ToArray();
        BinaryPrimitives.WriteUInt32LittleEndian(bytes.AsSpan(22), OggCrc(bytes));
        return bytes;
    }

    /// <summary>
    /// This is MSB-first CRC-32 with polynomial 0x04C11DB7, starting at 0 and with no final XOR, as
    /// Ogg pages use. The checksum field must be zero while it runs.
    /// </summary>
    private static uint OggCrc(byte[] data)
    {
        uint crc = 0;
        foreach (var b in data)
        {
            crc ^= (uint)b << 24;
            for (int i = 0; i < 8; i++)
                crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
        }
        return crc;
    }

    /// <summary>
    /// An AAC track of one second; the audio data (mdat) follows the moov atom, whose stco points
    /// at the first audio byte, which is AudioMarker. With items, moov/udta/meta/ilst holds a
    /// title, an item the tag library does not know ("stik") and an iTunes "----" item; with
    /// secondTitle, a second title item follows the first.
    /// </summary>
    public static byte[] M4A(bool withItems = false, bool secondTitle = false)
    {
        byte[] mdatPayload = new byte[4000];
        // This is the byte that stco points at.
        mdatPayload[0] = AudioMarker;
        byte[] ftyp = Atom("ftyp", [.. "M4A "u8, .. Be32(0), .. "M4A "u8, .. "mp42"u8, .. "isom"u8]);

        // Both calls capture the same withItems and secondTitle flags. Only chunkOffset differs,
        // and it is a fixed four-byte field, so the moov length does not depend on it.
        byte[] Moov(int chunkOffset)
        {
            byte[] mvhd = Atom("mvhd", [.. Be32(0), .. Be32(0), .. Be32(0), .. Be32(1000), .. Be32(1000),
                .. Be32(0x00010000), .. Be16(0x0100), .. new byte[10], .. Matrix(), .. new byte[24], .. Be32(2)]);
            byte[] tkhd = Atom("tkhd", [.. Be32(7), .. Be32(0), .. Be32(0), .. Be32(1), .. Be32(0), .. Be32(1000),
                .. new byte[8], .. Be16(0), .. Be16(0), .. Be16(0x0100), .. Be16(0), .. Matrix(), .. Be32(0), .. Be32(0)]);
            byte[] mdhd = Atom("mdhd", [.. Be32(0), .. Be32(0), .. Be32(0), .. Be32(SampleRate), .. Be32(SampleRate),
                .. Be16(0x55C4), .. Be16(0)]);
            byte[] hdlr = Atom("hdlr", [.. Be32(0), .. Be32(0), .. "soun"u8, .. new byte[12], 0]);
            // The descriptor lengths nest. The 17 bytes of tag 0x04 include the 4-byte tag 0x05
            // descriptor. The 25 bytes of tag 0x03 cover its 3 bytes of id and flags, then both of
            // those, then the 3-byte tag 0x06.
            byte[] esds = Atom("esds", [.. Be32(0),
                0x03, 25, 0, 1, 0,
                0x04, 17, 0x40, 0x15, 0, 0, 0, .. Be32(128000), .. Be32(128000),
                0x05, 2, 0x12, 0x10,
                0x06, 1, 0x02]);
            // The rate is 16.16 fixed point. 44100 << 16 exceeds int.MaxValue and wraps negative,
            // but Be32 writes the same 32 bits as the unsigned value.
            byte[] mp4a = Atom("mp4a", [.. new byte[6], .. Be16(1), .. new byte[8], .. Be16(2), .. Be16(16),
                .. Be16(0), .. Be16(0), .. Be32(SampleRate << 16), .. esds]);
            byte[] stsd = Atom("stsd", [.. Be32(0), .. Be32(1), .. mp4a]);
            // 43 samples of 1024 make 44032 samples, about one second at 44100.
            byte[] stts = Atom("stts", [.. Be32(0), .. Be32(1), .. Be32(43), .. Be32(1024)]);
            byte[] stsc = Atom("stsc", [.. Be32(0), .. Be32(1), .. Be32(1), .. Be32(43), .. Be32(1)]);
            var sizes = new List<byte>();
            for (int i = 0; i < 43; i++) sizes.AddRange(Be32(93));
            // Sample size 0 means each size is listed. 43 × 93 = 3999 bytes, which fits in the
            // 4000-byte mdat payload.
            byte[] stsz = Atom("stsz", [.. Be32(0), .. Be32(0), .. Be32(43), .. sizes]);
            byte[] stco = Atom("stco", [.. Be32(0), .. Be32(1), .. Be32(chunkOffset)]);
            byte[] stbl = Atom("stbl", [.. stsd, .. stts, .. stsc, .. stsz, .. stco]);
            byte[] smhd = Atom("smhd", [.. Be32(0), .. Be32(0)]);
            byte[] dref = Atom("dref", [.. Be32(0), .. Be32(1), .. Atom("url ", Be32(1))]);
            byte[] dinf = Atom("dinf", dref);
            byte[] minf = Atom("minf", [.. smhd, .. dinf, .. stbl]);
            byte[] mdia = Atom("mdia", [.. mdhd, .. hdlr, .. minf]);
            byte[] trak = Atom("trak", [.. tkhd, .. mdia]);
            if (!withItems)
                return Atom("moov", [.. mvhd, .. trak]);
            byte[] ilst = Atom("ilst", [
                .. Atom("©nam", Atom("data", [.. Be32(1), .. Be32(0), .. "Old title"u8])),
                .. (secondTitle ? Atom("©nam", Atom("data", [.. Be32(1), .. Be32(0), .. "Second title"u8])) : []),
                .. Atom("stik", Atom("data", [.. Be32(21), .. Be32(0), 1])),
                .. Atom("----", [
                    .. Atom("mean", [.. Be32(0), .. "com.apple.iTunes"u8]),
                    .. Atom("name", [.. Be32(0), .. "iTunSMPB"u8]),
                    .. Atom("data", [.. Be32(1), .. Be32(0), .. "smpb value"u8])])]);
            byte[] metaHdlr = Atom("hdlr", [.. Be32(0), .. Be32(0), .. "mdirappl"u8, .. Be32(0), .. Be32(0), 0, 0]);
            // meta is a full atom, so its four version and flag bytes come before the hdlr child.
            byte[] udta = Atom("udta", Atom("meta", [.. Be32(0), .. metaHdlr, .. ilst]));
            return Atom("moov", [.. mvhd, .. trak, .. udta]);
        }

        // This first pass only measures the moov.
        int moovLength = Moov(0).Length;
        // Adding ftyp, moov and the 8-byte mdat header gives the offset of the first mdat payload
        // byte, where AudioMarker sits.
        int audioOffset = ftyp.Length + moovLength + 8;
        return [.. ftyp, .. Moov(audioOffset), .. Atom("mdat", mdatPayload)];
    }

    public const byte AudioMarker = 0xA7;

    public static byte[] Wav()
    {
        int dataLength = SampleRate * 4;
        var ms = new MemoryStream();
        ms.Write("RIFF"u8);
        // The RIFF size counts what follows it: WAVE (4), the fmt chunk (8 + 16) and the data
        // header (8) make 36, plus the samples.
        ms.Write(Le32(36 + dataLength));
        ms.Write("WAVE"u8);
        ms.Write("fmt "u8);
        ms.Write(Le32(16));
        ms.Write(Le16(1));
        ms.Write(Le16(2));
        ms.Write(Le32(SampleRate));
        // Two 16-bit channels give 4 bytes per frame and 176400 bytes per second, so dataLength
        // holds exactly one second.
        ms.Write(Le32(SampleRate * 4));
        ms.Write(Le16(4));
        ms.Write(Le16(16));
        ms.Write("data"u8);
        ms.Write(Le32(dataLength));
        ms.Write(new byte[dataLength]);
        return ms.ToArray();
    }

    /// <summary>
    /// A small PNG image (97 bytes; the ID3v2 tag keeps pictures of more than 64 bytes only). Only
    /// its signature is looked at by the tags.
    /// </summary>
    public static byte[] Png() =>
    [
        0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A,
        0, 0, 0, 13, .. "IHDR"u8, 0, 0, 0, 1, 0, 0, 0, 1, 8, 2, 0, 0, 0, 0x90, 0x77, 0x53, 0xDE,
        0, 0, 0, 40, .. "IDAT"u8, .. Enumerable.Range(1, 40).Select(i => (byte)i), 0, 0, 0, 0,
        0, 0, 0, 0, .. "IEND"u8, 0xAE, 0x42, 0x60, 0x82
    ];

    private static byte[] Matrix() => [.. Be32(0x00010000), .. Be32(0), .. Be32(0), .. Be32(0), .. Be32(0x00010000), .. Be32(0), .. Be32(0), .. Be32(0), .. Be32(0x40000000)];

    /// <summary>
    /// The size counts the 8 header bytes too. Latin1 keeps ©nam at four bytes, since © is one byte
    /// there.
    /// </summary>
    private static byte[] Atom(string name, byte[] payload) => [.. Be32(8 + payload.Length), .. Encoding.Latin1.GetBytes(name), .. payload];

    private static byte[] Be32(int value)
    {
        var b = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(b, value);
        return b;
    }

    /// <summary>
    /// The value is cast to ushort, so only its low 16 bits are written.
    /// </summary>
    private static byte[] Be16(int value)
    {
        var b = new byte[2];
        BinaryPrimitives.WriteUInt16BigEndian(b, (ushort)value);
        return b;
    }

    private static byte[] Le32(int value)
    {
        var b = new byte[4];
        BinaryPrimitives.WriteInt32LittleEndian(b, value);
        return b;
    }

    private static byte[] Le16(int value)
    {
        var b = new byte[2];
        BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)value);
        return b;
    }
}
