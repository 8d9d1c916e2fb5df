namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// STREAMINFO fields reported by the FLAC decoder.
/// </summary>
public sealed record FlacStreamInfo(
    int MinBlockSize,
    int MaxBlockSize,
    int MinFrameSize,
    int MaxFrameSize,
    int SampleRate,
    int Channels,
    int BitsPerSample,
    long TotalSamples,
    bool Md5Set)
{
    /// <summary>
    /// Uncompressed byte size inferred from the stream parameters.
    /// </summary>
    public long UncompressedBytes => TotalSamples * Channels * ((BitsPerSample + 7) / 8);
}
