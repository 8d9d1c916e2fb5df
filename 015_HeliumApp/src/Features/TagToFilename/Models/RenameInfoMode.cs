/*
 * Three severity markers; None is zero, so an unset field reads None.
 */
namespace Helium.App.Features.TagToFilename.Models;

public enum RenameInfoMode
{
    None,
    Error,
    Warning
}
