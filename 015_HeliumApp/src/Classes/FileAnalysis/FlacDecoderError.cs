namespace Helium.App.Classes.FileAnalysis;

/// <summary>
/// A decoder-reported condition that is not a truncation.
/// </summary>
public sealed record FlacDecoderError(string Status, int Count);
