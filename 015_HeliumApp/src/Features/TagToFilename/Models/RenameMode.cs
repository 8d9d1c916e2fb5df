/*
 * Two rename strategies; RenameAndMove is zero and therefore the default.
 */
namespace Helium.App.Features.TagToFilename.Models;

public enum RenameMode
{
    RenameAndMove,
    RenameAndCopy
}
