namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// Interprets libFLAC's raw 18-byte STREAMINFO block.
/// </summary>
public static class FlacStreamInfoReader
{
    /// <summary>
    /// Metadata block length without its 4-byte header.
    /// </summary>
    public const int InfoLength = 18;

    /// <summary>
    /// Length of the embedded MD5 signature.
    /// </summary>
    public const int Md5Length = 16;

    /// <summary>
    /// Unpacks the fixed STREAMINFO layout plus the separately returned MD5 signature.
    /// </summary>
    public static FlacStreamInfo Read(byte[] info, byte[] md5)
    {
        if (info.Length < InfoLength)
        {
            throw new ArgumentException($"STREAMINFO must be at least {InfoLength} bytes.", nameof(info));
        }

        // Sample rate is 20 bits spanning bytes 10 to 12, ending in the high nibble of byte 12.
        int sampleRate = (info[10] << 12) | (info[11] << 4) | (info[12] >> 4);
        // Channels and bits per sample are stored minus one, so one is added back; the 3-bit field
        // gives 1 to 8 channels.
        int channels = ((info[12] >> 1) & 0x07) + 1;
        int bits = (((info[12] & 0x01) << 4) | (info[13] >> 4)) + 1;

        // Total samples is 36 bits: the low nibble of byte 13 followed by bytes 14 to 17.
        long totalSamples = ((long)(info[13] & 0x0F) << 32) |
                            ((long)info[14] << 24) |
                            ((long)info[15] << 16) |
                            ((long)info[16] << 8) |
                            info[17];

        return new FlacStreamInfo(
            MinBlockSize: (info[0] << 8) | info[1],
            MaxBlockSize: (info[2] << 8) | info[3],
            MinFrameSize: (info[4] << 16) | (info[5] << 8) | info[6],
            MaxFrameSize: (info[7] << 16) | (info[8] << 8) | info[9],
            SampleRate: sampleRate,
            Channels: channels,
            BitsPerSample: bits,
            TotalSamples: totalSamples,
            Md5Set: md5.Length == Md5Length && md5.Any(b => b != 0));
    }
}
