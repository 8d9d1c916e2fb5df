/*
 * Holds what BASS reported while creating and fully decoding a stream. The derived properties turn
 * those raw values into yes/no checks. IsTruncated compares the longer of the container and header
 * lengths with the time actually decoded.
 */
using Un4seen.Bass;

namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// What BASS could report about a decode.
/// </summary>
public sealed record DecodeScanResult
{
    public BASSError CreateError { get; init; }

    public bool Opened => CreateError == BASSError.BASS_OK;

    public double ExpectedSeconds { get; init; }

    public double HeaderSeconds { get; init; }

    public double DecodedSeconds { get; init; }

    public BASSError ReadError { get; init; }

    public double ReadErrorSeconds { get; init; }

    public int SampleRate { get; init; }

    public int Channels { get; init; }

    public int OriginalResolution { get; init; }

    public BASSChannelType ChannelType { get; init; }

    public SignalStatsAccumulator? Stats { get; init; }

    public bool HasReadError => ReadError != BASSError.BASS_OK;

    /// <summary>
    /// Truncation needs a shortfall larger than 1 second or 1% of the expected length, whichever is
    /// bigger; e.g. expecting 300 s gives a 3 s margin, so decoding 296 s counts as truncated but
    /// 298 s does not.
    /// </summary>
    public bool IsTruncated =>
        Opened &&
        LongestExpectedSeconds > 0 &&
        LongestExpectedSeconds - DecodedSeconds > Math.Max(1.0, LongestExpectedSeconds * 0.01);

    public double LongestExpectedSeconds =>
        Math.Max(ExpectedSeconds, HeaderSeconds);
}
