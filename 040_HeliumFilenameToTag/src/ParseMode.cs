/*
 * Lists three parse modes, with default underlying values 0, 1 and 2.
 */
namespace Helium.FilenameToTag;

public enum ParseMode
{
    Normal,
    FullPath,
    Custom
}
