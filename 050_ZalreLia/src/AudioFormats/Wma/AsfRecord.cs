using ZalreLia.TagFormats.Wma;

namespace ZalreLia.AudioFormats.Wma;

/// <summary>
///  This structure represents an ASF extended descriptor record as an instance.
/// </summary>
/// <remarks>
///  Creates a new ASF extended record with the specified information.
/// </remarks>
public sealed record AsfRecord(
    ushort Language,
    ushort Stream,
    string Name,
    AsfDataType Type,
    byte[] Value);
