/*
 * Verifies an audio CD against the AccurateRip database. It computes the disc id from the track
 * start offsets and the lead-out, then reads and checksums each track one after another on the
 * calling thread. Only after that does it send one HTTP query and parse the reply. The
 * cancellation token is checked while tracks are read and is also passed to the request.
 */
namespace Helium.App.Classes;

public static class AccurateRipExample
{
    public static async Task<(uint discId, uint[] perTrackCrc, Dictionary<int, List<AccurateRipHelper.ArResult>> arResults)> VerifyDiscAsync(
        int driveNumber,
        int[] trackStartOffsets,   // global LBA starts
        int leadOutOffset,         // global LBA end
        Uri arEndpoint,            // e.g. https://www.accuraterip.com/cddb.php
        Action<int, int, int> perTrackProgress = null,
        CancellationToken cancellationToken = default)
    {
        int trackCount = trackStartOffsets.Length;

        // 1) DiscId
        uint discId = AccurateRipHelper.CalculateDiscId(trackStartOffsets, leadOutOffset);

        // 2) Per-track checksums (v1-compatible), via BassCd decoding stream
        var crcs = new uint[trackCount];
        for (int i = 0; i < trackCount; i++)
        {
            int idx = i + 1; // 1-based for progress callback convenience
            // Track numbers here are 1-based, and the first and last flags make the checksum skip
            // the disc's edge sectors. Progress is reported as (track, percent, trackCount), so on
            // a 12-track disc the third track reports (3, p, 12).
            crcs[i] = AccurateRipHelper.GetTrackChecksum(
                driveNumber: driveNumber,
                trackNumber: idx,
                isFirstTrack: idx == 1,
                isLastTrack: idx == trackCount,
                onPercent: p => perTrackProgress?.Invoke(idx, p, trackCount),
                cancellationToken: cancellationToken);
        }

        // 3) Query AccurateRip
        using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        var requestUri = AccurateRipHelper.BuildAccurateRipTextQueryUri(arEndpoint, discId, trackCount, crcs);
        string? arText = await AccurateRipHelper.RequestAccurateRipTextAsync(http, requestUri, cancellationToken);

        // A 404 reply comes back as null, which becomes an empty string, so parsing returns an
        // empty dictionary instead of throwing.
        var arResults = AccurateRipHelper.ParseAccurateRipResponse(arText ?? string.Empty);
        return (discId, crcs, arResults);
    }
}
