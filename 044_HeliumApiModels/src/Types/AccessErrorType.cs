namespace Helium.Api.Models.Types;

/// <summary>
///     Categories for why TranscodingService.GetStreamableFilename refused to return a path.
///     Surfaced to clients via HTTP status:
///       AccessDenied   -> 403 (file unreadable: TAGLIB#0, ACL, IO)
///       FileNotFound   -> 404 (DB row exists but file is missing on disk)
///       Unknown        -> 500 (anything else: broken filter, BASS init failure, etc.)
/// </summary>
public enum AccessErrorType
{
    /// <summary>
    /// Must stay first, so a default value maps to 500.
    /// </summary>
    Unknown,
    AccessDenied,
    FileNotFound
}
