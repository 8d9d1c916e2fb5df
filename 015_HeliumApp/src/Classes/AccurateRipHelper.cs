using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Cd;

namespace Helium.App.Classes;

/// <summary>
/// Computes the disc id and v1 track checksums and builds and parses queries to the AccurateRip
/// service.
/// </summary>
public static class AccurateRipHelper
{
    public static uint CalculateDiscId(int[] trackOffsets, int leadOutOffset)
    {
        if (trackOffsets == null || trackOffsets.Length == 0)
            throw new ArgumentException("trackOffsets must contain at least one track.");

        int totalTracks = trackOffsets.Length;

        int sum = 0;
        foreach (int offset in trackOffsets)
        {
            // Offsets are divided by 75 frames per second to give whole seconds before their
            // digits are summed.
            int lba = offset / 75;
            sum += DigitSum(lba);
        }

        // The length in seconds is measured from the first track's start to the lead-out.
        int total = (leadOutOffset / 75) - (trackOffsets[0] / 75);

        // The digit sum modulo 255 fills the top byte, the length the middle bits and the track
        // count the low byte; a length over 65535 would overlap the top byte.
        uint discId = (uint)(((sum % 255) << 24) | (total << 8) | totalTracks);

        return discId;
    }

    private static int DigitSum(int n)
    {
        int sum = 0;
        while (n > 0)
        {
            sum += n % 10;
            n /= 10;
        }
        return sum;
    }
    
    public static uint ComputeAccurateRipV1(short[] samples, bool isFirstTrack, bool isLastTrack)
    {
        if (samples == null) throw new ArgumentNullException(nameof(samples));

        // Two interleaved 16-bit samples (left, right) make one stereo frame. The disc's first
        // track skips its first 5 sectors less one frame, its last track its final 5 sectors
        // (588 frames a sector); a track too short for that leaves nothing to sum and gives 0.
        ulong sum = 0;
        int frames = samples.Length / 2;
        int startSkip = isFirstTrack ? 5 * 588 - 1 : 0;
        int endSkip   = isLastTrack ? 5 * 588 : 0;
        int i0 = startSkip;
        int i1 = frames - endSkip;

        for (int i = i0; i < i1; i++)
        {
            // The frame is read as 32 bits, left sample low and right high, and weighted by its
            // 1-based position in the track, so the array must start at the track's first sample.
            uint baseVal = (ushort)samples[2 * i] | ((uint)(ushort)samples[2 * i + 1] << 16);
            sum += baseVal * (uint)(i + 1);
        }

        // Only the low 32 bits of the 64-bit sum are kept.
        return (uint)(sum & 0xFFFFFFFFUL);
    }
    
    public class ArResult
    {
        public int TrackIndex { get; set; }   // 1-based
        public uint Crc1 { get; set; }        // v1
        public uint Crc2 { get; set; }        // v2
        public int Confidence { get; set; }   // hit count
    }

    /// <summary>
    /// Reads the entire track audio via BassCd as 16-bit samples and computes its v1 checksum.
    /// </summary>
    public static uint GetTrackChecksum(
        int driveNumber,
        int trackNumber,
        bool isFirstTrack,
        bool isLastTrack,
        Action<int>? onPercent = null,
        CancellationToken cancellationToken = default)
    {
        // Create a decoding stream for this CD track (PCM)
        int stream = BassCd.BASS_CD_StreamCreate(driveNumber, trackNumber - 1, BASSFlag.BASS_STREAM_DECODE);
        // A stream handle of 0 means creation failed, and the BASS error code is put in the
        // message.
        if (stream == 0)
            throw new InvalidOperationException("Stream error: " + Bass.BASS_ErrorGetCode());

        try
        {
            // Total bytes in stream (data bytes)
            long lenBytes = Bass.BASS_ChannelGetLength(stream);      // PCM length in bytes
            long readBytesTotal = 0;
            int lastReported = -1;

            // Collect all 16-bit-per-channel samples of the track
            var middleSamples = new List<short>((int)Math.Min(int.MaxValue, lenBytes / 2));

            // Read in chunks
            byte[] buffer = new byte[256 * 1024];

            while (true)
            {
                // Cancellation is checked once per chunk, so it takes effect after at most one 256
                // KB read.
                cancellationToken.ThrowIfCancellationRequested();

                int read = Bass.BASS_ChannelGetData(stream, buffer, buffer.Length);
                // A read of zero or less means the end of the data or an error, and both end the
                // loop.
                if (read <= 0) break;

                // Two bytes make one 16-bit sample, with left and right channels interleaved.
                var chunk = new short[read / 2];
                System.Buffer.BlockCopy(buffer, 0, chunk, 0, read);
                middleSamples.AddRange(chunk);
                
                readBytesTotal += read;

                if (lenBytes > 0)
                {
                    // The percentage is reported only when it changes, so the callback runs at
                    // most about 101 times per track.
                    int percent = (int)((double)readBytesTotal / lenBytes * 100.0);
                    if (percent != lastReported)
                    {
                        lastReported = percent;
                        onPercent?.Invoke(percent);
                    }
                }
            }

            return ComputeAccurateRipV1(middleSamples.ToArray(), isFirstTrack, isLastTrack);
        }
        finally
        {
            // The CD stream is freed on every path, including cancellation and exceptions.
            Bass.BASS_StreamFree(stream);
        }
    }

