/*
 * Opens a file as a decode-only float stream and reads it to the end in fixed chunks, feeding each
 * chunk to a SignalStatsAccumulator. It then packs the format info, the expected length and the
 * decoded duration into a DecodeScanResult. If the stream cannot be created, the result carries
 * only the creation error. A read error stops the loop and records how far decoding got.
 */
using Un4seen.Bass;

namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// Decodes a file to PCM float and accumulates exact end-to-end stats.
/// </summary>
public static class DecodeScanner
{
    /// <summary>
    /// Buffer capacity counted in float samples across all channels, not in frames.
    /// </summary>
    private const int BufferSamples = 65536;

    /// <summary>
    /// Decodes the file and accumulates signal statistics.
    /// </summary>
    public static DecodeScanResult Scan(string filename)
    {
        int handle = Bass.BASS_StreamCreateFile(filename, 0, 0,
            BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
        // A zero handle means creation failed, so there is nothing to free; returning before the
        // try keeps the finally block from freeing an invalid handle.
        if (handle == 0)
        {
            return new DecodeScanResult()
            {
                CreateError = Bass.BASS_ErrorGetCode()
            };
        }

        try
        {
            BASS_CHANNELINFO info = new BASS_CHANNELINFO();
            Bass.BASS_ChannelGetInfo(handle, info);

            long lenBytes = Bass.BASS_ChannelGetLength(handle, BASSMode.BASS_POS_BYTE);
            // Any non-positive length is treated as unknown, so the expected duration becomes 0.
            double expectedSeconds = lenBytes > 0 ? Bass.BASS_ChannelBytes2Seconds(handle, lenBytes) : 0;

            // Rejecting zero rate or channel count prevents a division by zero in the buffer
            // sizing below.
            if (info.freq <= 0 || info.chans <= 0)
            {
                return new DecodeScanResult()
                {
                    CreateError = BASSError.BASS_ERROR_FORMAT,
                    ExpectedSeconds = expectedSeconds,
                };
            }

            SignalStatsAccumulator acc = new SignalStatsAccumulator(info.freq, info.chans);
            // Trims the buffer to whole interleaved frames so no chunk splits a frame; e.g. with 6
            // channels, 65536 % 6 = 4, leaving 65532 floats.
            float[] buffer = new float[BufferSamples - (BufferSamples % info.chans)];

            BASSError readError = BASSError.BASS_OK;

            while (true)
            {
                // The length is requested in bytes, and the returned byte count is divided by
                // sizeof(float) below to get the sample count.
                int bytes = Bass.BASS_ChannelGetData(handle, buffer, buffer.Length * sizeof(float));

                if (bytes < 0)
                {
                    BASSError code = Bass.BASS_ErrorGetCode();

                    // Reaching the end of the stream shows up as this error code and is the normal
                    // way out, not a failure.
                    if (code == BASSError.BASS_ERROR_ENDED)
                    {
                        break;
                    }

                    readError = code;
                    break;
                }

                if (bytes == 0)
                {
                    break;
                }

                acc.Process(buffer, bytes / sizeof(float));
            }

            return new DecodeScanResult()
            {
                ExpectedSeconds = expectedSeconds,
                DecodedSeconds = acc.DurationSeconds,
                ReadError = readError,
                ReadErrorSeconds = readError != BASSError.BASS_OK ? acc.DurationSeconds : 0,
                SampleRate = info.freq,
                Channels = info.chans,
                OriginalResolution = info.origres,
                ChannelType = info.ctype,
                Stats = acc,
            };
        }
        finally
        {
            Bass.BASS_StreamFree(handle);
        }
    }
}
