namespace ZalreLia.AudioFormats.Wma;

/// <summary>
///  This structure represents a stream in an ASF file. Streams are parts of an ASF file containing discreet information, such as audio
///  metadata.
/// </summary>
/// <remarks>
///  Creates a new ASF stream with the specified information.
/// </remarks>
public sealed record AsfStream(
    Guid Type,
    byte[] TypeSpecificData);
