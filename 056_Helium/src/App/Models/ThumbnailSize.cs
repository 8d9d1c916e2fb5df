/*
 * Three thumbnail sizes, from large to small.
 */
namespace Helium.App.Models;

public enum ThumbnailSize
{
    Large,
    Medium,
    Small
}
