using Helium.Api.Models.Entities.Request;

namespace Helium.Api.Models.Interfaces.Services;

/// <summary>
/// Writes tags to the file on a best-effort basis. The database write stays authoritative, so a
/// false result should not undo it.
/// </summary>
public interface ITagFileWriteService
{
    /// <summary>
    ///     Writes the supplied tag values to the audio file at the given path using TagLibSharp.
    ///     Failures are logged and swallowed; the caller's DB write is the source of truth and the
    ///     file write is best-effort. Returns true on success, false on any error or when the
    ///     file format is unsupported by TagLibSharp.
    /// </summary>
    bool TryWriteTags(string fullFilePath, UpdateTrackTagsRequest request);
}