    /// <summary>
    /// Parse AccurateRip "cddb read" response into:
    ///   track index (int, 1-based) -> list of results (v1 CRC, v2 CRC, confidence)
    /// </summary>
    public static Dictionary<int, List<ArResult>> ParseAccurateRipResponse(string response)
    {
        var results = new Dictionary<int, List<ArResult>>();
        if (string.IsNullOrWhiteSpace(response)) return results;

        // Example line: " 1     3B02CD89 000460E5   140"
        var regex = new Regex(
            @"^\s*(\d+)\s+([0-9A-Fa-f]{8})\s+([0-9A-Fa-f]{8})\s+(\d+)",
            RegexOptions.Compiled);

        // Both CR and LF split lines and empty entries are dropped, so CRLF and LF responses parse
        // the same way.
        var lines = response.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        foreach (var line in lines)
        {
            var m = regex.Match(line);
            // Lines that do not match, such as headers, are skipped instead of throwing.
            if (!m.Success) continue;

            int track = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            uint crc1 = uint.Parse(m.Groups[2].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            uint crc2 = uint.Parse(m.Groups[3].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            int conf  = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture);

            // One track can have several entries, so results are grouped per track number.
            if (!results.TryGetValue(track, out var list))
                results[track] = list = new List<ArResult>();

            list.Add(new ArResult { TrackIndex = track, Crc1 = crc1, Crc2 = crc2, Confidence = conf });
        }

        return results;
    }
    
    /// <summary>
    /// Builds: http://www.accuraterip.com/cddb.php?cmd=cddb+read&disc=...&tracks=N&sum=...
    /// The 'sum' lists per-track checksums as 8 hex digits separated by '+'.
    /// </summary>
    public static Uri BuildAccurateRipTextQueryUri(Uri baseEndpoint, uint discId, int trackCount, IReadOnlyList<uint> trackChecksums)
    {
        // cddb read variant: cmd, disc, tracks, sum
        var qs = new StringBuilder();
        void Add(string k, string v)
        {
            if (qs.Length > 0) qs.Append('&');
            // Keys and values are escaped, so the space in the command is sent as %20.
            qs.Append(Uri.EscapeDataString(k)).Append('=').Append(Uri.EscapeDataString(v));
        }

        Add("cmd", "cddb read");
        Add("disc", discId.ToString("x8"));
        Add("tracks", trackCount.ToString(CultureInfo.InvariantCulture));
        string sum = string.Join("+", trackChecksums.Select(c => c.ToString("x8")));
        Add("sum", sum);

        var ub = new UriBuilder(baseEndpoint) { Query = qs.ToString() };
        return ub.Uri;
    }

    /// <summary>
    /// HTTP GET → returns the verification text (or null on 404).
    /// </summary>
    public static async Task<string?> RequestAccurateRipTextAsync(HttpClient http, Uri requestUri, CancellationToken cancellationToken = default)
    {
        using var req = new HttpRequestMessage(HttpMethod.Get, requestUri);
        req.Headers.UserAgent.ParseAdd("YourAppName/1.0");

        using var resp = await http.SendAsync(req, HttpCompletionOption.ResponseContentRead, cancellationToken);
        // A 404 gives null, meaning the disc is not in the database, rather than an exception.
        if (resp.StatusCode == HttpStatusCode.NotFound) return null;

        resp.EnsureSuccessStatusCode();
        return await resp.Content.ReadAsStringAsync(cancellationToken);
    }
}
