namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// the result of flac -t: decoding errors, decoder state, md5 mismatch and the last output line.
/// </summary>
public sealed record FlacTestOutput(
    bool Ok,
    IReadOnlyList<FlacDecoderError> Errors,
    string? State,
    bool Md5Mismatch,
    string? LastLine);
