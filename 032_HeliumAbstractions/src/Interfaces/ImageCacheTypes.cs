/*
 * Names the image cache kind: album, artist or label.
 */
namespace Helium.Abstractions.Interfaces
{
    public enum ImageCacheTypes
    {
        Album,
        Artist,
        Label,
    }
}
