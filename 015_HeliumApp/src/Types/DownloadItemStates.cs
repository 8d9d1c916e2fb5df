/*
 * Download item states; None is zero, and Default is a separate final value.
 */
namespace Helium.App.Types;

public enum DownloadItemStates
{
    None,
    Downloading,
    Error,
    DownloadedNoMatch,
    FullMatch,
    PartialMatch,
    Default
}
