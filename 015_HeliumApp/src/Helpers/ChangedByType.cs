/*
 * Five sources a change can be attributed to; None is the zero default.
 */
namespace Helium.App.Helpers;

public enum ChangedByType
{
    None,
    User,
    FilenameToTag,
    Download,
    Locked
}
