/*
 * Holds the small, medium and large thumbnail size keys as static strings.
 */
namespace Helium.Api.Models.Constants;

public class ThumbnailSize
{
    public static string SmallThumbnailSizeKey = "thumbnail-size-small";
    public static string MediumThumbnailSizeKey = "thumbnail-size-medium";
    public static string LargeThumbnailSizeKey = "thumbnail-size-large";
}
